/*
 * Renders one wizard step body: a title heading followed by a fieldset with role tabpanel that
 * holds the child content.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Velvobex.Portal.Blazor.Shared.Components.Displays
{
    public partial class WizardStep : ComponentBase
    {
        [Parameter]
        public RenderFragment ChildContent { get; set; }


        [Parameter]
        public string Title { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "h6");
            builder.AddAttribute(1, "class", "title");
            // A null Title adds no text, but the h6 element is still emitted.
            builder.AddContent(2, Title);
            builder.CloseElement();
            builder.AddMarkupContent(3, "\r\n");
            builder.OpenElement(4, "fieldset");
            builder.AddAttribute(5, "role", "tabpanel");
            builder.AddAttribute(6, "class", "body");
            builder.AddContent(7, ChildContent);
            builder.CloseElement();
        }
    }
}
