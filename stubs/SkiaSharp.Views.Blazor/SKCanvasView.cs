// Stand-in for SkiaSharp.Views.Blazor's SKCanvasView: a component that lets its owner paint on a
// SkiaSharp raster surface (OnPaintSurface) and shows the result as a PNG image in the page. The
// drawing size is the element's size on the page (read with VelvobexComponent.GetBounds), or
// 800x600 until it is known. The names of the private fields dpi and canvasSize are read by
// reflection by callers and must stay.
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
    private string _image;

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
        using var surface = SKSurface.Create(info);
        surface.Canvas.Clear(SKColors.Transparent);
        OnPaintSurface?.Invoke(new SKPaintSurfaceEventArgs(surface, info));
        using var image = surface.Snapshot();
        using var png = image.Encode(SKEncodedImageFormat.Png, 100);
        _image = "data:image/png;base64," + Convert.ToBase64String(png.ToArray());
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (!firstRender)
            return;

        var bounds = await JS.InvokeAsync<Bounds>("VelvobexComponent.GetBounds", _element);
        if (bounds.Width > 0 && bounds.Height > 0)
        {
            canvasSize = new SKSize((float)bounds.Width, (float)bounds.Height);
            StateHasChanged();
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        Paint();
        builder.OpenElement(0, "img");
        builder.AddMultipleAttributes(1, AdditionalAttributes);
        builder.AddAttribute(2, "src", _image);
        builder.AddAttribute(3, "draggable", "false");
        builder.AddElementReferenceCapture(4, e => _element = e);
        builder.CloseElement();
    }

    private sealed class Bounds
    {
        public double Width { get; set; }
        public double Height { get; set; }
    }
}
