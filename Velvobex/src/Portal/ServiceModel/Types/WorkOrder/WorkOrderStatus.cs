/*
 * Lists the states a work order can be in; each carries an HtmlColour name for display, and some
 * add a Description whose label differs from the member name.
 */
using System.ComponentModel;
using Velvobex.Portal.ServiceModel.Attributes;

namespace Velvobex.Portal.ServiceModel.Types.WorkOrder;

public enum WorkOrderStatus
{
    [HtmlColour("grey-800")]
    Aborted = 0,
    [HtmlColour("green")]
    [Description("Assigned")]
    Accepted = 1,
    [HtmlColour("blue-700")]
    Adhoc = 2,
    [HtmlColour("danger")]
    Cancelled = 3,
    [HtmlColour("purple")]
    [Description("Complete")]
    Completed = 4,
    /// <summary>
    /// Shown as "Active" though named New; values go from 4 to 6, so keep every number as written,
    /// since stored values map by number.
    /// </summary>
    [HtmlColour("blue-300")]
    [Description("Active")]
    New = 6,
    [HtmlColour("warning-600")]
    [Description("On Hold")]
    OnHold = 7,
    [HtmlColour("yellow")]
    [Description("Part Complete")]
    PartComplete = 8,
    [HtmlColour("danger")]
    Rejected = 9,
    [HtmlColour("green")]
    Started = 10,
    [HtmlColour("grey-300")]
    Unassigned = 11,
    [HtmlColour("grey")]
    Viewed = 12,
    [HtmlColour("grey")]
    [Description("History")]
    Historic = 13,
}
