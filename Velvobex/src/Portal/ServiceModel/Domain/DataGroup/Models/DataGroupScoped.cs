/*
 * Marks data as scoped (1) or not scoped (0), with a colour and description.
 */
using System.ComponentModel;
using Velvobex.Portal.ServiceModel.Attributes;

namespace Velvobex.Portal.ServiceModel.Domain.DataGroup.Models
{
    public enum DataGroupScoped
    {
        [HtmlColour("danger"), Description("Not Scoped")]
        False = 0,

        [HtmlColour("success"), Description("Scoped")]
        True = 1
    }
}
