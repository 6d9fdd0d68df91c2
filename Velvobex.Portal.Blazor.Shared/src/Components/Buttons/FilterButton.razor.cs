/*
 * Outline button whose background and text colour classes both come from Colour, and whose click
 * is passed straight to the OnClick callback.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Threading.Tasks;

namespace Velvobex.Portal.Blazor.Shared.Components.Buttons
{
    public class FilterButton : ComponentBase
    {
        [Parameter]
        public RenderFragment ChildContent { get; set; }

        [Parameter]
        public string Colour { get; set; }

        [Parameter]
        public string Class { get; set; }

        [Parameter]
        public string CustomClass { get; set; }

        [Parameter]
        public EventCallback OnClick { get; set; }

        private async Task Clicked()
        {
            await OnClick.InvokeAsync();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "button");
            // With Colour "danger" the class reads "btn btn-outline {Class} bg-danger text-danger
            // {CustomClass}"; a null Class or CustomClass leaves an empty gap.
            builder.AddAttribute(1, "class", $"btn btn-outline {Class} bg-{Colour} text-{Colour} {CustomClass}");
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Clicked()));
            builder.AddAttribute(3, "area-pressed", "true");
            // The click neither bubbles to parent handlers nor runs the browser default action, so
            // inside a form it does not submit that form.
            builder.AddEventStopPropagationAttribute(4, "onclick", true);
            builder.AddEventPreventDefaultAttribute(5, "onclick", true);
            builder.AddContent(6, ChildContent);
            builder.CloseElement();
        }
    }
}
