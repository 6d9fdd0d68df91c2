/*
 * Says what a schedule item is tied to; implicit values: Building 0, Asset 1, NoAssociation 2.
 */
using System.ComponentModel;
using Velvobex.Portal.ServiceModel.Attributes;

namespace Velvobex.Portal.ServiceModel.Types.Scheduling
{
    public enum ScheduleItemTypes
    {
        [HtmlColour("blue")]
        Building,

        [HtmlColour("purple")]
        Asset,

        [HtmlColour("grey-800")]
        [Description("No Association")]
        NoAssociation
    }
}
