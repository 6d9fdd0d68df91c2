/*
 * Lists report parameter input types, numbered 1 to 6 in order.
 */
namespace Velvobex.Portal.ServiceModel.Domain.Report.Models
{
    public enum ParameterType
    {
        SingleSelect = 1,

        MultiSelect = 2,

        DateTime = 3,

        Decimal = 4,

        Boolean = 5,

        Text = 6
    }
}
