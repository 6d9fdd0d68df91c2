/*
 * Wraps a menu entry's rendered content in a link and, on click, navigates according to the
 * entry's content. External URLs open in a new tab with no click handler. An empty Url gives an
 * anchor without href that only runs OnClick, and any other Url gives a NavLink with that href
 * plus the same OnClick.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Velvobex.Portal.Blazor.Shared.Components.Widgets;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Domain.Content.Models;
using Velvobex.Portal.ServiceModel.Domain.Content.Models.ContentTypes;
using Velvobex.Portal.ServiceModel.Domain.Navigation.Models;

namespace Velvobex.Portal.Blazor.Shared.Menu
{
    public class UrlWidget : ComponentBase
    {
        [Inject]
        private ApplicationStateContainer StateContainer { get; set; }
        [Inject]
        private NavigationManager NavigationManager { get; set; }
        [CascadingParameter]
        public CascadingEditor Editor { get; set; }
        [Parameter]
        public RenderFragment ChildContent { get; set; }
        [Parameter]
        public NavigationModel NavigationItem { get; set; }
        [Parameter]
        public ContentModel ContentItem { get; set; }
        /// <summary>
        /// These three are not [Parameter] properties, so Blazor does not bind them from component
        /// attributes.
        /// </summary>
        public string Url { get; set; }
        public bool External { get; set; }
        public bool ForceLoad { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (External)
            {
                builder.OpenElement(0, "a");
                builder.AddAttribute(1, "href", Url);
                builder.AddAttribute(2, "class", "nav-link");
                builder.AddAttribute(3, "target", "_blank");
                // Keeps the opened tab from reaching this window through window.opener and from
                // receiving a Referer header.
                builder.AddAttribute(4, "rel", "noopener noreferrer");
                builder.AddContent(5, ChildContent);
                builder.CloseElement();
                return;
            }
            if (string.IsNullOrWhiteSpace(Url))
            {
                builder.OpenElement(6, "a");
                builder.AddAttribute(7, "class", "nav-link");
                builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClick()));
                builder.AddContent(9, ChildContent);
                builder.CloseElement();
                return;
            }
            builder.OpenComponent<NavLink>(10);
            builder.AddAttribute(11, "href", Url);
            builder.AddAttribute(12, "class", "nav-link");
            builder.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClick()));
            builder.AddAttribute(14, "ChildContent", new RenderFragment(linkBuilder => linkBuilder.AddContent(15, ChildContent)));
            builder.CloseComponent();
        }

        protected Task<bool> OnClick()
        {
            // Without a ContentItem the click does nothing here, though a NavLink's href still
            // navigates on its own.
            if (ContentItem != null)
            {
                // Url and Page content go to GetContent's Url, falling back to ContentItem.Url,
                // after the entry is stored as the selected navigation item in the shared state.
                // ForceLoad comes from the content when it is UrlContent, and from this widget's
                // ForceLoad otherwise.
                if (ContentItem.Type == ContentModelType.Url || ContentItem.Type == ContentModelType.Page)
                {
                    var data = ContentItem.GetContent();
                    StateContainer.SelectedNavigationItem = NavigationItem;
                    NavigationManager.NavigateTo(data?.Url ?? ContentItem.Url, data != null && data is UrlContent ? ((UrlContent)data).ForceLoad : ForceLoad);
                }
                else
                {
                    // Any other content type opens the content page for the entry's ContentId, for
                    // example 12 gives Portal/Content/12 relative to the app base. It does this
                    // without a full reload and without replacing the history entry.
                    NavigationManager.NavigateTo($"Portal/Content/{NavigationItem.ContentId}", false, false);
                }
            }
            return Task.FromResult(false);
        }
    }
}
