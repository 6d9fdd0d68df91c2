/*
 * Lists building states with colours; None is implicitly 0 and Maintenance 3.
 */
using Velvobex.Portal.ServiceModel.Attributes;

namespace Velvobex.Portal.ServiceModel.Types;

public enum BuildingStatus
{
    [HtmlColour("secondary")]
    None,

    [HtmlColour("success")]
    Active = 1,

    [HtmlColour("danger")]
    Decommissioned = 2,

    [HtmlColour("warning")]
    Maintenance
}
