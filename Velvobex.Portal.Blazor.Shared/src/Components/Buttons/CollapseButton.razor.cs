/*
 * Toggle button that flips its own collapsed state on each click, swaps a plus or minus icon to
 * match, and reports the resulting collapse CSS classes to the parent through OnCollapse.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Security.Policy;

namespace Velvobex.Portal.Blazor.Shared.Components.Buttons
{
    public class CollapseButton : ComponentBase
    {
        [Parameter]
        public string Class { get; set; } = "bg-transparent";

        [Parameter]
        public EventCallback<string> OnCollapse { get; set; }

        [Parameter]
        public bool IsCollapsed { get; set; }

        public void OnClick()
        {
            // The flip happens before the callback. Starting from IsCollapsed false, a click sets
            // it to true, sends "collapse" and shows fa-plus; a second click sends "collapse show"
            // and shows fa-minus.
            IsCollapsed = !IsCollapsed;

            if(OnCollapse.HasDelegate)
            {
                if (IsCollapsed)
                    OnCollapse.InvokeAsync("collapse");
                else
                    OnCollapse.InvokeAsync("collapse show");
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "type", "button");
            builder.AddAttribute(2, "data-toggle", "collapse");
            builder.AddAttribute(3, "class", $"{Class} border-0");
            // Keeps the click from reaching handlers on enclosing elements.
            builder.AddEventStopPropagationAttribute(4, "onclick", true);
            builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClick()));
            builder.OpenElement(6, "i");
            builder.AddAttribute(7, "class", $"text-primary fas fa-solid {(IsCollapsed ? "fa-plus" : "fa-minus")} collapse show");
            builder.CloseElement();
            builder.CloseElement();
        }

    }
}
