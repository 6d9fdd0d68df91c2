/*
 * Renders a two-column layout: a vertical navigation list built from the registered tabs on the
 * left, and the Tabs fragment on the right. The whole layout is wrapped in a cascading value of
 * this container, so content inside Tabs can reach it. Tabs are added through AddItem, and the
 * first one added becomes active. Clicking a link calls ActivateItem, which records the active
 * tab, runs the container's callback and then the tab's own, and re-renders.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Velvobex.Portal.Blazor.Shared.Components.Displays
{
    public class VerticalTabContainer : ComponentBase
    {
        private Guid _tabContainerId = Guid.NewGuid();
        /// <summary>
        /// Insertion order here is the order of the links in the navigation list.
        /// </summary>
        private ICollection<VerticalTab> _tabs = new List<VerticalTab>();

        [Parameter] public RenderFragment Tabs { get; set; }
        [Parameter] public EventCallback<VerticalTab> OnTabSelected { get; set; }
        [Parameter] public string CssClass { get; set; }
        public VerticalTab ActiveItem { get; private set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Cascading this instance lets components rendered inside Tabs find the container and
            // call AddItem or ActivateItem.
            builder.OpenComponent<CascadingValue<VerticalTabContainer>>(0);
            builder.AddAttribute(1, "Value", this);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(3, "div");
                content.AddAttribute(4, "class", "row");

                content.OpenElement(5, "div");
                content.AddAttribute(6, "class", "col-3");
                content.OpenElement(7, "div");
                content.AddAttribute(8, "class", "mr-4 ml-2 w-75");
                content.OpenElement(9, "ul");
                content.AddAttribute(10, "class", "nav flex-column nav-tabs nav-tabs-solid rounded bg-primary border-0");

                // Sequence numbers repeat on each pass of the loop, which the renderer accepts for
                // loop-generated content.
                foreach (var tab in _tabs)
                {
                    content.OpenElement(11, "li");
                    content.AddAttribute(12, "class", "nav-item");
                    content.OpenElement(13, "a");
                    // The active tab is found by reference identity, so only the exact instance
                    // passed to ActivateItem or AddItem gets highlighted.
                    content.AddAttribute(14, "class", "nav-link " + (ReferenceEquals(tab, ActiveItem) ? "active" : ""));
                    content.AddAttribute(15, "data-toggle", "tab");
                    // Each handler captures its own loop variable, so clicking a link activates
                    // that tab.
                    content.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ActivateItem(tab)));

                    // The icon element is emitted only when Icon is not null or whitespace.
                    if (!string.IsNullOrWhiteSpace(tab.Icon))
                    {
                        content.OpenElement(17, "i");
                        content.AddAttribute(18, "class", tab.Icon + " mr-2");
                        content.CloseElement();
                    }

                    content.OpenElement(19, "div");
                    content.AddAttribute(20, "class", "d-none d-sm-inline d-md-inline d-lg-inline d-xl-inline");
                    content.AddContent(21, tab.Title);
                    content.CloseElement();

                    content.CloseElement();
                    content.CloseElement();
                }

                content.CloseElement();
                content.CloseElement();
                content.CloseElement();

                content.AddMarkupContent(22, "\r\n\t\t");

                content.OpenElement(23, "div");
                content.AddAttribute(24, "class", "col-9");
                content.OpenElement(25, "div");
                content.AddAttribute(26, "class", "tab-content " + CssClass + " w-100");
                content.AddContent(27, Tabs);
                content.CloseElement();
                content.CloseElement();

                content.CloseElement();
            }));
            builder.CloseComponent();
        }

        public int AddItem(VerticalTab tabItem)
        {
            _tabs.Add(tabItem);

            // Only the first tab added becomes active, so later additions leave the current
            // selection alone.
            if (_tabs.Count == 1)
            {
                ActiveItem = tabItem;
            }

            // The navigation list is built from _tabs rather than from parameters, so a re-render
            // is requested explicitly.
            StateHasChanged();

            // The return value is the new count; for example, the third tab added gets 3.
            return _tabs.Count;
        }

        public async Task ActivateItem(VerticalTab item)
        {
            ActiveItem = item;

            // The container's callback runs before the tab's own callback.
            await OnTabSelected.InvokeAsync(ActiveItem);

            await ActiveItem.OnTabSelected.InvokeAsync(null);

            StateHasChanged();
        }

        public void ResetTabs()
        {
            // ActiveItem is left unchanged, and no re-render is requested here.
            _tabs.Clear();
        }
    }
}
