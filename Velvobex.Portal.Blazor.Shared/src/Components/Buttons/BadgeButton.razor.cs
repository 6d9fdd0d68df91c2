using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Velvobex.Portal.Blazor.Shared.Components.Buttons
{
    /// <summary>
    /// A clickable badge whose colour fills the badge-{Colour} class.
    /// </summary>
    public class BadgeButton : ComponentBase
    {
        [Parameter]
        public RenderFragment ChildContent { get; set; }

        [Parameter]
        public string Colour { get; set; }

        [Parameter]
        public EventCallback Clicked { get; set; }

        [Parameter]
        public bool Disabled { get; set; }

        public void OnClick()
        {
            // Without a handler, or while disabled, a click does nothing.
            if (!Disabled && Clicked.HasDelegate)
                Clicked.InvokeAsync();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "span");
            builder.AddAttribute(1, "type", "button");
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClick()));
            // Disabled is passed as an attribute on the span; OnClick ignores clicks while it is set.
            builder.AddAttribute(3, "disabled", Disabled);
            builder.AddAttribute(4, "class", $"badge badge-{Colour}");
            builder.AddContent(5, ChildContent);
            builder.CloseElement();
        }
    }
}
