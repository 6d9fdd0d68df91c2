/*
 * Bit flags for licensed products, each with a colour and a Description string; Asset | Insight
 * gives 5.
 */
using System.ComponentModel;
using Velvobex.Portal.ServiceModel.Attributes;

namespace Velvobex.Portal.ServiceModel.Types;

[Flags]
public enum Product
{
    [HtmlColour("secondary")]
    [Description("ban")]
    None = 0,

    [HtmlColour("blue")]
    [Description("cog")]
    Asset = 1,

    [HtmlColour("purple")]
    [Description("fire")]
    Fire = 2,

    [HtmlColour("indigo")]
    [Description("poll-h")]
    Insight = 4,

    [HtmlColour("pink")]
    [Description("mobile")]
    Snagging = 8
}
