/*
 * Card-style clickable tile showing an optional Font Awesome icon and a white title. It is
 * coloured by a theme colour name, by a raw CSS colour, or grey when disabled. Clicks reach
 * Clicked only when the tile is enabled and a handler is bound.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Velvobex.Portal.Blazor.Shared.Components.Buttons
{
    public class LargeButton : ComponentBase
    {
        [Parameter]
        public string Title { get; set; }

        [Parameter]
        public string Icon { get; set; }

        [Parameter]
        public string Colour { get; set; }

        [Parameter]
        public string HexColour { get; set; }

        [Parameter]
        public EventCallback Clicked { get; set; }

        [Parameter]
        public bool Disabled { get; set; }

        /// <summary>
        /// Title font size in rem; the default is written as font-size:0.9375rem.
        /// </summary>
        [Parameter]
        public double TextSize { get; set; } = 0.9375;

        /// <summary>
        /// Appended to "text-", so the default gives the class text-left.
        /// </summary>
        [Parameter]
        public string TextAllignment { get; set; } = "left";


        public void OnClick()
        {
            if (!Disabled && Clicked.HasDelegate)
                Clicked.InvokeAsync();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Disabled wins with grey-300; otherwise a Colour name is used; with neither Colour
            // nor HexColour it falls back to primary-600. With only HexColour set, the class
            // becomes a bare "bg-" and the colour comes from the inline style. Example: Colour
            // null and HexColour "#336699" give class "card card-body bg- w-100" and style
            // "background-color:#336699;".
            var background = Disabled
                ? "grey-300"
                : !string.IsNullOrWhiteSpace(Colour)
                    ? Colour
                    : string.IsNullOrWhiteSpace(HexColour) ? "primary-600" : "";

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClick()));
            builder.AddAttribute(2, "class", $"card card-body bg-{background} w-100");
            builder.AddAttribute(3, "disabled", Disabled);
            // Left empty while disabled, so HexColour is not applied to a disabled tile.
            builder.AddAttribute(4, "style", $"background-color:{(Disabled ? "" : HexColour)};");

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", $"media text-{TextAllignment}");

            // Without an Icon the wrapper is skipped, while the literal sequence numbers 7 to 10
            // stay reserved for it, so diffing still lines up.
            if (!string.IsNullOrWhiteSpace(Icon))
            {
                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "mr-2");
                builder.OpenElement(9, "i");
                builder.AddAttribute(10, "class", $"{Icon} fa-2x text-white");
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "media-body");
            builder.OpenElement(13, "h6");
            builder.AddAttribute(14, "class", "media-title font-weight-semibold mt-1 mb-1 text-white");
            builder.AddAttribute(15, "style", $"font-size:{TextSize}rem;");
            builder.OpenElement(16, "span");
            builder.AddAttribute(17, "class", "text-defaults text-white");
            builder.AddContent(18, Title);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

    }
}
