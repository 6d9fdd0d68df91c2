/*
 * Wraps child content in a div whose reference becomes the tour target. After each render it
 * registers itself with the cascaded service, which forwards it to the guide, where the first
 * instance per Step is kept. After its first render it re-renders only while its Step equals the
 * service's CurrentStep.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Velvobex.Portal.Blazor.Shared.Components.TourGuide.Interfaces;
using Velvobex.Portal.Blazor.Shared.Components.TourGuide.Models;

namespace Velvobex.Portal.Blazor.Shared.Components.TourGuide
{
    /// <summary>
    /// CascadingTourGuide.razor extends from that keep its data
    /// Tour.razor is the child component that returns the data
    ///</summary>
    public class Tour : ComponentBase
    {
        [Parameter] public int Step { get; set; }
        [Parameter] public string? Title { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; } = default!;
        [Parameter] public RenderFragment TourContent { get; set; } = default!;
        [Inject] private IJSRuntime JSRuntime { get; set; } = default!;
        /// <summary>
        /// Supplied by the guide's CascadingValue; outside a guide it is null and the dereferences
        /// below throw NullReferenceException.
        /// </summary>
        [CascadingParameter] private ITourGuideService? ITourGuideService { get; set; }

        public ElementReference Reference { get; set; }
        public BoundingClientRect? Position { get; set; }

        private bool shouldRender = true;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddElementReferenceCapture(1, value => Reference = value);
            builder.AddContent(2, ChildContent);
            builder.CloseElement();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            //data is collected in CascadingTourGuide.razor(/js)
            ITourGuideService!.AddTour(this);
            await base.OnAfterRenderAsync(firstRender);
            // Cleared after the first render's registration, so later renders happen only when
            // this Tour is the current step.
            shouldRender = false;
        }

        public void Refresh()
        {
            // Only requests a render; ShouldRender still decides whether it happens.
            StateHasChanged();
        }

        protected override bool ShouldRender()
        {
            //calculate updates on first step (CLick on start)
            //otherwise it will break when calculate position
            if(ITourGuideService!.CurrentStep == Step)
            {
                return true;
            }
            else
            {
                return shouldRender;
            }
        }

    }
}
