/*
 * Renders a button-styled anchor that toggles a dropdown and shows an optional icon, the title and
 * a chevron. A menu div holding the child items, such as ButtonDropdownItem or DropdownItem
 * entries, follows the anchor.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Velvobex.Portal.Blazor.Shared.Components.Menus
{
    public class ButtonDropdownMenu : ComponentBase
    {
        [Parameter]
        public string Class { get; set; }
        [Parameter]
        public string Title { get; set; }
        [Parameter]
        public string? Icon { get; set; }
        [Parameter]
        public string Colour { get; set; } = "primary";
        [Parameter]
        public string TextColour { get; set; } = "white";
        [Parameter]
        public bool KeepOpen { get; set; }
        [Parameter]
        public RenderFragment ChildContent { get; set; }

		protected override void BuildRenderTree(RenderTreeBuilder __builder)
		{
			__builder.OpenElement(0, "div");
			__builder.AddAttribute(1, "class", "form-check form-check-inline form-check-light mr-0");
			__builder.OpenElement(2, "a");
			// Colour "primary", a null Class and TextColour "white" give "btn btn-primary
			// text-white", where the null Class leaves a double space.
			__builder.AddAttribute(3, "class", "btn btn-" + Colour + " " + Class + " text-" + TextColour);
			__builder.AddAttribute(4, "data-toggle", "dropdown");
			// A whitespace-only Icon counts as absent, so no icon element with an empty "fa-"
			// class is emitted.
			if (!string.IsNullOrWhiteSpace(Icon))
			{
				__builder.OpenElement(5, "i");
				__builder.AddAttribute(6, "class", "far fa-" + Icon + " mr-2");
				__builder.CloseElement();
			}
			__builder.AddContent(7, Title);
			__builder.AddMarkupContent(8, "\r\n\t\t<i class=\"far fa-chevron-down ml-1\"></i>");
			__builder.CloseElement();
			__builder.AddMarkupContent(9, "\r\n\t");
			__builder.OpenElement(10, "div");
			// KeepOpen only adds the "keepOpen" class, and this component attaches no behaviour to
			// it. When KeepOpen is false the class ends in a trailing space.
			__builder.AddAttribute(11, "class", "dropdown-menu " + (KeepOpen ? "keepOpen" : ""));
			__builder.AddAttribute(12, "data-popper-placement", "bottom-start");
			__builder.AddContent(13, ChildContent);
			__builder.CloseElement();
			__builder.CloseElement();
		}
	}
}
