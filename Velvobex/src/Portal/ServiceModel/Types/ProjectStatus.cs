/*
 * Marks a project active (0) or archived (1), each with a colour.
 */
using Velvobex.Portal.ServiceModel.Attributes;

namespace Velvobex.Portal.ServiceModel.Types;

public enum ProjectStatus
{
    [HtmlColour("success")]
    Active = 0,

    [HtmlColour("danger")]
    Archived = 1
}
