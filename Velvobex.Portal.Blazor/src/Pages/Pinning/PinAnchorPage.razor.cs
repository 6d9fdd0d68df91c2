/*
 * Renders a MobImageViewer locked into anchoring mode for the drawing named in the route, and
 * forwards the route's current-document flag. The page adds no markup of its own around the
 * viewer. Because of the bool constraint, the route matches only when its first segment parses as
 * true or false.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Velvobex.Portal.Blazor.Shared.Components.ImageViewer;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Domain.Resources.Models;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;
using RouteAttribute = Microsoft.AspNetCore.Components.RouteAttribute;
using System.Threading.Tasks;

namespace Velvobex.Portal.Blazor.Pages.Pinning
{
    /// <summary>
    /// Only the listed roles may open this page.
    /// </summary>
    [Authorize(Roles = "GodMode,Administrator,KingMode")]
    [Route("/PinAnchoring/{UseCurrentDocument:bool}/{DrawingId}")]
    public class PinAnchorPage : ComponentBase
    {
        [Parameter] public string DrawingId { get; set; }
        [Parameter] public bool UseCurrentDocument { get; set; }

        private MobImageViewer viewer { get; set; }

        protected override Task OnParametersSetAsync()
        {
            return base.OnParametersSetAsync();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MobImageViewer>(0);
            // Parameters are matched by name, so these strings must equal MobImageViewer's
            // parameter names. A name the viewer does not declare fails when parameters are set.
            builder.AddAttribute(1, "DrawingId", DrawingId);
            // Always opens the viewer in anchoring mode, unlike PinEditorPage, which takes the
            // mode from the route.
            builder.AddAttribute(2, "AnchoringMode", true);
            builder.AddAttribute(3, "UseCurrentDocument", UseCurrentDocument);
            // The renderer fills in viewer once it creates the MobImageViewer instance, so the
            // field is null before the first render.
            builder.AddComponentReferenceCapture(4, value => viewer = (MobImageViewer)value);
            builder.CloseComponent();
        }
    }
}
