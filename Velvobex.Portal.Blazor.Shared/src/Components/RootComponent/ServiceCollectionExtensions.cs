/*
 * Registers RootComponentService as scoped under its interface, built by a factory that passes in
 * the scope's IJSRuntime.
 */
using Microsoft.Extensions.DependencyInjection;
using Velvobex.Portal.Blazor.Shared.Components.RootComponent.Services;

namespace Velvobex.Portal.Blazor.Shared.Components.RootComponent
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddRootComponent(this IServiceCollection services)
        {
            return services.AddScoped<IRootComponentService, RootComponentService>(sp => new RootComponentService(sp.GetRequiredService<Microsoft.JSInterop.IJSRuntime>()));
        }
    }
}
