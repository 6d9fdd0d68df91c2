/*
 * Declares a lookups modal through an attribute that carries a large modal size and three
 * role-like names; its BuildRenderTree adds nothing, so it renders no markup of its own.
 */
using Microsoft.AspNetCore.Components.Rendering;
using Velvobex.Portal.Blazor.Shared.Components.Administration;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Command;

namespace Velvobex.Portal.Blazor.Modals.Administration.Settings;

[AdministrationModal("Lookups", "Configuration", "file-search", ModalSize.Large, true, new[] { "Administrator", "Data Administrator", "GodMode" }, true, true)]
public class LookupsModal : AdministrationComponent
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
    }
}
