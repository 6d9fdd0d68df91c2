/*
 * Shows a full-page loading overlay only while visible. Visibility is toggled by show and hide
 * events from the injected ClientInjectionService, which this component subscribes to on
 * initialization.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Velvobex.Portal.Blazor.Shared.Infrastructure;

namespace Velvobex.Portal.Blazor.Shared
{
    public class Loader : ComponentBase
    {
        [Inject] private ClientInjectionService SpinnerService { get; set; }

        protected bool IsVisible { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // When hidden, the component emits nothing at all.
            if (!IsVisible)
            {
                return;
            }

            builder.AddMarkupContent(0, "<div class=\"loader loader-default is-active\"></div>");
        }

        protected override void OnInitialized()
        {
            SpinnerService.OnSpinnerShow += ShowSpinner;
            SpinnerService.OnSpinnerHide += HideSpinner;
        }

       

        public void ShowSpinner() {


            // StateHasChanged is needed because the change comes from an event, not from a
            // parameter update.
            IsVisible = true;
            StateHasChanged();
        }



        public void HideSpinner() {


            IsVisible = false;
            StateHasChanged();
        }
    }
}
