/*
 * Routable test page that renders one MobImageViewer and nothing else.
 */
using Humanizer;
using Serilog;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Authorization;
using ServiceStack;
using RouteAttribute = Microsoft.AspNetCore.Components.RouteAttribute;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.Blazor.Shared.Components.Modals;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Velvobex.Portal.Blazor.Pages;
using Velvobex.Portal.Blazor.Shared.Components.ImageViewer;


namespace Velvobex.Portal.Blazor.Pages
{
    [Route("/ComponentTest/{Id}")]
    public class ComponentTest : VelvobexComponentBase
    {
        /// <summary>
        /// Bound from the route segment after /ComponentTest/.
        /// </summary>
        [Parameter]
        public string Id { get; set; }
        MobImageViewer viewer { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MobImageViewer>(0);
            // Blazor assigns the viewer property only after the component has been rendered, so it
            // is null before the first render completes.
            builder.AddComponentReferenceCapture(1, value => viewer = (MobImageViewer)value);
            builder.CloseComponent();
        }
    }
}
