// Stand-in for FisSst.BlazorMaps' Map: instead of Leaflet over map tiles, it draws the shapes it
// is given as SVG in a div named MapOptions.DivId, projected (Web Mercator) around the centre at
// the zoom level of its options. Clicks on a shape reach the shape's OnClick callback; a tooltip
// shows on hover and an open popup as text beside the shape.
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace FisSst.BlazorMaps;

public class Map : ComponentBase
{
    private const double Width = 800, Height = 600, TileSize = 256;
    private readonly List<InteractiveLayer> _layers = new();

    [Parameter] public MapOptions MapOptions { get; set; }

    internal async Task<T> AddLayer<T>(T layer) where T : InteractiveLayer
    {
        layer.Map = this;
        _layers.Add(layer);
        await Redraw();
        return layer;
    }

    internal Task RemoveLayer(InteractiveLayer layer)
    {
        _layers.Remove(layer);
        return Redraw();
    }

    internal Task Redraw() => InvokeAsync(StateHasChanged);

    private double Scale => TileSize * Math.Pow(2, MapOptions?.Zoom ?? 0);

    /// <summary>The point in the SVG drawing of a position, the centre of the options in the middle.</summary>
    private (double X, double Y) Project(LatLng p)
    {
        static (double, double) World(LatLng l, double scale)
        {
            var sin = Math.Sin(Math.Clamp(l.Lat, -85, 85) * Math.PI / 180);
            return ((l.Lng + 180) / 360 * scale, (0.5 - Math.Log((1 + sin) / (1 - sin)) / (4 * Math.PI)) * scale);
        }

        var (x, y) = World(p, Scale);
        var (cx, cy) = World(MapOptions?.Center ?? new LatLng(), Scale);
        return (Width / 2 + x - cx, Height / 2 + y - cy);
    }

    private static string N(double value) => value.ToString("0.##", CultureInfo.InvariantCulture);

    private string Points(IEnumerable<LatLng> points) =>
        string.Join(" ", points.Select(Project).Select(p => N(p.X) + "," + N(p.Y)));

    /// <summary>
    /// The drawing has no drag or wheel handlers, so the view stays at the options' centre and
    /// zoom, whereas the user can pan and zoom a Leaflet map.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "id", MapOptions?.DivId);
        builder.AddAttribute(2, "class", "map-view");
        builder.OpenElement(3, "svg");
        builder.AddAttribute(4, "viewBox", $"0 0 {Width} {Height}");
        builder.AddAttribute(5, "width", "100%");
        builder.AddAttribute(6, "height", "100%");
        foreach (var layer in _layers)
        {
            builder.OpenElement(7, "g");
            builder.SetKey(layer);
            builder.AddAttribute(8, "style", "cursor:pointer");
            // The click reports the shape's anchor (marker position, circle centre, first point of
            // a line) rather than the point under the pointer, which is what Leaflet's click event
            // carries.
            builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                layer.Clicked?.Invoke(new MouseEvent { LatLng = Anchor(layer) }) ?? Task.CompletedTask));
            DrawShape(builder, layer);
            if (layer.Tooltip != null)
            {
                builder.OpenElement(20, "title");
                builder.AddContent(21, layer.Tooltip);
                builder.CloseElement();
            }
            // Popups stay shown until unbound, any number at once, whereas Leaflet by default
            // closes an open popup when another opens or when the map is clicked.
            if (layer.PopupOpen)
            {
                var (x, y) = Project(Anchor(layer));
                builder.OpenElement(22, "text");
                builder.AddAttribute(23, "x", N(x + 8));
                builder.AddAttribute(24, "y", N(y - 8));
                builder.AddContent(25, layer.Popup);
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.OpenElement(26, "small");
        builder.AddMarkupContent(27, MapOptions?.SubOptions?.Attribution);
        builder.CloseElement();
        builder.CloseElement();
    }

    private static LatLng Anchor(InteractiveLayer layer) => layer switch
    {
        Marker m => m.Position,
        Circle c => c.Centre,
        Polyline l => l.Points.FirstOrDefault() ?? new LatLng(),
        _ => new LatLng(),
    };

    private void DrawShape(RenderTreeBuilder builder, InteractiveLayer layer)
    {
        switch (layer)
        {
            case Marker marker:
                var (x, y) = Project(marker.Position);
                builder.OpenElement(10, "path");
                builder.AddAttribute(11, "d", $"M{N(x)},{N(y)} l-7,-14 a8,8 0 1,1 14,0 z");
                builder.AddAttribute(12, "fill", "#2a81cb");
                builder.CloseElement();
                break;
            case Circle circle:
                var (cx, cy) = Project(circle.Centre);
                // Metres per SVG unit at the circle's latitude.
                var metres = 40075016.686 * Math.Cos(circle.Centre.Lat * Math.PI / 180) / Scale;
                builder.OpenElement(13, "circle");
                builder.AddAttribute(14, "cx", N(cx));
                builder.AddAttribute(15, "cy", N(cy));
                builder.AddAttribute(16, "r", N(circle.Options.Radius / metres));
                builder.AddAttribute(17, "style", "fill:#3388ff33;stroke:#3388ff;stroke-width:3");
                builder.CloseElement();
                break;
            case Polyline line:
                builder.OpenElement(28, line is Polygon ? "polygon" : "polyline");
                builder.AddAttribute(29, "points", Points(line.Points));
                builder.AddAttribute(30, "style", line is Polygon ? "fill:#3388ff33;stroke:#3388ff;stroke-width:3" : "fill:none;stroke:#3388ff;stroke-width:3");
                builder.CloseElement();
                break;
        }
    }
}
