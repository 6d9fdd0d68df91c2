/*
 * Defines a grid column that shows a boolean property as a Font Awesome icon, with a sortable and
 * mouse-resizable header. It does not render where it is declared; instead, OnInitialized builds
 * header and row fragments that the grid renders. A resize starts in JavaScript with a reference
 * to this instance. The script reports the new width back through UpdateSize, which stores it and
 * informs the grid.
 */
#nullable enable
    
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Velvobex.Portal.Blazor.Shared.Components.Grids.Interfaces;
using Humanizer;
using ServiceStack;

namespace Velvobex.Portal.Blazor.Shared.Components.Grids.Columns;

public class BoolIconColumn<TModel> : BoolIconColumnType<TModel>, IDisposable
{
    /// <summary>
    /// Lets the resize script call UpdateSize on this instance; it is released in Dispose.
    /// </summary>
    private DotNetObjectReference<BoolIconColumn<TModel>>? _instance;
    /// <summary>
    /// Set after a reported resize, so the next click on a sortable header is consumed and resets
    /// the flag instead of changing the sort.
    /// </summary>
    private bool _resized;
    /// <summary>
    /// Unique per instance; used as the header cell id and passed to the resize script so it can
    /// find that cell.
    /// </summary>
    private Guid _id = Guid.NewGuid();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();
        _instance = DotNetObjectReference.Create(this);
        
        GridHeader = (builder =>
        {
            builder.OpenElement(0, "th");
            builder.AddAttribute(1, "id", _id);
            // Example: Size 3, no OverrideSize, Resizable and Sorting give "cw-3 resizable" plus
            // the sort class from the grid's header context. With OverrideSize 120 the width class
            // is dropped and the style below pins the width to 120px.
            builder.AddAttribute(2, "class", $"{(!OverrideSize.HasValue ? $"cw-{Size}" : "")} {(Resizable ? "resizable" : "")} {(Sorting ? QueryGrid.HeaderContext[GetPropertyName()].Class : "")}");
            builder.AddAttribute(3, "style", $"{(OverrideSize.HasValue ? $"width:{OverrideSize.Value}px;max-width:{OverrideSize.Value}px;" : "")}");
            builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClick));
            builder.AddContent(5, T[$"{GetName()}|{GetName().Humanize().ToTitleCase()}"]);
            builder.AddMarkupContent(6, "\r\n                ");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "resizable");
            builder.AddAttribute(9, "onmousedown", EventCallback.Factory.Create<MouseEventArgs>(this, StartResize));
            builder.CloseElement();
            builder.CloseElement();
        });
        
        GridRow = (model => builder =>
        {
            builder.OpenElement(10, "td");
            builder.AddAttribute(11, "class", $"{(!OverrideSize.HasValue ? $"cw-{Size}" : "")} text-truncate {Css}");
            builder.AddAttribute(12, "style", $"{(OverrideSize.HasValue ? $"width:{OverrideSize.Value}px;max-width:{OverrideSize.Value}px;" : "")}");
            
            builder.OpenElement(13, "i");
            // Icon, when set, replaces both state icons, but the colour still follows the value;
            // the title below shows the value as "True" or "False".
            builder.AddAttribute(14, "class", $"fas fa-{(Icon != null ? Icon : (GetValue(Property, model) ? TrueIcon : FalseIcon))} text-{(GetValue(Property, model) ? TrueColour : FalseColour)}");
            builder.AddAttribute(15, "title", GetValue(Property, model).ToString());
            builder.CloseElement();
            
            builder.CloseElement();
        });
    }

    public async Task OnClick()
    {
        if (!Sorting)
            return;
        
        if (_resized)
        {
            _resized = false;
            return;
        }

        await QueryGrid.HeaderContext[GetPropertyName()].OnClick();
    }

    private async Task StartResize(MouseEventArgs e)
    {
        await JSRuntime.InvokeVoidAsync("window.VelvobexComponent.QueryGridColumnResize", new object?[]{_instance, _id.ToString(), e.ClientX});
    }
    
    public void Dispose()
    {
        _instance?.Dispose();
        _instance = null;
    }

    [JSInvokable]
    public async void UpdateSize(int size)
    {
        OverrideSize = size;
        await QueryGrid.OnSizeChanged(this, size);
        _resized = true;
    }
}
