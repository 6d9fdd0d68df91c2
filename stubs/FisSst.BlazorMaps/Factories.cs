// Stand-in for FisSst.BlazorMaps: the factories that create shapes and put them on a Map, and
// their registration.
using Microsoft.Extensions.DependencyInjection;

namespace FisSst.BlazorMaps
{
    public interface IMarkerFactory
    {
        Task<Marker> CreateAndAddToMap(LatLng latLng, Map map, MarkerOptions options);
    }

    public interface IPolylineFactory
    {
        Task<Polyline> CreateAndAddToMap(IEnumerable<LatLng> points, Map map, PolylineOptions options);
    }

    public interface IPolygonFactory
    {
        Task<Polygon> CreateAndAddToMap(IEnumerable<LatLng> points, Map map, PolylineOptions options);
    }

    public interface ICircleFactory
    {
        Task<Circle> CreateAndAddToMap(LatLng latLng, Map map, CircleOptions options);
    }

    public interface IIconFactory
    {
        Task<Icon> CreateDefault();
    }

    internal class LayerFactory : IMarkerFactory, IPolylineFactory, IPolygonFactory, ICircleFactory, IIconFactory
    {
        public Task<Marker> CreateAndAddToMap(LatLng latLng, Map map, MarkerOptions options) =>
            map.AddLayer(new Marker(latLng, options));

        Task<Polyline> IPolylineFactory.CreateAndAddToMap(IEnumerable<LatLng> points, Map map, PolylineOptions options) =>
            map.AddLayer(new Polyline(points, options));

        Task<Polygon> IPolygonFactory.CreateAndAddToMap(IEnumerable<LatLng> points, Map map, PolylineOptions options) =>
            map.AddLayer(new Polygon(points, options));

        public Task<Circle> CreateAndAddToMap(LatLng latLng, Map map, CircleOptions options) =>
            map.AddLayer(new Circle(latLng, options));

        public Task<Icon> CreateDefault() => Task.FromResult(new Icon());
    }
}

namespace FisSst.BlazorMaps.DependencyInjection
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddBlazorLeafletMaps(this IServiceCollection services)
        {
            services.AddSingleton<LayerFactory>();
            services.AddSingleton<IMarkerFactory>(sp => sp.GetRequiredService<LayerFactory>());
            services.AddSingleton<IPolylineFactory>(sp => sp.GetRequiredService<LayerFactory>());
            services.AddSingleton<IPolygonFactory>(sp => sp.GetRequiredService<LayerFactory>());
            services.AddSingleton<ICircleFactory>(sp => sp.GetRequiredService<LayerFactory>());
            services.AddSingleton<IIconFactory>(sp => sp.GetRequiredService<LayerFactory>());
            return services;
        }
    }
}
