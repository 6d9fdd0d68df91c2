/*
 * Select input that renders the same bound select element as InputSelect and additionally captures
 * an element reference. Extra attributes, the CSS class and the child options pass straight
 * through.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using System;

namespace Velvobex.Portal.Blazor.Shared.Components.Inputs;

public class InputSelect2<TValue> : InputSelect<TValue>
{
    [Inject] IJSRuntime JsRuntime { get; set; }
    private DotNetObjectReference<InputSelect2<TValue>> _this;
    ElementReference _element;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "select");
        builder.AddMultipleAttributes(1, AdditionalAttributes);
        builder.AddAttribute(2, "class", CssClass);
        builder.AddAttribute(3, "value", BindConverter.FormatValue(CurrentValueAsString));
        // The change event writes to CurrentValueAsString, so the base's string parsing turns the
        // chosen option's value into TValue.
        builder.AddAttribute(4, "onchange", EventCallback.Factory.CreateBinder<string>(this, __value => CurrentValueAsString = __value, CurrentValueAsString));
        builder.AddElementReferenceCapture(5, r => _element = r);
        builder.AddContent(6, ChildContent);
        builder.CloseElement();
    }

    private Guid _id = Guid.NewGuid();
}
