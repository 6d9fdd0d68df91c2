// Stand-in for FisSst.BlazorMaps: the geographic point, the shape options and the shapes (layers)
// that MapView puts on a Map. There is no tile server here; the Map draws the shapes itself.
namespace FisSst.BlazorMaps;

public class LatLng
{
    public LatLng() { }

    public LatLng(double lat, double lng)
    {
        Lat = lat;
        Lng = lng;
    }

    public double Lat { get; set; }
    public double Lng { get; set; }
}

public class MapSubOptions
{
    public string Attribution { get; set; }
    public int TileSize { get; set; }
    public int ZoomOffset { get; set; }
    public int MaxZoom { get; set; }
}

public class MapOptions
{
    public string DivId { get; set; }
    public LatLng Center { get; set; }
    public int Zoom { get; set; }
    public string UrlTileLayer { get; set; }
    public MapSubOptions SubOptions { get; set; }
}

/// <summary>A marker picture; the default one is drawn as a pin.</summary>
public class Icon
{
    public string Url { get; set; }
}

public class MarkerOptions
{
    public Icon IconRef { get; set; }
}

public class PolylineOptions
{
}

public class PolygonOptions : PolylineOptions
{
}

public class CircleOptions
{
    public double Radius { get; set; }
}

/// <summary>What a click on a shape reports.</summary>
public class MouseEvent
{
    public LatLng LatLng { get; set; }
}

/// <summary>A shape on a map that can be clicked and carry a popup and a tooltip.</summary>
public abstract class InteractiveLayer
{
    internal Map Map { get; set; }
    internal Func<MouseEvent, Task> Clicked { get; private set; }
    internal string Popup { get; private set; }
    internal bool PopupOpen { get; private set; }
    internal string Tooltip { get; private set; }

    public Task OnClick(Func<MouseEvent, Task> callback)
    {
        Clicked = callback;
        return Task.CompletedTask;
    }

    public Task<InteractiveLayer> BindPopup(string content)
    {
        // Only stores the text: a click on the shape does not open the popup here, as it does in
        // Leaflet once a popup is bound, so OpenPopup is the one way to show it.
        Popup = content;
        return Changed(this);
    }

    public Task<InteractiveLayer> OpenPopup()
    {
        PopupOpen = Popup != null;
        return Changed(this);
    }

    public Task<InteractiveLayer> UnbindPopup()
    {
        Popup = null;
        PopupOpen = false;
        return Changed(this);
    }

    public Task<InteractiveLayer> SetPopupContent(string content)
    {
        Popup = content;
        return Changed(this);
    }

    public Task<InteractiveLayer> BindTooltip(string content)
    {
        Tooltip = content;
        return Changed(this);
    }

    public Task<InteractiveLayer> UnbindTooltip()
    {
        Tooltip = null;
        return Changed(this);
    }

    public Task<InteractiveLayer> SetTooltipContent(string content) => BindTooltip(content);

    /// <summary>Takes the shape off its map.</summary>
    public Task Remove()
    {
        var map = Map;
        Map = null;
        return map?.RemoveLayer(this) ?? Task.CompletedTask;
    }

    internal async Task<T> Changed<T>(T layer)
    {
        if (Map != null)
            await Map.Redraw();
        return layer;
    }
}

public class Marker : InteractiveLayer
{
    internal Marker(LatLng position, MarkerOptions options)
    {
        Position = position;
        Options = options;
    }

    public LatLng Position { get; }
    public MarkerOptions Options { get; }
}

public class Polyline : InteractiveLayer
{
    internal Polyline(IEnumerable<LatLng> points, PolylineOptions options)
    {
        Points = points.ToList();
        Options = options;
    }

    public IReadOnlyList<LatLng> Points { get; }
    public PolylineOptions Options { get; private set; }

    public Task<Polyline> SetStyle(PolylineOptions options)
    {
        Options = options;
        return Changed(this);
    }
}

public class Polygon : Polyline
{
    internal Polygon(IEnumerable<LatLng> points, PolylineOptions options) : base(points, options)
    {
    }
}

public class Circle : InteractiveLayer
{
    internal Circle(LatLng centre, CircleOptions options)
    {
        Centre = centre;
        Options = options;
    }

    public LatLng Centre { get; }
    public CircleOptions Options { get; private set; }

    public Task<Circle> SetStyle(CircleOptions options)
    {
        Options = options;
        return Changed(this);
    }
}
