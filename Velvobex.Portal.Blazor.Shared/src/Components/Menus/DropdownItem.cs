/*
 * Renders a dropdown entry as a span holding a coloured icon and the child content. Clicks are
 * passed to OnClick and stopped from bubbling to enclosing elements.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Velvobex.Portal.Blazor.Shared.Components.Menus
{
    public class DropdownItem : ComponentBase
    {
        [Parameter]
        public string? Icon { get; set; } = null;
        [Parameter]
        public string? IconColour { get; set; } = null;
        [Parameter]
        public string? Colour { get; set; } = null;
        [Parameter]
        public RenderFragment? ChildContent { get; set; } = null;
        [Parameter]
        public EventCallback OnClick { get; set; }
        async Task Clicked()
        {
            if (OnClick.HasDelegate)
            {
                await OnClick.InvokeAsync();
            }
        }

		protected override void BuildRenderTree(RenderTreeBuilder __builder)
		{
			__builder.OpenElement(0, "span");
			__builder.AddAttribute(1, "href", "#");
			__builder.AddAttribute(2, "class", "dropdown-item text-" + Colour);
			__builder.AddAttribute<MouseEventArgs>(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Clicked()));
			// This is registered for the same onclick event as the handler above, so the callback
			// still runs while the DOM event travels no further up.
			__builder.AddEventStopPropagationAttribute(4, "onclick", true);
			// The icon element is emitted whatever Icon holds. With Icon and IconColour both null,
			// its class becomes "text- far fa- me-2".
			__builder.OpenElement(5, "i");
			__builder.AddAttribute(6, "class", "text-" + IconColour + " far fa-" + Icon + " me-2");
			__builder.CloseElement();
			__builder.AddMarkupContent(7, "\r\n    ");
			__builder.AddContent(8, ChildContent);
			__builder.CloseElement();
		}
	}
}
