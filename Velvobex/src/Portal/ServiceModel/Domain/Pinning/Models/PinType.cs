/*
 * Lists the kinds of map pin, from None (0) to Fire (5), numbered in order. Each kind carries a
 * display colour and a Description label, which the Pinning models use to show pins.
 */
using System.ComponentModel;
using Velvobex.Portal.ServiceModel.Attributes;

namespace Velvobex.Portal.ServiceModel.Domain.Pinning.Models
{
    public enum PinType
    {
        [HtmlColour("secondary"), Description("None")]
        None = 0,

        [HtmlColour("blue"), Description("Asset")]
        Asset = 1,

        [HtmlColour("indigo"), Description("Insight")]
        Insight = 2,

        [HtmlColour("purple"), Description("Snagging")]
        Snagging = 3,

        [HtmlColour("pink"), Description("Markup")]
        Markup = 4,

        [HtmlColour("danger"), Description("Fire")]
        Fire = 5
    }
}
