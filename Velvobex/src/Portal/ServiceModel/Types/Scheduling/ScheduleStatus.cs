/*
 * Lists schedule states, active, suspended or draft, numbered 0 to 2, each with a colour and
 * label.
 */
using System.ComponentModel;
using Velvobex.Portal.ServiceModel.Attributes;

namespace Velvobex.Portal.ServiceModel.Types.Scheduling
{
    public enum ScheduleStatus
    {
        [HtmlColour("success"), Description("Active")]
        Active = 0,

        [HtmlColour("danger"), Description("Suspended")]
        Suspended = 1,

        [HtmlColour("warning"), Description("Draft")]
        Draft = 2
    }
}
