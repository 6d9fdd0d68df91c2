/*
 * Marks a user enabled (0) or disabled (1), each with a display colour.
 */
using Velvobex.Portal.ServiceModel.Attributes;

namespace Velvobex.Portal.ServiceModel.Domain.Authentication.Models
{
    public enum UserDisabled
    {
        [HtmlColour("success")]
        Enabled = 0,

        [HtmlColour("danger")]
        Disabled = 1
    }
}
