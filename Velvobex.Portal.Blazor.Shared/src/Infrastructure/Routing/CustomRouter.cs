using System.Reflection;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using ServiceStack;
using Velvobex.Portal.Blazor.Shared.Components.Administration;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain.Content.Models;
using Velvobex.Portal.ServiceModel.Domain.Content.Models.ContentTypes;
using Velvobex.Portal.ServiceModel.Domain.Navigation.Models;
using Velvobex.Portal.ServiceModel.Domain.Portal.Queries;
using Velvobex.Portal.ServiceModel.Infrastructure;

namespace Velvobex.Portal.Blazor.Infrastructure
{
    /// <summary>
    /// The app's router: the pages of Assemblies by their [Route] templates, a modal's [ModelsModal] Url
    /// as that modal's page, plus the content pages of the user's menu. A page content is shown at its
    /// own Url by the page type it names, with its parameters and its ContentId; a report or dashboard
    /// content at "Portal/Content/{ContentId}". The menu's contents
    /// are added when the router starts, and a page made in the editor through AddRoute.
    /// </summary>
    public class CustomRouter : ComponentBase, IDisposable
    {
        private readonly Dictionary<string, ContentModel> _contentRoutes = new(StringComparer.OrdinalIgnoreCase);

        [Inject] private NavigationManager Navigation { get; set; }
        [Inject] private JsonHttpClient Client { get; set; }

        [Parameter] public IEnumerable<Assembly> Assemblies { get; set; }
        [Parameter] public RenderFragment<RouteData> Found { get; set; }
        [Parameter] public RenderFragment NotFound { get; set; }

        protected override async Task OnInitializedAsync()
        {
            Navigation.LocationChanged += OnLocationChanged;
            try
            {
                var navigation = await Client.GetAsync(new GetUserNavigation());
                foreach (var content in navigation?.ContentItems ?? new())
                    Add(content);
            }
            catch (WebServiceException)
            {
                // Not signed in: the menu's content pages come with the next load.
            }
        }

        /// <summary>Makes the content of a (new) menu entry reachable.</summary>
        public Task AddRoute(NavigationModel navigation, ContentModel content)
        {
            Add(content);
            return InvokeAsync(StateHasChanged);
        }

        private void Add(ContentModel content)
        {
            _contentRoutes[Path("Portal/Content/" + content.Id)] = content;
            if (content.GetContent() is PageContent page && !string.IsNullOrWhiteSpace(page.Url ?? content.Url))
                _contentRoutes[Path(page.Url ?? content.Url)] = content;
        }

        private static string Path(string url) => "/" + url.Split('?', '#')[0].Trim('/');

        private void OnLocationChanged(object sender, LocationChangedEventArgs e) => InvokeAsync(StateHasChanged);

        /// <summary>The page type and parameters a content is shown with, or null when it names none.</summary>
        private RouteData ContentRoute(ContentModel content)
        {
            var (typeName, parameters) = content.GetContent() switch
            {
                PageContent page => (page.TypeName, page.Parameters.ToDictionary(p => p.Key, p => (object)p.Value)),
                ReportContent report => (report.TypeName ?? (content.Type == ContentModelType.Dashboard
                        ? "Velvobex.Portal.Blazor.Pages.Viewers.DashboardViewer"
                        : "Velvobex.Portal.Blazor.Pages.Viewers.ReportViewer"),
                    new Dictionary<string, object> { ["ReportId"] = report.ReportId.ToString() }),
                _ => (null, null),
            };
            var pageType = typeName == null ? null : Assemblies.Select(a => a.GetType(typeName)).FirstOrDefault(t => t != null);
            if (pageType == null)
                return null;
            parameters["ContentId"] = content.Id;

            // Each value is converted to the type of the page parameter it sets; others are dropped.
            var values = new Dictionary<string, object>();
            foreach (var (name, value) in parameters)
            {
                var property = pageType.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (property?.GetCustomAttribute<ParameterAttribute>() != null && value != null)
                    values[property.Name] = property.PropertyType.IsInstanceOfType(value) ? value : value.ToString().ConvertTo(property.PropertyType);
            }
            return new RouteData(pageType, values);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The app hands the assemblies over once it has loaded the customer.
            if (Assemblies == null)
                return;

            var path = Path(Navigation.ToBaseRelativePath(Navigation.Uri));
            if (_contentRoutes.TryGetValue(path, out var content))
            {
                var route = ContentRoute(content);
                if (route != null)
                {
                    builder.AddContent(0, Found(route));
                    return;
                }
                if (!string.IsNullOrWhiteSpace(content.Url) && Path(content.Url) != path)
                {
                    Navigation.NavigateTo(content.Url);
                    return;
                }
            }

            // A modal's [ModelsModal] Url opens that modal as a page.
            var modal = Assemblies.SelectMany(a => a.GetTypes()).FirstOrDefault(t => t.GetCustomAttributes<ModelsModalAttribute>()
                .Any(m => m.Url != null && string.Equals(Path(m.Url), path, StringComparison.OrdinalIgnoreCase)) && t.GetCustomAttribute<ModalAttribute>()?.Hide != true);
            if (modal != null)
            {
                builder.AddContent(0, Found(new RouteData(typeof(ModalPage<>).MakeGenericType(modal), new Dictionary<string, object>())));
                return;
            }

            var assemblies = Assemblies.ToList();
            builder.OpenComponent<Router>(1);
            builder.AddAttribute(2, nameof(Router.AppAssembly), assemblies.First());
            builder.AddAttribute(3, nameof(Router.AdditionalAssemblies), assemblies.Skip(1).ToList());
            builder.AddAttribute(4, nameof(Router.Found), Found);
            builder.AddAttribute(5, nameof(Router.NotFound), NotFound);
            builder.CloseComponent();
        }

        public void Dispose() => Navigation.LocationChanged -= OnLocationChanged;
    }
}
