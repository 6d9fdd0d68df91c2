/*
 * Renders a dropdown toggle button with an optional icon, a title and a chevron, followed by a
 * menu container that holds ChildContent. Colour sets both the background and the text class.
 * KeepOpen only adds a marker class to the menu.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Velvobex.Portal.Blazor.Shared.Components.Menus
{
    public class FilterButtonDropdownMenu : ComponentBase
    {
        [Parameter]
        public string Class { get; set; }
        [Parameter]
        public string Colour { get; set; } = "primary";
        [Parameter]
        public string TextColour { get; set; } = "primary";
        [Parameter]
        public string Style { get; set; } 
        [Parameter]
        public string? Title { get; set; }
        [Parameter]
        public string? Icon { get; set; }
        [Parameter]
        public bool KeepOpen { get; set; }
        [Parameter]
        public RenderFragment? ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "form-check form-check-inline form-check-light mr-0");
            __builder.OpenElement(2, "button");
            // For example, Colour "primary" and Class "w-100" give "btn btn-outline w-100
            // bg-primary text-primary justify-content-between".
            __builder.AddAttribute(3, "class", "btn btn-outline " + Class + " bg-" + Colour + " text-" + Colour + " justify-content-between");
            __builder.AddAttribute(4, "data-toggle", "dropdown");
            __builder.AddAttribute(5, "style", Style);
            // Stops bubbling to parent click handlers.
            global::Microsoft.AspNetCore.Components.Web.WebRenderTreeBuilderExtensions.AddEventStopPropagationAttribute(__builder, 6, "onclick", true);
            // Also prevents the default action; a button without a type attribute inside a form
            // would otherwise submit that form.
            global::Microsoft.AspNetCore.Components.Web.WebRenderTreeBuilderExtensions.AddEventPreventDefaultAttribute(__builder, 7, "onclick", true);
            __builder.OpenElement(8, "div");
            __builder.AddAttribute(9, "style", "display: flex; justify-content: space-between; width: 100%;");
            // The icon element is added only when Icon is not blank.
            if (!string.IsNullOrWhiteSpace(Icon))
            {
                __builder.OpenElement(10, "i");
                __builder.AddAttribute(11, "class", "far fa-" + Icon + " mr-2");
                __builder.CloseElement();
            }
            __builder.AddContent(12, Title);
            __builder.AddMarkupContent(13, "\r\n\t\t\t<i class=\"far fa-chevron-down ml-1 mt-1 text-right\"></i>");

            __builder.CloseElement();
            __builder.CloseElement();


            __builder.AddMarkupContent(14, "\r\n\t\r\n\t");
            __builder.OpenElement(15, "div");
            // Adds the "keepOpen" class only when KeepOpen is true.
            __builder.AddAttribute(16, "class", "dropdown-menu "+(KeepOpen? "keepOpen":""));
            // Sets the initial placement attribute of the menu, below the button and aligned to
            // its start.
            __builder.AddAttribute(17, "data-popper-placement", "bottom-start");
            __builder.AddContent(18, ChildContent);
            __builder.CloseElement();
            __builder.CloseElement();
        }
    }
}
