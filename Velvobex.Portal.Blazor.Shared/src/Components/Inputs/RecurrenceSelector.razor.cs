/*
 * Renders one toggle-style button per character of Key, mapping each position to the TEnum value
 * with that number. A '0' gives an outline button and any other character a filled one. Each label
 * comes from ServiceStack's ToDescription. Clicking a button only raises RecurrenceSelected with
 * its value, so the parent must update Key to change the styling.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using ServiceStack;
using System;

namespace Velvobex.Portal.Blazor.Shared.Components.Inputs
{
    public class RecurrenceSelector<TEnum> : ComponentBase where TEnum : Enum
    {
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // Key must be non-null; for example, "0100000" gives seven buttons with only the
            // second one filled.
            for (int index = 0; index < Key.Length; index++)
            {
                // TEnum must define values 0 to Key.Length - 1; other positions become undefined
                // enum values.
                var day = (TEnum)Enum.ToObject(typeof(TEnum), index);
                __builder.OpenElement(0, "button");
                __builder.AddAttribute(1, "type", "button");
                __builder.AddAttribute(2, "class", "btn btn" + (Key[index] == '0' ? "-outline" : "") + "-primary btn-icon mr-1");
                // The value is declared inside the loop, so each button's handler keeps its own
                // value.
                __builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RecurrenceSelected.InvokeAsync(day)));
                __builder.AddAttribute(4, "style", "height:38px;width:38px;");
                __builder.AddContent(5, day.ToDescription());
                __builder.CloseElement();
            }
        }

        [Parameter] public string Key { get; set; }

        [Parameter] public EventCallback<TEnum> RecurrenceSelected { get; set; }
    }
}
