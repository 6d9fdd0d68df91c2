/*
 * Builds the editing form for a LogiWidget inside a generic WidgetEditor: text inputs for Host,
 * Application and Report, a Debug checkbox, and a preview that renders a separate LogiWidget from
 * the same four values. Each input reports changes through an event handler that calls the
 * matching setter on Widget, and every fragment reads Widget when it renders rather than copying
 * its values. Input changes therefore go through the setters, and the new values appear in the
 * fields and the preview on the next render. Widget must be set before rendering, because the
 * fragments read its properties directly.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Velvobex.Portal.Blazor.Shared.Components.Widgets;
using Velvobex.Portal.Blazor.Shared.Components.Widgets.Interfaces;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Velvobex.Portal.Blazor.Shared.Widgets;

/// <summary>
/// Passes the LogiWidget and its WidgetInstance on to WidgetEditor&lt;LogiWidget&gt;; the editor
/// keeps no copy of its own, so every value it displays comes from Widget when it renders.
/// </summary>
public class LogiWidgetEditor : VelvobexComponentBase
{

    //
    // Parameters
    //
    #region Parameters

    [Parameter]
    public LogiWidget Widget { get; set; }


    [Parameter]
    public WidgetInstance WidgetInstance { get; set; }


    #endregion Parameters

    //
    // Events
    //
    #region On Events
    #endregion On Events

    //
    // Framework Methods
    //
    #region Framework Methods

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // Sequence numbers are fixed literals that Blazor's diff uses to match frames from one
        // render to the next. They keep rising through the nested fragments (4 to 58, then 59 to
        // 64), so any new markup needs new numbers rather than reused ones.
        __builder.OpenComponent<WidgetEditor<LogiWidget>>(0);
        // WidgetEditor takes its Widget parameter as IWidget, hence the cast.
        __builder.AddAttribute(1, "Widget", (IWidget)Widget);
        __builder.AddAttribute(2, "WidgetInstance", WidgetInstance);
        // ChildContent is a lambda, so Widget.Host and the other values are read each time
        // WidgetEditor renders the fragment, not once here.
        __builder.AddAttribute(3, "ChildContent", (RenderFragment)(__builder2 =>
        {
            __builder2.OpenElement(4, "div");
            __builder2.AddAttribute(5, "class", "col-12 form-group form-group-feedback form-group-feedback-left");
            __builder2.OpenComponent<InputText>(6);
            __builder2.AddAttribute(7, "type", "text");
            __builder2.AddAttribute(8, "class", "form-control");
            // Edits reach Widget only through OnHostChanged and SetHost; nothing assigns
            // Widget.Host directly.
            __builder2.AddAttribute(9, "ValueChanged", EventCallback.Factory.Create<string>(this, OnHostChanged));
            // InputText throws without a ValueExpression, which names the field it edits for
            // validation. It also needs an EditContext cascaded from an enclosing component.
            __builder2.AddAttribute(10, "ValueExpression", (Expression<Func<string>>)(() => Widget.Host));
            __builder2.AddAttribute(11, "Value", Widget.Host);
            // This is only hint text, shown while Host is empty; it is never written into Widget.
            __builder2.AddAttribute(12, "placeholder", "https://logi.example");
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(13, "\r\n            ");
            __builder2.AddMarkupContent(14, "<div class=\"form-control-feedback form-control-feedback-lg\"><i class=\"far fa-at\"></i></div>");
            __builder2.CloseElement();
            __builder2.AddMarkupContent(15, "\r\n        ");
            __builder2.OpenElement(16, "div");
            __builder2.AddAttribute(17, "class", "col-12 form-group form-group-feedback form-group-feedback-left");
            __builder2.OpenComponent<InputText>(18);
            __builder2.AddAttribute(19, "type", "text");
            __builder2.AddAttribute(20, "class", "form-control");
            __builder2.AddAttribute(21, "ValueChanged", EventCallback.Factory.Create<string>(this, OnApplicationChanged));
            __builder2.AddAttribute(22, "ValueExpression", (Expression<Func<string>>)(() => Widget.Application));
            __builder2.AddAttribute(23, "Value", Widget.Application);
            __builder2.AddAttribute(24, "placeholder", "My Application");
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(25, "\r\n            ");
            __builder2.AddMarkupContent(26, "<div class=\"form-control-feedback form-control-feedback-lg\"><i class=\"far fa-at\"></i></div>");
            __builder2.CloseElement();
            __builder2.AddMarkupContent(27, "\r\n        ");
            __builder2.OpenElement(28, "div");
            __builder2.AddAttribute(29, "class", "col-12 form-group form-group-feedback form-group-feedback-left");
            __builder2.OpenComponent<InputText>(30);
            __builder2.AddAttribute(31, "type", "text");
            __builder2.AddAttribute(32, "class", "form-control");
            __builder2.AddAttribute(33, "ValueChanged", EventCallback.Factory.Create<string>(this, OnReportChanged));
            __builder2.AddAttribute(34, "ValueExpression", (Expression<Func<string>>)(() => Widget.Report));
            __builder2.AddAttribute(35, "Value", Widget.Report);
            __builder2.AddAttribute(36, "placeholder", "My Report");
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(37, "\r\n            ");
            __builder2.AddMarkupContent(38, "<div class=\"form-control-feedback form-control-feedback-lg\"><i class=\"far fa-at\"></i></div>");
            __builder2.CloseElement();
            __builder2.AddMarkupContent(39, "\r\n\r\n        ");
            __builder2.OpenElement(40, "div");
            __builder2.AddAttribute(41, "class", "col-12 form-group");
            __builder2.OpenElement(42, "div");
            __builder2.AddAttribute(43, "class", "row mb-1");
            __builder2.OpenElement(44, "div");
            __builder2.AddAttribute(45, "class", "col-lg-4");
            __builder2.OpenElement(46, "div");
            __builder2.AddAttribute(47, "class", "custom-control mob-custom-control custom-checkbox");
            // The checkbox binds a bool, so OnDebugChanged receives true or false rather than
            // text.
            __builder2.OpenComponent<InputCheckbox>(48);
            __builder2.AddAttribute(49, "class", "custom-control-input");
            __builder2.AddAttribute(50, "id", "Debug");
            __builder2.AddAttribute(51, "ValueChanged", EventCallback.Factory.Create<bool>(this, OnDebugChanged));
            __builder2.AddAttribute(52, "ValueExpression", (Expression<Func<bool>>)(() => Widget.Debug));
            __builder2.AddAttribute(53, "Value", Widget.Debug);
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(54, "\r\n                        ");
            __builder2.OpenElement(55, "label");
            __builder2.AddAttribute(56, "class", "custom-control-label");
            // The label's for value matches the checkbox id "Debug", so clicking the label toggles
            // the checkbox.
            __builder2.AddAttribute(57, "for", "Debug");
            __builder2.AddContent(58, (string)T["Debug|Debug"]);
            __builder2.CloseElement();
            __builder2.CloseElement();
            __builder2.CloseElement();
            __builder2.CloseElement();
            __builder2.CloseElement();
        }));
        // The preview builds a fresh LogiWidget from Widget's current four values, so once a
        // setter has run, the next render of this editor shows the change.
        __builder.AddAttribute(59, "PreviewContent", (RenderFragment)(__builder2 =>
        {
            __builder2.OpenComponent<LogiWidget>(60);
            __builder2.AddAttribute(61, "Host", Widget.Host);
            __builder2.AddAttribute(62, "Application", Widget.Application);
            __builder2.AddAttribute(63, "Report", Widget.Report);
            __builder2.AddAttribute(64, "Debug", Widget.Debug);
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
    }

    #endregion Framework Methods

    //
    // Event Handlers
    //
    #region Event Handlers

    private async Task OnHostChanged(string url)
    {
        // Forwards the Host text, which is an empty string once the field is cleared, to SetHost.
        // Nothing is awaited, so the returned task is already complete.
        Widget.SetHost(url);
    }

    /// <summary>
    /// Follows the same pattern for Application; the parameter is named url but carries whatever
    /// the Application field holds.
    /// </summary>
    private async Task OnApplicationChanged(string url)
    {
        Widget.SetApplication(url);
    }

    /// <summary>
    /// Forwards the Report field's text to SetReport.
    /// </summary>
    private async Task OnReportChanged(string url)
    {
        Widget.SetReport(url);
    }

    /// <summary>
    /// Forwards the checkbox state to SetDebug; the preview picks it up from Widget.Debug on the
    /// next render.
    /// </summary>
    private async Task OnDebugChanged(bool debug)
    {
        Widget.SetDebug(debug);
    }

    #endregion Event Handlers
}
