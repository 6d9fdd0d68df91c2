/*
 * Hosts a script-driven report designer inside a Blazor component. The markup is a container div
 * whose id is the instance Guid without hyphens, with a hidden viewer div and a designer
 * main-panel div whose ids are built from it. After the first render,
 * VelvobexReportDesigner.Create receives a .NET object reference, the Guid, the DOM id, the
 * container element and the report id. From then on, a changed ReportId reloads the existing
 * designer through Load. Script calls OnSaving with the report XML, which is forwarded to Save,
 * and Dispose releases the script instance and the object reference.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using System;

namespace Velvobex.Portal.Blazor.Shared.Components;
public class ReportDesigner : ComponentBase, IDisposable
{
    /// <summary>
    /// Lets script call OnSaving; created once on the first render and released in Dispose.
    /// </summary>
    DotNetObjectReference<ReportDesigner> _this;
    /// <summary>
    /// Ties script to this instance: the hyphenated form goes to script calls, and the hyphen-free
    /// 32-character form becomes the DOM id prefix.
    /// </summary>
    readonly Guid _id = Guid.NewGuid();
    [Inject]
    private IJSRuntime JsRuntime { get; set; }

    [Parameter]
    public string CssClass { get; set; }

    [Parameter]
    public string ReportId { get; set; }

    ElementReference _element;

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);

        if (firstRender)
        {
            // Created here rather than earlier so that Dispose's null check skips it if the
            // component never rendered.
            _this = DotNetObjectReference.Create(this);

            await JsRuntime.InvokeVoidAsync(
                "VelvobexReportDesigner.Create",
                _this,
                _id,
                _id.ToString().Replace("-", ""),
                _element,
                ReportId);

            // Until this is set, SetParametersAsync only stores ReportId, since Create reads it
            // directly.
            rendered = true;
        }
    }

    bool rendered = false;

    /// <summary>
    /// ReportId, Save and CssClass are read from the incoming parameters. After the first render, a
    /// changed ReportId reloads the existing designer instead of recreating it. The old value must be
    /// compared before the assignment below.
    /// </summary>
    public override async Task SetParametersAsync(ParameterView parameters)
    {
        var reportId = parameters.GetValueOrDefault<string>(nameof(ReportId));
        if (rendered && ReportId != reportId)
        {
            await LoadAsync(reportId);
        }

        ReportId = reportId;
        Save = parameters.GetValueOrDefault<EventCallback<string>>(nameof(Save));
        CssClass = parameters.GetValueOrDefault<string>(nameof(CssClass));

        // Parameters are already assigned above, so an empty view lets the base lifecycle and
        // render run without assigning them again.
        await base.SetParametersAsync(ParameterView.Empty);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Must match the hyphen-free id passed to Create, or script cannot find these divs.
        var id = _id.ToString().Replace("-", "");

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "id", id);
        builder.AddAttribute(2, "style", "width:100%;height:100%;");
        builder.AddElementReferenceCapture(3, (r) => _element = r);

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "id", id + "Viewer");
        // Hidden at start with display:none.
        builder.AddAttribute(6, "style", "width:100%;height:100%;background:#ffffff;display:none;");
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "id", id + "Viewer_JsViewerMainPanel");
        builder.AddAttribute(9, "class", "stiJsViewerMainPanel");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "id", id + "_MainPanel");
        builder.AddAttribute(2, "class", "stiDesignerMainPanel");
        builder.CloseElement();

        builder.CloseElement();
    }

    public async Task LoadAsync(string reportId)
    {
        // Passes the hyphenated Guid, the same form as Create's second argument.
        await JsRuntime.InvokeVoidAsync("VelvobexReportDesigner.Load", _id.ToString(), reportId);
    }

    [JSInvokable("ReportDesigner.OnSaving")]
    public async Task OnSaving(string xml)
    {
        await Save.InvokeAsync(xml);
    }

    [Parameter]
    public EventCallback<string> Save { get; set; }

    public void Dispose()
    {
        // Uses the same Guid given to Create to pick the script instance.
        JsRuntime.InvokeVoidAsync("VelvobexReportDesigner.Dispose", _id.ToString());
        _this?.Dispose();
    }
}
