/*
 * Fetches the signed-in user's navigation and draws the sidebar from it. Initialization subscribes
 * to MenuChanged, reads the authentication state once, then loads the entries, and each later
 * MenuChanged loads them again. The entries sit inside a cascading value that holds that state. In
 * edit mode they are followed by a link to the cascading editor.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Velvobex.Portal.Blazor.Shared.Components.Widgets;
using Velvobex.Portal.Blazor.Shared.Menu;
using Velvobex.Portal.ServiceModel.Domain.Portal.Models;
using Velvobex.Portal.ServiceModel.Domain.Portal.Queries;
using Velvobex.Portal.ServiceModel.Infrastructure;

namespace Velvobex.Portal.Blazor.Shared
{
    /// <summary>
    /// The side menu: the user's top menu entries from the server, each with its content, drawn by
    /// MenuItem. In design mode a last entry adds a page at the top level. It loads the entries again
    /// when a page says the menu changed (the navigation editor). The entries are given the
    /// signed-in user's AuthenticationState, which decides who may edit, delete and drag them.
    /// </summary>
    public class NavMenu : ComponentBase, IDisposable
    {
        [Inject] private JsonHttpClient Client { get; set; }
        [Inject] private AuthenticationStateProvider AuthenticationStateProvider { get; set; }
        [Inject] private Velvobex.Portal.Blazor.Shared.Infrastructure.ApplicationStateContainer AppState { get; set; }
        /// <summary>
        /// Supplied by an ancestor, and null where none cascades an editor; the add-page link
        /// checks for that.
        /// </summary>
        [CascadingParameter] public CascadingEditor Editor { get; set; }

        /// <summary>
        /// Null until the first load answers, and while it is null no entries are drawn.
        /// </summary>
        private UserNavigationModel _navigation;
        private AuthenticationState _authenticationState;

        protected override async Task OnInitializedAsync()
        {
            // Subscribed before the first await, so a change raised during the first load still
            // causes a reload.
            AppState.MenuChanged += ReloadMenu;
            // Read once: this component does not listen for authentication changes, so the
            // cascaded state stays as it was at initialization.
            _authenticationState = await AuthenticationStateProvider.GetAuthenticationStateAsync();
            await ReloadMenu();
        }

        /// <summary>
        /// Removes the handler so the app-wide container stops calling ReloadMenu on a disposed
        /// menu.
        /// </summary>
        public void Dispose() => AppState.MenuChanged -= ReloadMenu;

        public async Task ReloadMenu()
        {
            _navigation = await Client.GetAsync(new GetUserNavigation());
            // Needed because ReloadMenu also runs from the MenuChanged event, outside this
            // component's own lifecycle, which would not re-render it.
            StateHasChanged();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "sidebar sidebar-dark sidebar-main sidebar-expand-md");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "sidebar-content");
            builder.OpenElement(4, "ul");
            builder.AddAttribute(5, "class", "nav nav-sidebar");
            builder.OpenComponent<CascadingValue<AuthenticationState>>(17);
            builder.AddAttribute(18, "Value", _authenticationState);
            builder.AddAttribute(19, "ChildContent", (RenderFragment)BuildEntries);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        private void BuildEntries(RenderTreeBuilder builder)
        {
            if (_navigation != null)
            {
                // Ascending Order; entries with equal Order keep the server's sequence, since
                // OrderBy is a stable sort.
                foreach (var item in _navigation.NavigationItems.OrderBy(n => n.Order))
                {
                    builder.OpenComponent<MenuItem>(6);
                    // Keyed by Id so that after a reload or reorder each MenuItem instance stays
                    // with its entry rather than its position.
                    builder.SetKey(item.Id);
                    builder.AddAttribute(7, "NavigationItem", item);
                    // When no content item's Id matches ContentId, MenuItem gets null.
                    builder.AddAttribute(8, "ContentItem", _navigation.ContentItems.FirstOrDefault(c => c.Id == item.ContentId));
                    builder.AddAttribute(9, "NavigationModel", _navigation);
                    builder.AddAttribute(10, "NavMenu", this);
                    builder.CloseComponent();
                }

                if (Editor?.Edit == true)
                {
                    builder.OpenElement(11, "li");
                    builder.AddAttribute(12, "class", "nav-item");
                    builder.OpenElement(13, "a");
                    builder.AddAttribute(14, "class", "nav-link");
                    // Created with this component as receiver, so the menu re-renders after the
                    // editor handles the click.
                    builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this,
                        () => Editor.AddMenu(_navigation, null, _navigation.NavigationItems)));
                    builder.AddMarkupContent(16, "<i class=\"fas fa-plus\"></i><span>Add Page</span>");
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
        }
    }
}
