/*
 * Renders a dropdown whose trigger is an icon link and whose menu wraps the caller's ChildContent.
 * The data-toggle attribute lets the page's dropdown script open the menu. An inline style block
 * greys the icon and darkens it on hover.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Velvobex.Portal.Blazor.Shared.Components.Menus
{
    public class DropdownMenu : ComponentBase
    {
        [Parameter]
        public string DropdownDirection { get; set; }
        [Parameter]
        public string Icon { get; set; }
        [Parameter]
        public string Colour { get; set; }
        [Parameter]
        public string Class { get; set; }
        [Parameter]
        public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            // DropdownDirection completes the "drop" class: "down" with Class "float-right" gives
            // "dropdown dropdown float-right", and "left" gives "dropdown dropleft float-right".
            __builder.AddAttribute(1, "class", "dropdown drop" + DropdownDirection + " " + Class);
            __builder.OpenElement(2, "a");
            __builder.AddAttribute(3, "href", "#");
            __builder.AddAttribute(4, "class", "list-icons-item p-1");
            __builder.AddAttribute(5, "data-toggle", "dropdown");
            // Stops the click from bubbling, so handlers on parent elements do not fire when the
            // menu is toggled.
            global::Microsoft.AspNetCore.Components.Web.WebRenderTreeBuilderExtensions.AddEventStopPropagationAttribute(__builder, 6, "onclick", true);
            __builder.OpenElement(7, "i");
            // Icon is a Font Awesome name without prefix, for example "ellipsis-v" gives "far
            // fa-ellipsis-v icon-muted".
            __builder.AddAttribute(8, "class", "far fa-" + Icon + " icon-muted");
            __builder.AddAttribute(9, "style", "font-size: 1.2rem;");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(10, "\r\n    ");
            __builder.OpenElement(11, "div");
            __builder.AddAttribute(12, "class", "dropdown-menu");
            __builder.AddAttribute(13, "style", "z-index:5");

            __builder.AddContent(14, ChildContent);

            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(15, "\r\n\r\n");
            // Emitted once for each instance; the rules apply to every .icon-muted element on the
            // page.
            __builder.AddMarkupContent(16, @"<style>
    .icon-muted {
        color: #999; /* Use your desired muted/grey color */
        transition: color 0.3s;
    }

    /* Change icon color on button hover */
    .list-icons-item:hover .icon-muted {
        color: #171717; /* Use your desired hover color */
    }
</style>");
        }
    }
}
