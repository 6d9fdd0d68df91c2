/*
 * Nullable time-of-day input shown as a read-only text box with a clock button and a drop-down
 * list of times. Focus and blur set the Focused flag, which adds the picker's open classes. The
 * list runs from MinTime to MaxTime in Step increments. Pressing an item writes its hours:minutes
 * text to CurrentValueAsString, which TryParseValueFromString turns back into a TimeSpan.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Velvobex.Portal.Blazor.Shared.Components.Inputs;

public class InputTimePicker : InputBase<TimeSpan?>
{
    ElementReference _element;
    [Inject] private IJSRuntime JsRuntime { get; set; }

    [Parameter] public TimeSpan Step { get; set; }
    [Parameter] public TimeSpan? MinTime { get; set; }
    [Parameter] public TimeSpan? MaxTime { get; set; }
    [Parameter] public bool Focused { get; set; }

    public void Focus()
    {
        // When Focus or Blur runs from the rendered event handlers, the event callback re-renders
        // this component so the open classes follow the flag.
        Focused = true;
    }

    public void Blur()
    {
        Focused = false;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // A running counter supplies the sequence numbers because the number of list items, and so
        // of frames, depends on MinTime, MaxTime and Step.
        int seq = 0;

        builder.OpenElement(seq++, "div");
        builder.AddAttribute(seq++, "onblur", EventCallback.Factory.Create<MouseEventArgs>(this, this.Blur));
        builder.AddAttribute(seq++, "class", "input-group");
        builder.OpenElement(seq++, "span");
        builder.AddAttribute(seq++, "class", "input-group-prepend");
        builder.OpenElement(seq++, "span");
        // Clicking the clock icon focuses the input, and the input's onfocus handler then opens
        // the picker.
        builder.AddAttribute(seq++, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _element.FocusAsync()));
        builder.AddAttribute(seq++, "class", "input-group-text");
        builder.OpenElement(seq++, "i");
        builder.AddAttribute(seq++, "class", "far fa-clock");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(seq++, "input");
        builder.AddMultipleAttributes(seq++, AdditionalAttributes);
        builder.AddAttribute(seq++, "class", "velvobex--time--picker form-control valid picker__input " + (Focused ? "picker__input--active" : ""));
        builder.AddAttribute(seq++, "value", BindConverter.FormatValue(CurrentValueAsString));
        // Read-only, so a time comes only from the list or the clear button.
        builder.AddAttribute(seq++, "readonly", "readonly");
        builder.AddAttribute(seq++, "onchange", EventCallback.Factory.CreateBinder<string>(this, __value => CurrentValueAsString = __value, CurrentValueAsString));
        builder.AddAttribute(seq++, "onfocus", EventCallback.Factory.Create<MouseEventArgs>(this, this.Focus));
        builder.AddAttribute(seq++, "onblur", EventCallback.Factory.Create<MouseEventArgs>(this, this.Blur));
        builder.AddElementReferenceCapture(seq++, r => _element = r);
        builder.CloseElement();

        builder.OpenElement(seq++, "div");
        builder.AddAttribute(seq++, "class", $"picker picker--time{(Focused ? " picker--opened picker--focused" : "")} w-100 mw-100");
        builder.OpenElement(seq++, "div");
        builder.AddAttribute(seq++, "class", "picker__holder w-100 mw-100");
        builder.OpenElement(seq++, "div");
        builder.AddAttribute(seq++, "class", "picker__frame");
        builder.OpenElement(seq++, "div");
        builder.AddAttribute(seq++, "class", "picker__wrap");
        builder.OpenElement(seq++, "div");
        builder.AddAttribute(seq++, "class", "picker__box");
        builder.OpenElement(seq++, "ul");
        builder.AddAttribute(seq++, "class", "picker__list");

        var stepSpan = Step;
        // A zero Step would never advance the loop, so it becomes one minute.
        if (stepSpan == TimeSpan.Zero) stepSpan = TimeSpan.FromMinutes(1);
        var start = MinTime ?? TimeSpan.Zero;
        // Without MaxTime the list ends at one day plus one minute. Items show only Hours and
        // Minutes, so the last two read 00:00 and 00:01, and a one-minute step from 00:00 gives
        // 1,442 items.
        var end = MaxTime ?? TimeSpan.FromDays(1).Add(TimeSpan.FromMinutes(1));
        // Example: MinTime 08:00, MaxTime 09:00 and Step 30 minutes give 08:00, 08:30 and 09:00,
        // because the end is inclusive.
        while (start <= end)
        {
            var v = start;
            var value = $"{v.Hours:00}:{v.Minutes:00}";
            builder.OpenElement(seq++, "li");
            // Highlighting needs exact equality with Value, so a value with seconds matches no
            // item.
            builder.AddAttribute(seq++, "class", "picker__list-item " + (v == Value ? "picker__list-item--selected picker__list-item--highlighted picker__list-item--viewset" : ""));
            // Mousedown fires before the input loses focus, so the choice is recorded before the
            // blur handler closes the picker. Because value is declared inside the loop, each
            // handler keeps its own text.
            builder.AddAttribute(seq++, "onmousedown", EventCallback.Factory.Create<MouseEventArgs>(this, (e) => CurrentValueAsString = value));
            builder.AddContent(seq++, value);
            builder.CloseElement();
            start += stepSpan;
        }
        builder.OpenElement(seq++, "li");
        builder.AddAttribute(seq++, "class", "presentation");
        builder.OpenElement(seq++, "button");
        builder.AddAttribute(seq++, "type", "button");
        builder.AddAttribute(seq++, "class", "picker__button--clear");
        // Null takes TryParseValueFromString's blank case, which clears the value without a
        // validation message.
        builder.AddAttribute(seq++, "onmousedown", EventCallback.Factory.Create<MouseEventArgs>(this, (e) => CurrentValueAsString = null));
        builder.AddContent(seq++, "Clear");
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    protected override string FormatValueAsString(TimeSpan? value)
    {
        if (value == null)
        {
            return "";
        }

        // Days and seconds are dropped: 1.02:05:30 formats as 02:05.
        return $"{value.Value.Hours:00}:{value.Value.Minutes:00}";
    }

    protected override bool TryParseValueFromString(
        string value, [MaybeNullWhen(false)] out TimeSpan? result, [NotNullWhen(false)] out string validationErrorMessage)
    {
        // Null, empty or whitespace text is a valid empty time, not an error.
        if (string.IsNullOrWhiteSpace(value))
        {
            result = null;
            validationErrorMessage = null;
            return true;
        }

        TimeSpan parsed = TimeSpan.Zero;
        // Invariant-culture parsing accepts the text that the list and FormatValueAsString
        // produce; for example, "14:30" becomes 14 hours 30 minutes.
        if (TimeSpan.TryParse(value, CultureInfo.InvariantCulture, out parsed))
        {
            result = parsed;
            validationErrorMessage = null;
            return true;
        }
        else
        {
            result = null;
            // InputBase reports this message to the edit context when parsing fails.
            validationErrorMessage = "Error";
            return false;
        }
    }
}
