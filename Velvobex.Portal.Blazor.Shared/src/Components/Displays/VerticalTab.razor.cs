/*
 * A tab page for VerticalTabContainer that registers itself on initialization and renders its
 * content only while it is the container's active item, so the components of an inactive page
 * leave the render tree entirely.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Velvobex.Portal.Blazor.Shared.Components.Displays
{
    public partial class VerticalTab : ComponentBase
    {
        private int _tabPosition;
        [Parameter]
        public string Title { get; set; }

        [Parameter]
        public string Icon { get; set; }

        [Parameter]
        public string ButtonId { get; set; }

        [CascadingParameter]
        private VerticalTabContainer Parent { get; set; }

        [Parameter]
        public EventCallback OnTabSelected { get; set; }
        [Parameter]
        public RenderFragment ChildContent { get; set; }

        protected override void OnInitialized()
        {
            _tabPosition = Parent.AddItem(this);
        }

        protected override void OnParametersSet()
        {
            // Example: the first tab to register, position 0, gets "button-tab-0"; an explicit
            // ButtonId is kept as given.
            if (ButtonId == null)
                ButtonId = $"button-tab-{_tabPosition}";
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // With no else branch, an inactive tab renders nothing at all.
            if (Parent.ActiveItem == this)
                builder.AddContent(0, ChildContent);
        }
    }
}
