/*
 * Boolean input drawn as a sliding two-handle switch with Bootstrap Switch CSS classes. Clicking
 * either handle or the middle label flips CurrentValue unless Disabled. A click anywhere on the
 * outer div raises OnClick when a handler is set and the switch is enabled. Sizes come from
 * Height, LabelWidth and HandleWidth, each widened by 16 pixels, and the on/off state slides the
 * inner strip by one handle width.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Threading.Tasks;

namespace Velvobex.Portal.Blazor.Shared.Components.Inputs;

public class InputSwitch : InputBase<bool>
{
    /// <summary>
    /// These defaults are set before parameters are applied, so a parent can override any of the
    /// three.
    /// </summary>
    public InputSwitch()
    {
        LabelWidth = 60;
        HandleWidth = 60;
        Height = 20;
    }
    [Parameter] public string OnText { get; set; }
    [Parameter] public string OnTooltip { get; set; }
    [Parameter] public string OnColor { get; set; }
    [Parameter] public string OnIcon { get; set; }
    [Parameter] public string OffText { get; set; }
    [Parameter] public string OffTooltip { get; set; }
    [Parameter] public string OffColor { get; set; }
    [Parameter] public string OffIcon { get; set; }
    [Parameter] public int Height { get; set; }
    [Parameter] public int LabelWidth { get; set; }
    [Parameter] public int HandleWidth { get; set; }
    [Parameter] public string Css { get; set; }
    [Parameter] public bool Disabled { get; set; }


    /// <summary>
    /// Each getter adds 16 to its parameter, so the defaults of 60 and 20 give 76-pixel handles, a
    /// 76-pixel label and a 36-pixel height.
    /// </summary>
    protected int GetHandleWidth() => HandleWidth + 16;
    protected int GetLabelWidth() => LabelWidth + 16;
    protected int GetHeight() => Height + 16;

    /// <summary>
    /// Any string input throws, so the switch must be bound through its boolean value. Nothing in
    /// this component writes CurrentValueAsString.
    /// </summary>
    protected override bool TryParseValueFromString(string value, out bool result, out string validationErrorMessage)
    {
        throw new NotImplementedException($"This component does not parse string inputs. Bind to the '{nameof(CurrentValue)}' property, not '{nameof(CurrentValueAsString)}'.");
    }

    public void Toggle()
    {
        // A disabled switch ignores toggles; otherwise the new value goes through CurrentValue to
        // the bound field.
        if (Disabled) return;
        CurrentValue = !CurrentValue;
    }

    [Parameter] public EventCallback OnClick { get; set; }
    async Task Clicked()
    {
        // The handles sit inside the outer div, so a click on a handle toggles and then bubbles
        // here. OnClick is raised only when a handler exists and the switch is enabled.
        if (OnClick.HasDelegate && !Disabled)
        {
            await OnClick.InvokeAsync();
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "form-check form-check-switch form-check-switch-left " + (object)this.Css);
            __builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>((object) this, (Func<Task>) (() => this.Clicked())));
            __builder.OpenElement(3, "label");
            __builder.AddAttribute(4, "class", "form-check-label d-flex align-items-center");
                __builder.OpenElement(5, "div");
                __builder.AddAttribute(6, "class", "bootstrap-switch-" + (this.Value ? "on" : "off") + " bootstrap-switch bootstrap-switch-wrapper bootstrap-switch-animate");
                // The wrapper width is handle plus label plus 6. With the defaults that is 76 + 76
                // + 6 = 158 pixels, so one handle and the label are visible at a time.
                __builder.AddAttribute(7, "style", "width: " + (object) (this.GetHandleWidth() + this.GetLabelWidth() + 6) + "px;");
                    __builder.OpenElement(8, "div");
                    __builder.AddAttribute(9, "class", "bootstrap-switch-container");
                    // When on, the strip sits at 0 and shows the on handle and the label. When
                    // off, it shifts left by one handle width (-76 with the defaults), which hides
                    // the on handle and reveals the off handle.
                    __builder.AddAttribute(10, "style", "width: 324px; margin-left: " + (object) (this.Value ? 0 : -this.GetHandleWidth()) + "px;");
                        __builder.OpenElement(11, "span");
                        __builder.AddAttribute(12, "class", "bootstrap-switch-handle-on bootstrap-switch-default");
                        __builder.AddAttribute(13, "style", "width: " + (object) this.GetHandleWidth() + "px; height: " + (object) this.GetHeight() + "px;");
                        __builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>((object) this, (Action) (() => this.Toggle())));
                        __builder.AddAttribute(15, "title", OnTooltip);
                            __builder.OpenElement(16, "i");
                            // Disabled forces a dark icon whatever OnColor is; otherwise the class
                            // is "text-" followed by OnColor.
                            __builder.AddAttribute(17, "class", (this.Disabled ? "text-dark" : "text-" + this.OnColor) + " " + this.OnIcon + " center-icon");
                            __builder.CloseElement();
                            __builder.AddContent(18, " ");
                            __builder.AddContent(19, OnText);
                        __builder.CloseElement();
                        __builder.AddMarkupContent(20, "\r\n                ");
                        __builder.OpenElement(21, "span");
                        // The label gets a dark background only while disabled.
                        __builder.AddAttribute(22, "class", "bootstrap-switch-label " + (!Disabled ? "" : "bg-dark"));
                        __builder.AddAttribute(23, "style", "width: " + (object) this.GetLabelWidth() + "px; height: " + (object) this.GetHeight() + "px;");
                        __builder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>((object) this, (Action) (() => this.Toggle())));
                        __builder.AddContent(25, "\u00A0");
                        __builder.CloseElement();
                        __builder.AddMarkupContent(26, "\r\n                ");
                        __builder.OpenElement(27, "span");
                        __builder.AddAttribute(28, "class", "bootstrap-switch-handle-off bootstrap-switch-default");
                        __builder.AddAttribute(29, "style", "width: " + (object) this.GetHandleWidth() + "px; height: " + (object) this.GetHeight() + "px;");
                        __builder.AddAttribute(30, "onclick", EventCallback.Factory.Create<MouseEventArgs>((object) this, (Action) (() => this.Toggle())));
                        __builder.AddAttribute(31, "title", OffTooltip);
                                __builder.OpenElement(32, "i");
                                __builder.AddAttribute(33, "class", (this.Disabled ? "text-dark" : "text-" + this.OffColor) + " " + this.OffIcon + " center-icon");
                                __builder.CloseElement();
                                __builder.AddContent(34, " ");
                                __builder.AddContent(35, OffText);
                        __builder.CloseElement();
                    __builder.CloseElement();
                __builder.CloseElement();
            __builder.CloseElement();
        __builder.CloseElement();
    }
}
