/*
 * GridStack hosts a grid layout driven by the "VelvobexGridStack" script functions. After every
 * render Initialize runs, but it only acts while _this is null. In that case it registers the
 * element and the static flag with the script, then sets RenderChildren and re-renders. So child
 * content, which receives this GridStack as a cascading value, only renders once the script grid
 * exists. Widgets call MakeWidget and RemoveWidget using the grid id. CleanUp and Dispose release
 * the script side and null _this, so any later render would initialize it again.
 */
namespace Velvobex.Portal.Blazor.Shared.Components;

using Velvobex.Portal.Blazor.Shared.Components.Widgets;

using System;
using System.Text.Json;
using System.Threading.Tasks;

using Microsoft.JSInterop;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

public class GridStack : ComponentBase, System.IDisposable
{
    [Inject] private IJSRuntime JsRuntime { get; set; }

    [Parameter] public RenderFragment ChildContent { get; set; }
    protected bool RenderChildren { get; set; }

    private Guid _id = Guid.NewGuid();
    private DotNetObjectReference<GridStack> _this;
    private ElementReference _element;

    private bool _edit;

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await Initialize();
        await base.OnAfterRenderAsync(firstRender);
    }

    [Parameter]
    public bool Edit
    {
        get
        {
            return _edit;
        }
        set
        {
            _edit = value;
            // The script gets the inverse of Edit as the string "True" or "False". The setter runs
            // on every parameter assignment, including before Create has run, and the call is not
            // awaited.
            JsRuntime.InvokeVoidAsync("VelvobexGridStack.Static", _id, (!_edit).ToString());
        }
    }

    public async Task Initialize()
    {
        if (_this == null)
        {
            _this = DotNetObjectReference.Create(this);
            await JsRuntime.InvokeVoidAsync("VelvobexGridStack.Create", _this, _id, _element, (!_edit).ToString());
            RenderChildren = true;
            // The extra render this triggers calls Initialize again, but _this is now set, so it
            // does not loop.
            StateHasChanged();
        }
    }

    public async Task MakeWidget(string widgetId, DotNetObjectReference<Widget> instance, bool makeWidget, ElementReference element)
    {
        await JsRuntime.InvokeVoidAsync("VelvobexGridStack.MakeWidget", _id, widgetId, instance, makeWidget, element);
    }

    public async Task RemoveWidget(string widgetId)
    {
        await JsRuntime.InvokeVoidAsync("VelvobexGridStack.RemoveWidget", _id, widgetId);
    }

    public void CleanUp()
    {
        JsRuntime.InvokeVoidAsync("VelvobexGridStack.CleanUp", _id);
        _this = null;
    }

    public void Dispose()
    {
        JsRuntime.InvokeVoidAsync("VelvobexGridStack.Dispose", _id);
        _this = null;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "grid-stack");
        builder.AddElementReferenceCapture(6, r => _element = r);
        if (RenderChildren)
        {
            // The grid cascades itself so that nested widgets can reach MakeWidget and
            // RemoveWidget.
            builder.OpenComponent<CascadingValue<GridStack>>(2);
            builder.AddAttribute(3, "Value", this);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(childBuilder => childBuilder.AddContent(5, ChildContent)));
            builder.CloseComponent();
        }
        builder.CloseElement();
    }
}

public class WidgetResized
{
    public WidgetResized()
    {
    }
}
