/*
 * Wraps a FisSst.BlazorMaps Map in a component that shows OpenStreetMap tiles and lets callers
 * add, restyle, remove and look up markers, polygons, polylines and circles by a string key. Each
 * Add method creates the layer through an injected factory on the current _map, wires its click to
 * an EventCallback that carries the key, and stores the layer in the dictionary for its kind. The
 * key-based Change and Delete overloads resolve the layer through the Get methods and then call
 * the overload that takes the layer object. The map options are built in the constructor and
 * rebuilt by SetCenter, and BuildRenderTree passes them to the Map and captures the rendered Map
 * back into _map.
 */
using FisSst.BlazorMaps;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Velvobex.Portal.Blazor.Shared.Components.Displays;

public class MapView : ComponentBase
{
    /// <summary>
    /// Starts as the Map created in the constructor. BuildRenderTree replaces it with the rendered
    /// instance, and every factory call and Clear uses whatever instance it holds at that moment.
    /// </summary>
    private Map? _map;
    private MapOptions? _mapOptions;
    /// <summary>
    /// Fallback center that OnInitialized passes to SetCenter when the Center parameter is null.
    /// </summary>
    private LatLng _center = new(51.5072, 0.1276);
    /// <summary>
    /// Layers of each kind, keyed by the caller's key. The Add methods use Dictionary.Add, so a
    /// duplicate key throws ArgumentException after the layer has already been added to the map.
    /// </summary>
    private Dictionary<string, Polygon> _polygons = new();
    private Dictionary<string, Polyline> _polylines = new();
    private Dictionary<string, Circle> _circles = new();
    private Dictionary<string, Marker> _markers = new();

    /// <summary>
    /// Resolved by dependency injection and dereferenced with the null-forgiving operator, so each
    /// must be registered for the Add methods and GetDefaultIcon to work.
    /// </summary>
    [Inject] private IMarkerFactory? MarkerFactory { get; init; }
    [Inject] private IPolygonFactory? PolygonFactory { get; init; }
    [Inject] private ICircleFactory? CircleFactory { get; init; }
    [Inject] private IPolylineFactory? PolyLineFactory { get; init; }

    [Inject] private IIconFactory? IconFactory { get; init; }

    [Parameter] public EventCallback<string> MarkerClicked { get; set; }
    [Parameter] public EventCallback<string> CircleClicked { get; set; }
    [Parameter] public EventCallback<string> PolygonClicked { get; set; }
    [Parameter] public LatLng Center { get; set; } = null!;
    [Parameter] public int Zoom { get; set; } = 5;
    [Parameter] public int TileSize { get; set; } = 256;


    public MapView()
    {
        _map = new Map();
        if (Center != null!)
        {
            _center = Center;
        }

        // The div id comes from this instance's GetHashCode. BuildRenderTree writes the same value
        // into its style selector, which is what lets the height rule reach this map's div.
        _mapOptions = new MapOptions()
        {
            DivId = $"mapId-{GetHashCode()}", //This is important!
            Center = _center,
            Zoom = Zoom,
            UrlTileLayer = "https://{s}.tile.openstreetmap.org/{z}/{x}/{y}.png", //Can be any tile provider
            SubOptions = new MapSubOptions()
            {
                Attribution = "&copy; <a href='http://www.openstreetmap.org/copyright'>OpenStreetMap</a>",
                TileSize = TileSize,
                ZoomOffset = 0,
                MaxZoom = 20
            }
        };
    }


    public override Task SetParametersAsync(ParameterView parameters)
    {
        return base.SetParametersAsync(parameters);
    }

    /// <summary>
    /// Runs after parameters are assigned, so rebuilding the options here picks up the supplied
    /// Center, Zoom and TileSize.
    /// </summary>
    protected override void OnInitialized()
    {
        SetCenter(Center ?? _center);
    }

