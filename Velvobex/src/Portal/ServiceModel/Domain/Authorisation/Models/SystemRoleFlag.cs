/*
 * Separates system roles from user roles, with colour and description; True is 0, False is 1.
 */
using System.ComponentModel;
using Velvobex.Portal.ServiceModel.Attributes;

namespace Velvobex.Portal.ServiceModel.Domain.Authorisation.Models
{
    public enum SystemRoleFlag
    {
        [HtmlColour("success"), Description("System Roles")]
        True = 0,
        [HtmlColour("secondary"), Description("User Roles")]
        False = 1
    }
}
