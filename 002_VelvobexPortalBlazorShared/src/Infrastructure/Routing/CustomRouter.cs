using System.Reflection;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Velvobex.Portal.ServiceModel.Domain.Content.Models;
using Velvobex.Portal.ServiceModel.Domain.Navigation.Models;

namespace Velvobex.Portal.Blazor.Infrastructure
{
    /// <summary>
    /// The app's router: the pages of Assemblies by their [Route] templates, plus the content
    /// pages added at run time with AddRoute. A menu entry opens its content at
    /// "Portal/Content/{ContentId}"; the router sends that address on to the content's own Url.
    /// </summary>
    public class CustomRouter : ComponentBase, IDisposable
    {
        private readonly Dictionary<string, ContentModel> _contentRoutes = new(StringComparer.OrdinalIgnoreCase);

        [Inject] private NavigationManager Navigation { get; set; }

        [Parameter] public IEnumerable<Assembly> Assemblies { get; set; }
        [Parameter] public RenderFragment<RouteData> Found { get; set; }
        [Parameter] public RenderFragment NotFound { get; set; }

        protected override void OnInitialized() => Navigation.LocationChanged += OnLocationChanged;

        /// <summary>Makes the content of a menu entry reachable at Portal/Content/{content id}.</summary>
        public Task AddRoute(NavigationModel navigation, ContentModel content)
        {
            _contentRoutes["Portal/Content/" + (navigation?.ContentId ?? content.Id)] = content;
            return InvokeAsync(StateHasChanged);
        }

        private void OnLocationChanged(object sender, LocationChangedEventArgs e) => RedirectContentRoute();

        protected override void OnAfterRender(bool firstRender) => RedirectContentRoute();

        private void RedirectContentRoute()
        {
            var path = Navigation.ToBaseRelativePath(Navigation.Uri).Split('?', '#')[0].TrimEnd('/');
            if (_contentRoutes.TryGetValue(path, out var content) && !string.IsNullOrWhiteSpace(content.Url))
                Navigation.NavigateTo(content.Url);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            var assemblies = (Assemblies ?? Array.Empty<Assembly>()).ToList();
            builder.OpenComponent<Router>(0);
            builder.AddAttribute(1, nameof(Router.AppAssembly), assemblies.FirstOrDefault());
            builder.AddAttribute(2, nameof(Router.AdditionalAssemblies), assemblies.Skip(1).ToList());
            builder.AddAttribute(3, nameof(Router.Found), Found);
            builder.AddAttribute(4, nameof(Router.NotFound), NotFound);
            builder.CloseComponent();
        }

        public void Dispose() => Navigation.LocationChanged -= OnLocationChanged;
    }
}
