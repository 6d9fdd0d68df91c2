/*
 * Lists the template lifecycle, draft, published or archived, numbered 0 to 2, each with a colour.
 */
using ServiceStack.DataAnnotations;
using Velvobex.Portal.ServiceModel.Attributes;

namespace Velvobex.Portal.ServiceModel.Types.Surveys
{
    public enum SurveyTemplateStatus
    {
        [HtmlColour("warning")]
        Draft,
                
        [HtmlColour("success")]
        Published,

        [HtmlColour("danger")]
        Archived
    }
}
