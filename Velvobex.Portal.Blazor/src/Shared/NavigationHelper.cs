using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.JSInterop;

namespace Velvobex.Portal.Blazor.Shared
{
    /// <summary>Brings each newly opened page into view from its top, as a full page load would.</summary>
    public class NavigationHelper : ComponentBase, IDisposable
    {
        [Inject] private NavigationManager Navigation { get; set; }
        [Inject] private IJSRuntime JSRuntime { get; set; }

        protected override void OnInitialized() => Navigation.LocationChanged += OnLocationChanged;

        private async void OnLocationChanged(object sender, LocationChangedEventArgs e)
        {
            await JSRuntime.InvokeVoidAsync("scrollTo", 0, 0);
        }

        public void Dispose() => Navigation.LocationChanged -= OnLocationChanged;
    }
}
