/*
 * Block renders one hidden, empty div and leaves its showing and hiding to the script functions
 * under "VelvobexBlock", which it addresses by a Guid made for each instance. After the first
 * render it registers a .NET reference, the id and the element with the script side. After that,
 * Show and Hide call by id. ShowOnLoad only sets the shared show flag, and OnAfterRenderAsync
 * turns that flag into a Show call once the script side exists. Further re-renders are suppressed,
 * so the div stays as the script leaves it.
 */
namespace Velvobex.Portal.Blazor.Shared.Components;

using System;
using System.Threading.Tasks;

using Microsoft.JSInterop;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

public class Block : ComponentBase
{
    private Guid _id = Guid.NewGuid();
    private DotNetObjectReference<Block> _this;
    private ElementReference _element;

    [Inject] private IJSRuntime JsRuntime { get; set; }

    private bool show;
    [Parameter]
    public bool ShowOnLoad
    {
        get
        {
            return show;
        }
        set
        {
            show = value;
        }
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            _this = DotNetObjectReference.Create<Block>(this);
            await JsRuntime.InvokeVoidAsync("VelvobexBlock.Create", _this, _id, _element);
        }

        if (show)
        {
            // The flag is cleared first because Show returns early when it is already true.
            // Without this reset, a ShowOnLoad of true would never reach the script call.
            show = false;
            await Show();
        }

        await base.OnAfterRenderAsync(firstRender);
    }

    public async Task Show()
    {
        if (show) return; // already showing, nothing to do

        show = true;

        // If Show is called before the first render, only the flag is set. The next
        // OnAfterRenderAsync sees it, resets it and calls Show again, and this time _this exists.
        if (_this == null) return; // it's not even rendered or initialized yet

        await JsRuntime.InvokeVoidAsync("VelvobexBlock.Show", _id);
    }

    public async Task Hide()
    {
        if (!show) return; // not showing, nothing to do

        show = false;

        await JsRuntime.InvokeVoidAsync("VelvobexBlock.Hide", _id);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "id", _id.ToString());
        // The div starts hidden. Any visibility after that comes from the script calls.
        builder.AddAttribute(2, "style", "display:none;");
        builder.AddElementReferenceCapture(3, r => _element = r);
        builder.CloseElement();
    }

    /// <summary>
    /// Returning false stops re-renders after the first one, so new parameter values never rebuild
    /// the div or reset the inline style the script has changed.
    /// </summary>
    protected override bool ShouldRender()
    {
        return false;
    }
}
