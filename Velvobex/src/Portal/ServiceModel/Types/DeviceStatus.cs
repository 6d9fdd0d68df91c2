/*
 * Marks a device unauthorised (0) or authorised (1), each with a colour.
 */
using Velvobex.Portal.ServiceModel.Attributes;

namespace Velvobex.Portal.ServiceModel.Types;

public enum DeviceStatus
{
    [HtmlColour("danger")] Unauthorised = 0,

    [HtmlColour("success")] Authorised = 1
}
