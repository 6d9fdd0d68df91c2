/*
 * Flags a resource as system (1) or non-system (0), with colour and description.
 */
using ServiceStack.DataAnnotations;
using Velvobex.Portal.ServiceModel.Attributes;

namespace Velvobex.Portal.ServiceModel.Domain.Resources.Models;

public enum SystemResourceFlag
{
    [HtmlColour("secondary"), Description("Non System Resource")]
    False = 0,

    [HtmlColour("success"), Description("System Resource")]
    True = 1
}
