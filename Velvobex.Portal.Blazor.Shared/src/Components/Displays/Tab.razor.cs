/*
 * A single tab page that registers with its enclosing TabContainer and stays in the render tree
 * when inactive, only switching to display none, so its content keeps its state between tab
 * switches.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Velvobex.Portal.Blazor.Shared.Components.Displays
{
    public partial class Tab : ComponentBase
    {
        /// <summary>
        /// Number handed out by the container when this tab registers; it is also the fallback
        /// ButtonId.
        /// </summary>
        public int _tabPosition;

        [Parameter]
        public string Title { get; set; }

        [Parameter]
        public string Icon { get; set; }

        [Parameter]
        public string ButtonId { get; set; }

        [CascadingParameter]
        private TabContainer Parent { get; set; }

        [Parameter]
        public EventCallback OnTabSelected { get; set; }
        [Parameter]
        public RenderFragment ChildContent { get; set; }
        [Parameter]
        public bool Active { get; set; }
        [Parameter]
        public bool Visible { get; set; } = true;

        protected override void OnInitialized()
        {
            // Parent arrives as the container's cascading value, so a Tab placed outside a
            // TabContainer has nothing to register with and fails here.
            _tabPosition = Parent.AddItem(this);
        }

        protected override void OnParametersSet()
        {
            // Example: the third tab to register, with no ButtonId given, gets "2".
            if (ButtonId == null)
                ButtonId = $"{_tabPosition}";
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            // Only the container's ActiveItem is shown; every other tab's body stays mounted but
            // hidden.
            builder.AddAttribute(1, "style", (Parent.ActiveItem == this ? "" : "display: none;") + "height: 100%;");
            builder.AddContent(2, ChildContent);
            builder.CloseElement();
        }
    }
}
