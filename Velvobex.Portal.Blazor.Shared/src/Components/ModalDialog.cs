/*
 * ModalDialog renders the markup for a modal dialog and leaves opening and closing to the
 * "VelvobexModalDialog" script functions. After the first render it registers a .NET reference,
 * its Guid id, the outer element, and Show as lowercase "true" or "false". OpenDialog and
 * CloseDialog pass the id and the element, and opening also passes CancelOnClickBehind. The
 * content comes from ChildContent when it is set, and otherwise from the Header, Body and Footer
 * slots.
 */
namespace Velvobex.Portal.Blazor.Shared.Components;

using System;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.JSInterop;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

public class ModalDialog : ComponentBase
{
    [Inject] private IJSRuntime JsRuntime { get; set; }

    [Parameter]
    public RenderFragment ChildContent { get; set; }

    [Parameter]
    public RenderFragment Header { get; set; }

    [Parameter]
    public RenderFragment Body { get; set; }

    [Parameter]
    public RenderFragment Footer { get; set; }

    [Parameter]
    public string CssClass { get; set; }

    [Parameter]
    public bool CancelOnClickBehind { get; set; }

    [Parameter]
    public bool Show { get; set; }

    [Parameter]
    public int? Height { get; set; }

    [Parameter]
    public int? Width { get; set; }

    private Guid _id = Guid.NewGuid();
    private DotNetObjectReference<ModalDialog> _this;
    private ElementReference _element;
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            _this = DotNetObjectReference.Create(this);
            // Show is only read here on the first render. Changing it later does not open or close
            // the dialog; OpenDialog and CloseDialog do that.
            await JsRuntime.InvokeVoidAsync("VelvobexModalDialog.Create", _this, _id, _element, Show.ToString().ToLower());
        }
        await base.OnAfterRenderAsync(firstRender);
    }

    public async Task OpenDialog()
    {
        // CancelOnClickBehind is read at call time, so a changed value takes effect on the next
        // open.
        await JsRuntime.InvokeVoidAsync("VelvobexModalDialog.Open", _id, _element, CancelOnClickBehind.ToString().ToLower());
    }

    public async Task CloseDialog()
    {
        await JsRuntime.InvokeVoidAsync("VelvobexModalDialog.Close", _id, _element);
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "modal");
        __builder.AddElementReferenceCapture(2, __value => _element = __value);
        __builder.OpenElement(3, "div");
        __builder.AddAttribute(4, "class", $"modal-dialog {CssClass}");
        // Example: Height 400 and Width null give "height:400px; ". If both are null, the style is
        // a single space.
        __builder.AddAttribute(5, "style", $"{(Height.HasValue ? $"height:{Height}px;" : "")} {(Width.HasValue ? $"width:{Width}px;" : "")}");
        __builder.OpenElement(6, "div");
        __builder.AddAttribute(7, "class", $"modal-content 100vh");
        // When ChildContent is set, Header, Body and Footer are ignored entirely.
        if (ChildContent != null)
        {
            __builder.AddContent(8, ChildContent);
        }
        else
        {
            if (Header != null)
            {
                __builder.OpenElement(9, "div");
                __builder.AddAttribute(10, "class", "modal-header");
                __builder.AddContent(11, Header);
                if (CancelOnClickBehind)
                {
                    // The close button only appears when there is a header and CancelOnClickBehind
                    // is true.
                    __builder.AddMarkupContent(12, "<button type=\"button\" class=\"close\" data-dismiss=\"modal\">×</button>");
                }
                __builder.CloseElement();
            }
            // The body wrapper is always emitted, even when Body is null.
            __builder.OpenElement(13, "div");
            __builder.AddAttribute(14, "class", "modal-body");
            __builder.AddContent(15, Body);
            __builder.CloseElement();
            if (Footer != null)
            {
                __builder.OpenElement(16, "div");
                __builder.AddAttribute(17, "class", "modal-footer");
                __builder.AddContent(18, Footer);
                __builder.CloseElement();
            }
        }
        // These three closes match the dialog, modal-dialog and modal-content divs.
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
    }
}
