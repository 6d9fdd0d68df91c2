/*
 * Registers the modal service and the query data service under their interfaces, each scoped so
 * one instance is shared within a scope.
 */
using Microsoft.Extensions.DependencyInjection;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;

namespace Velvobex.Portal.Blazor.Shared.Components.Modal
{
    public static class ServiceCollectionExtensions
    {
        /// <summary>
        /// Register the BlazorModal services
        /// </summary>
        public static IServiceCollection AddBlazorModal(this IServiceCollection services)
        {
            // Returns the collection so further registrations can be chained.
            return services.AddScoped<IModalService, ModalService>();
        }

        public static IServiceCollection AddQueryDataService(this IServiceCollection services)
        {
            return services.AddScoped<IQueryDataService, QueryDataService>();
        }
    }
}
