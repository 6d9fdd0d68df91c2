/*
 * Lists survey question template kinds, numbered implicitly from Link at 0 to Sld at 21 in order,
 * so reordering or inserting a member shifts stored values.
 */
using Velvobex.Portal.ServiceModel.Domain.Asset.Models;

namespace Velvobex.Portal.ServiceModel.Types.Surveys
{
    public enum SurveyQuestionTemplate
    {
        Link,
        ListPicker,
        TxtA,
        RadV,
        Button,
        Num,
        TextA,
        Picture,
        Time,
        Label,
        ButtonSet,
        Date,
        Chk,
        Hidden,
        Scan,
        Txt,
        RadH,
        Tabbed,
        Location,
        Repeat,
        Rad,
        Sld
    }
}
