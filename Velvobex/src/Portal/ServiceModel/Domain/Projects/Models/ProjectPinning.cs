/*
 * Turns project pinning off (0) or on (1), each with a colour and a marker-style Description
 * string.
 */
using System.ComponentModel;
using Velvobex.Portal.ServiceModel.Attributes;

namespace Velvobex.Portal.ServiceModel.Domain.Projects.Models;

public enum ProjectPinning
{
    [HtmlColour("danger"), Description("map-marker-alt-slash")]
    Disabled = 0,

    [HtmlColour("success"), Description("map-marker-alt")]
    Enabled = 1
}
