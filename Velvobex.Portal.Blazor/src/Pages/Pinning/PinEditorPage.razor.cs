/*
 * Renders a MobImageViewer whose drawing id, anchoring mode and current-document flag all come
 * from the route, so the same page covers editing and anchoring. The bare /PinEditor/ route leaves
 * every parameter at its default: DrawingId null and both flags false.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Velvobex.Portal.Blazor.Shared.Components.ImageViewer;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;
using RouteAttribute = Microsoft.AspNetCore.Components.RouteAttribute;

namespace Velvobex.Portal.Blazor.Pages.Pinning
{
    /// <summary>
    /// Only the listed roles may open this page.
    /// </summary>
    [Authorize(Roles = "GodMode,Administrator,KingMode")]
    [Route("/PinEditor/{AnchoringMode:bool}/{UseCurrentDocument:bool}/{DrawingId}")]
    [Route("/PinEditor/")]
    public class PinEditorPage : VelvobexComponentBase
    {
        [Parameter] public string DrawingId { get; set; }
        [Parameter] public bool AnchoringMode { get; set; }
        [Parameter] public bool UseCurrentDocument { get; set; }

        private MobImageViewer viewer { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MobImageViewer>(0);
            builder.AddAttribute(1, "DrawingId", DrawingId);
            // With the bare /PinEditor/ route this forwards false, so the viewer receives
            // AnchoringMode false.
            builder.AddAttribute(2, "AnchoringMode", AnchoringMode);
            builder.AddAttribute(3, "UseCurrentDocument", UseCurrentDocument);
            // The field stays null until the renderer has created the viewer instance during the
            // first render.
            builder.AddComponentReferenceCapture(4, value => viewer = (MobImageViewer)value);
            builder.CloseComponent();
        }
    }
}