    public async Task AddMarker(string key, LatLng latLng, MarkerOptions? options = null)
    {
        var marker = await MarkerFactory!.CreateAndAddToMap(latLng, _map!, options ?? new MarkerOptions());
        // The handler's closure captures key, so the callback tells the parent which layer was
        // clicked. The mouse event argument is ignored.
        await marker.OnClick(async (MouseEvent) =>
        {
            await MarkerClicked.InvokeAsync(key);
            return;
        });
        _markers.Add(key, marker);
    }


    public async Task AddPolygon(string key, List<LatLng> points, PolygonOptions? options = null)
    {
        var polygon = await PolygonFactory!.CreateAndAddToMap(points, _map!, options ?? new PolylineOptions());
        await polygon.OnClick(async (MouseEvent) =>
        {
            await PolygonClicked.InvokeAsync(key);
            return;
        });
        _polygons.Add(key, polygon);
    }


    public async Task AddPolyline(string key, List<LatLng> points, PolylineOptions? options = null)
    {
        var polyline = await PolyLineFactory!.CreateAndAddToMap(points, _map!, options ?? new PolylineOptions());
        await polyline.OnClick(async (MouseEvent) =>
        {
            await PolygonClicked.InvokeAsync(key);
            return;
        });
        _polylines.Add(key, polyline);
    }


    public async Task AddCircle(string key, LatLng latLng, double radius, CircleOptions? options = null)
    {
        // radius is used only when options is null. For example, AddCircle("a", p, 500) gives a
        // circle with Radius 500, while passing options makes the options' own Radius apply and
        // the radius argument has no effect.
        var circle = await CircleFactory!.CreateAndAddToMap(latLng, _map!, options ?? new CircleOptions { Radius = radius });

        await circle.OnClick(async (MouseEvent) =>
        {
            await CircleClicked.InvokeAsync(key);
            return;
        });
        _circles.Add(key, circle);
    }


    /// <summary>
    /// The indexer throws KeyNotFoundException for an unknown key. Every key-based Change and
    /// Delete method goes through these getters, so they throw the same way.
    /// </summary>
    public Marker GetMarker(string key)
    {
        return _markers[key];
    }

    public Polygon GetPolygon(string key)
    {
        return _polygons[key];
    }

    public Circle GetCirle(string key)
    {
        return _circles[key];
    }

    public Polyline GetPolyline(string key)
    {
        return _polylines[key];
    }

    public async Task<Icon> GetDefaultIcon()
    {
        return await IconFactory!.CreateDefault();
    }

    /// <summary>
    /// Resolves the circle by key, then delegates to the overload below, which applies the new
    /// style to the existing layer.
    /// </summary>
    public async Task ChangeCircleStyle(string key, CircleOptions options)
    {
        await ChangeCircleStyle(GetCirle(key), options);
    }

    public async Task ChangeCircleStyle(Circle circle, CircleOptions options)
    {
        await circle.SetStyle(options);
    }

    public async Task ChangePolygonStyle(string key, PolygonOptions options)
    {
        await ChangePolygonStyle(GetPolygon(key), options);
    }

    public async Task ChangePolygonStyle(Polygon polygon, PolygonOptions options)
    {
        await polygon.SetStyle(options);
    }


    public async Task ChangePolyLineStyle(string key, PolylineOptions options)
    {
        await ChangePolyLineStyle(GetPolyline(key), options);
    }

    public async Task ChangePolyLineStyle(Polyline polyline, PolylineOptions options)
    {
        await polyline.SetStyle(options);
    }


    public async Task DeleteCircle(string key)
    {
        await DeleteCircle(GetCirle(key));
    }

    public async Task DeleteCircle(Circle circle)
    {
        await circle.Remove();
    }


    public async Task DeletePolygon(string key)
    {
        await DeletePolygon(GetPolygon(key));
    }

    public async Task DeletePolygon(Polygon polygon)
    {
        await polygon.Remove();
    }

    public async Task DeleteMarker(string key)
    {
        await DeleteMarker(GetMarker(key));
    }

    public async Task DeleteMarker(Marker marker)
    {
        await marker.Remove();
    }


