/*
 * Sets how often a schedule repeats: daily, weekly or monthly, each with a colour.
 */
using System.ComponentModel;
using Velvobex.Portal.ServiceModel.Attributes;

namespace Velvobex.Portal.ServiceModel.Types.Scheduling;

public enum RecurrenceInterval
{
    [HtmlColour("blue"), Description("Daily")]
    Daily = 0,

    [HtmlColour("purple"), Description("Weekly")]
    Weekly = 1,

    [HtmlColour("pink"), Description("Monthly")]
    Monthly = 2
}
