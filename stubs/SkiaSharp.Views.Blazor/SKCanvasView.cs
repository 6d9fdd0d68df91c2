// Stand-in for SkiaSharp.Views.Blazor's SKCanvasView: a component that lets its owner paint on a
// surface of the SkiaSharp stand-in (OnPaintSurface), which records the drawing as SVG, and shows
// that SVG inline in the page (the element's own pointer events reach the owner). The drawing size
// is the element's size on the page (read with VelvobexComponent.GetBounds after each render, so it
// follows the layout; where the layout leaves the height to the content, the drawing keeps its own),
// or 800x600 until it is known. The names of the private fields dpi and canvasSize are read by
// reflection by callers and must stay.
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace SkiaSharp.Views.Blazor;

public class SKPaintSurfaceEventArgs : EventArgs
{
    public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
    {
        Surface = surface;
        Info = info;
    }

    public SKSurface Surface { get; }
    public SKImageInfo Info { get; }
}

public class SKCanvasView : ComponentBase
{
    private double dpi = 1;
    private SKSize canvasSize = new(800, 600);
    private ElementReference _element;
    private string _svg;

    [Inject] private IJSRuntime JS { get; set; }

    [Parameter] public Action<SKPaintSurfaceEventArgs> OnPaintSurface { get; set; }

    /// <summary>When set, the surface has the element's size in CSS pixels, not in device pixels.</summary>
    [Parameter] public bool IgnorePixelScaling { get; set; }

    [Parameter(CaptureUnmatchedValues = true)] public IReadOnlyDictionary<string, object> AdditionalAttributes { get; set; }

    /// <summary>Paints again and shows the new picture.</summary>
    public void Invalidate() => InvokeAsync(StateHasChanged);

    private void Paint()
    {
        var scale = IgnorePixelScaling ? 1 : dpi;
        var info = new SKImageInfo(Math.Max(1, (int)(canvasSize.Width * scale)), Math.Max(1, (int)(canvasSize.Height * scale)));
        var surface = new SKSurface(info);
        surface.Canvas.Clear(SKColors.Transparent);
        OnPaintSurface?.Invoke(new SKPaintSurfaceEventArgs(surface, info));
        _svg = $"<svg xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 {info.Width} {info.Height}\" width=\"100%\" height=\"{canvasSize.Height.ToString(CultureInfo.InvariantCulture)}\" style=\"display:block;pointer-events:none\">{surface.Canvas.Svg}</svg>";
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        var bounds = await JS.InvokeAsync<Bounds>("VelvobexComponent.GetBounds", _element);
        if (bounds?.Width > 0 && bounds.Height > 0 && ((float)bounds.Width != canvasSize.Width || (float)bounds.Height != canvasSize.Height))
        {
            canvasSize = new SKSize((float)bounds.Width, (float)bounds.Height);
            StateHasChanged();
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        Paint();
        builder.OpenElement(0, "div");
        builder.AddMultipleAttributes(1, AdditionalAttributes);
        builder.AddElementReferenceCapture(2, e => _element = e);
        builder.AddMarkupContent(3, _svg);
        builder.CloseElement();
    }

    private sealed class Bounds
    {
        public double Width { get; set; }
        public double Height { get; set; }
    }
}