    public async Task DeletePolyline(string key)
    {
        await DeletePolyline(GetPolyline(key));
    }

    public async Task DeletePolyline(Polyline polyline)
    {
        await polyline.Remove();
    }

    /// <summary>
    /// BindPopup returns the layer, and the popup is opened on that returned layer only when
    /// openByDefault is true.
    /// </summary>
    public async Task AddPopup(InteractiveLayer obj, string message, bool openByDefault = false)
    {
        var layer = await obj.BindPopup(message);
        if (openByDefault)
        {
            await layer.OpenPopup();
        }
    }

    public async Task RemovePopup(InteractiveLayer obj)
    {
        await obj.UnbindPopup();
    }

    public async Task UpdatePopup(InteractiveLayer obj, string message)
    {
        await obj.SetPopupContent(message);
    }

    public async Task AddTooltip(InteractiveLayer obj, string message)
    {
        await obj.BindTooltip(message);
    }

    public async Task RemoveTooltip(InteractiveLayer obj)
    {
        await obj.UnbindTooltip();
    }

    public async Task UpdateTooltip(InteractiveLayer obj, string message)
    {
        await obj.SetTooltipContent(message);
    }

    /// <summary>
    /// Removes every tracked layer from the map one kind at a time, in the order polygons,
    /// polylines, circles, markers, and empties each dictionary.
    /// </summary>
    public async Task Clear()
    {
        if (_map == null!)
        {
            _map = new Map();
        }


        if (_polygons.Any())
        {
            // Each delete only reads the dictionary, so enumerating while awaiting is allowed. The
            // Clear call comes after the loop because changing a Dictionary while enumerating it
            // would throw.
            foreach (var polygon in _polygons)
            {
                await DeletePolygon(polygon.Key);
            }

            _polygons.Clear();
        }

        if (_polylines.Any())
        {
            foreach (var polyline in _polylines)
            {
                await DeletePolyline(polyline.Key);
            }

            _polylines.Clear();
        }

        if (_circles.Any())
        {
            foreach (var circle in _circles)
            {
                await DeleteCircle(circle.Key);
            }

            _circles.Clear();
        }

        if (_markers.Any())
        {
            foreach (var marker in _markers)
            {
                await DeleteMarker(marker.Key);
            }

            _markers.Clear();
        }
    }


    /// <summary>
    /// Replaces the whole options object, reusing the current Zoom and TileSize. BuildRenderTree
    /// hands the new options to the Map on the next render, and nothing in this method triggers
    /// that render.
    /// </summary>
    public void SetCenter(LatLng latLng)
    {
        _mapOptions = new MapOptions()
        {
            DivId = $"mapId-{GetHashCode()}", //This is important!
            Center = latLng,
            Zoom = Zoom,
            UrlTileLayer = "https://{s}.tile.openstreetmap.org/{z}/{x}/{y}.png", //Can be any tile provider
            SubOptions = new MapSubOptions()
            {
                Attribution = "&copy; <a href='http://www.openstreetmap.org/copyright'>OpenStreetMap</a>",
                TileSize = TileSize,
                ZoomOffset = 0,
                MaxZoom = 20
            }
        };
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // The sequence numbers 0–6 are fixed constants so that Blazor's diffing can match these
        // frames across renders.
        __builder.OpenComponent<Map>(0);
        __builder.AddAttribute(1, "MapOptions", _mapOptions);
        // After render, the Map component reference is stored in _map, and the Add methods then
        // pass it to the factories.
        __builder.AddComponentReferenceCapture(2, value => _map = (Map)value);
        __builder.CloseComponent();
        __builder.AddMarkupContent(3, "\r\n\r\n");
        __builder.OpenElement(4, "style");
        // The selector is built from the same GetHashCode value as DivId, so it targets this
        // component's map div even when several MapViews are on one page.
        __builder.AddContent(5, $"#mapId-{GetHashCode()}");
        __builder.AddMarkupContent(6, " {\r\n        height: 100%;\r\n    }\r\n");
        __builder.CloseElement();
    }
}
