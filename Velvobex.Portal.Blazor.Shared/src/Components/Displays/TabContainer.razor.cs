/*
 * Hosts a header strip and the tab bodies, and cascades itself so that each child Tab registers
 * during initialization. Registration order sets both the header order and the number each tab
 * receives. The first tab, or a later one marked Active, becomes ActiveItem. Clicking a header
 * makes that tab active, raises the container's callback and then the tab's own. Tab bodies read
 * ActiveItem while rendering to decide whether to show.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Velvobex.Portal.Blazor.Shared.Components.Displays
{
    public partial class TabContainer : ComponentBase
    {

        public Tab ActiveItem { get; private set; }

        [Parameter]
        public RenderFragment Tabs { get; set; }

        [Parameter]
        public EventCallback<Tab> OnTabSelected { get; set; }

        [Parameter]
        public string CssClass { get; set; }

        [Parameter]
        public string CssStyle { get; set; }

        /// <summary>
        /// Next number to hand out; it only grows, so removing or clearing tabs does not free
        /// numbers already given.
        /// </summary>
        private int tabId { get; set; }
        ICollection<Tab> tabs = new List<Tab>();
        Guid tabContainerId = Guid.NewGuid();

        public int AddItem(Tab tabItem)
        {
            tabs.Add(tabItem);
            // If several tabs register with Active set, the last of them wins; with none set, the
            // first tab to register stays active.
            if (tabs.Count is 1 || tabItem.Active)
                ActiveItem = tabItem;
            // The header strip is built from this list before the child tabs initialize, so
            // without this re-render a newly registered tab would have no header.
            StateHasChanged();
            return tabId++;

        }

        public async Task ActivateItem(Tab item)
        {
            ActiveItem = item;
            // The container's callback runs before the tab's own, and both run after ActiveItem
            // has changed, so handlers already see the new tab.
            await OnTabSelected.InvokeAsync(ActiveItem);
            await ActiveItem.OnTabSelected.InvokeAsync();
        }

        /// <summary>
        /// Only the list changes; ActiveItem and the drawn headers stay as they are until Refresh
        /// or another render.
        /// </summary>
        public void ResetTabs()
        {
            tabs.Clear();
        }

        public void RemoveTab(Tab tab)
        {
            tabs.Remove(tab);
        }

        public ICollection<Tab> GetTabs()
            => tabs;

        public void Refresh()
            => StateHasChanged();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CascadingValue<TabContainer>>(0);
            builder.AddAttribute(1, "Value", this);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(3, "ul");
                content.AddAttribute(4, "class", "nav nav-tabs nav-tabs-solid rounded bg-primary border-0");
                foreach (var tab in tabs)
                {
                    // An invisible tab gets no header but stays registered and can still be
                    // ActiveItem.
                    if (!tab.Visible)
                        continue;

                    content.OpenElement(5, "li");
                    content.AddAttribute(6, "class", "nav-item");
                    content.OpenElement(7, "a");
                    content.AddAttribute(8, "class", "nav-link " + (tab == ActiveItem ? "active" : ""));
                    content.AddAttribute(9, "data-toggle", "tab");
                    // The lambda captures this iteration's tab, so each header activates its own
                    // tab.
                    content.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ActivateItem(tab)));
                    if (!string.IsNullOrWhiteSpace(tab.Icon))
                    {
                        content.OpenElement(11, "i");
                        content.AddAttribute(12, "class", tab.Icon + " mr-2");
                        content.CloseElement();
                    }
                    content.OpenElement(13, "div");
                    content.AddAttribute(14, "class", "d-none d-sm-inline d-md-inline d-lg-inline d-xl-inline");
                    content.AddContent(15, tab.Title);
                    content.CloseElement();
                    content.CloseElement();
                    content.CloseElement();
                }
                content.CloseElement();
                content.AddMarkupContent(16, "\r\n\r\n\t");
                content.OpenElement(17, "div");
                content.AddAttribute(18, "class", "tab-content " + CssClass);
                content.AddAttribute(19, "style", CssStyle);
                // Tabs holds the Tab components themselves; they register while this content first
                // renders, and that is what fills the list iterated above.
                content.AddContent(20, Tabs);
                content.CloseElement();
            }));
            builder.CloseComponent();
        }
    }
}
