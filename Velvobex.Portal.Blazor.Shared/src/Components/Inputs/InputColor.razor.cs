/*
 * Renders a native colour-picker input that uses the form input base class's binding and
 * validation, and shows DefaultColour when the bound value is blank.
 */
namespace Velvobex.Portal.Blazor.Shared.Components.Inputs
{
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Forms;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.JSInterop;

    public class InputColor : InputText
    {
        ElementReference _element;

        [Parameter]
        public string? DefaultColour { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "input");
            builder.AddAttribute(1, "type", "color"); // Set the type attribute to color
            builder.AddMultipleAttributes(2, AdditionalAttributes); // Add additional attributes
            builder.AddAttribute(3, "class", CssClass); // Add the CSS class
            // When CurrentValue is null or whitespace and DefaultColour is not blank, the picker
            // shows DefaultColour, but the bound value stays blank until the user picks a colour.
            builder.AddAttribute(4, "value", BindConverter.FormatValue(string.IsNullOrWhiteSpace(CurrentValue) && !string.IsNullOrWhiteSpace(DefaultColour) ? DefaultColour : CurrentValue));
            // The change event writes through CurrentValueAsString, so the base class's parsing
            // and field-change notification run on every pick.
            builder.AddAttribute(5, "onchange", EventCallback.Factory.CreateBinder<string>(this, __value => CurrentValueAsString = __value, CurrentValueAsString));
            builder.AddElementReferenceCapture(6, r => _element = r);
            builder.CloseElement();
        }
    }
}
