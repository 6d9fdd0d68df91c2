/*
 * Hosts a script-driven report viewer in a Blazor component. The markup is a container div and a
 * viewer panel, with ids built from a per-instance Guid. Create runs after any render while
 * rendered is false. When ReportId changes after creation, the component resets the script
 * instance, takes a new Guid and clears rendered, so the next render creates a fresh viewer under
 * new element ids.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using System;

namespace Velvobex.Portal.Blazor.Shared.Components;
public class ReportViewer : ComponentBase
{
    DotNetObjectReference<ReportViewer> _this;
    /// <summary>
    /// Not readonly because a report change replaces it, which changes every DOM id below.
    /// </summary>
    Guid _id = Guid.NewGuid();
    [Inject]
    private IJSRuntime JsRuntime { get; set; }

    [Parameter]
    public string CssClass { get; set; }

    [Parameter]
    public string ReportId { get; set; }

    ElementReference _element;
    bool rendered;

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);

        // The !rendered case re-creates the viewer after SetParametersAsync has reset it for a new
        // report.
        if (firstRender || !rendered)
        {
            _this = DotNetObjectReference.Create(this);

            await JsRuntime.InvokeVoidAsync(
                "VelvobexReportViewer.Create",
                _this,
                _id,
                _id.ToString().Replace("-", ""),
                _element,
                ReportId);

            rendered = true;
        }
    }

    public override async Task SetParametersAsync(ParameterView parameters)
    {
        var reportId = parameters.GetValueOrDefault<string>(nameof(ReportId));
        if (rendered && ReportId != reportId)
        {
            // Reset reads _id, so it has to run before _id is replaced on the next line.
            Reset();
            _id = Guid.NewGuid();
            rendered = false;
        }

        ReportId = reportId;

        if (!rendered)
        {
            // Queues a render so that OnAfterRenderAsync runs again and calls Create.
            StateHasChanged();
        }
        // ReportId is already assigned, so an empty view runs the base lifecycle without assigning
        // it again.
        await base.SetParametersAsync(ParameterView.Empty);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var id = _id.ToString().Replace("-", "");

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "id", id);
        // The container is 20px shorter than its parent.
        builder.AddAttribute(2, "style", "width:100%;height:calc(100% - 20px);");

        builder.AddElementReferenceCapture(3, (r) => _element = r);

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "id", id + "Viewer");
        builder.AddAttribute(6, "style", "width:100%;height:100%;background:#ffffff;");
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "id", id + "Viewer_JsViewerMainPanel");
        builder.AddAttribute(9, "class", "stiJsViewerMainPanel");
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }

    async Task Reset()
    {
        // Sends the hyphenated Guid, the same form as Create's second argument.
        await JsRuntime.InvokeVoidAsync("VelvobexReportViewer.Reset", _id.ToString());
    }
}
