/*
 * Defines the Clients administration modal, with its metadata set by an attribute and an empty
 * render tree.
 */
using Microsoft.AspNetCore.Components.Rendering;
using Velvobex.Portal.Blazor.Shared.Components.Administration;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Command;
namespace Velvobex.Portal.Blazor.Modals.Administration.Security
{
    [AdministrationModal("Clients", "Administration", "user-friends", ModalSize.ExtraLarge, true, new string[] { "GodMode", "KingMode" }, true, true)]
    public class ClientsModal : AdministrationComponent
    {
        // This override never calls the base method, so the component adds no render content of
        // its own and skips whatever the base class would render.
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
        }
    }
}
