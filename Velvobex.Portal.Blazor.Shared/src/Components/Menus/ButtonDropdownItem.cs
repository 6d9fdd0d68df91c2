/*
 * Renders one clickable dropdown row as a button, with an optional Font Awesome style icon before
 * the child content. Clicks are passed to the parent's OnClick callback when one is bound.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using ServiceStack;

namespace Velvobex.Portal.Blazor.Shared.Components.Menus
{
    public class ButtonDropdownItem : ComponentBase
    {
        [Parameter]
        public string? Icon { get; set; } = null;
        [Parameter]
        public string IconPrefix { get; set; } = "far";
        [Parameter]
        public string? IconColour { get; set; } = null;
        [Parameter]
        public string? Colour { get; set; } = null;
        [Parameter]
        public string? CustomStyle { get; set; } = null;
        [Parameter]
        public string? CustomClass { get; set; } = null;
        [Parameter]
        public RenderFragment? ChildContent { get; set; } = null;
        [Parameter]
        public EventCallback OnClick { get; set; }
        /// <summary>
        /// Checks HasDelegate so that an item with no OnClick bound still renders, and clicking it
        /// then does nothing.
        /// </summary>
        async Task Clicked()
        {
            if (OnClick.HasDelegate)
            {
                await OnClick.InvokeAsync();
            }
        }
    
		protected override void BuildRenderTree(RenderTreeBuilder __builder)
		{
			__builder.OpenElement(0, "button");
			// A null CustomClass concatenates as empty, which leaves "dropdown-item " with a
			// trailing space.
			__builder.AddAttribute(1, "class", "dropdown-item " + CustomClass);
			__builder.AddAttribute(2, "style", CustomStyle);
			__builder.AddAttribute<MouseEventArgs>(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Clicked()));
			if (Icon != null)
			{
				__builder.OpenElement(4, "i");
				// With Icon "trash" and IconColour "danger" this yields "far fa-trash me-2
				// text-danger". A null IconColour leaves a bare "text-".
				__builder.AddAttribute(5, "class", IconPrefix + " fa-" + Icon + " me-2 text-" + IconColour);
				__builder.CloseElement();
			}
			__builder.AddContent(6, ChildContent);
			__builder.CloseElement();
		}
	}
}
