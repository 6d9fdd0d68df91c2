/*
 * Passes a prevent-navigation flag to a history.js module through JavaScript interop. The
 * constructor starts the module import and keeps the pending task. SetPreventNavigation awaits
 * that task before calling the module, so callers need no separate setup step. AddBlazorHistory
 * registers one shared instance for the whole app.
 */
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;

namespace Velvobex.Portal.Blazor.Shared.Components.History
{
    public class HistoryService : IHistoryService
    {
        private IJSRuntime runtime;
        private IJSObjectReference module;
        private Task configureTask;
        private IWebAssemblyHostEnvironment hostEnvironment;

        public HistoryService(IJSRuntime runtime, IWebAssemblyHostEnvironment hostEnvironment)
        {
            this.runtime = runtime;
            this.hostEnvironment = hostEnvironment;
            configureTask = Configure();
        }

        public async Task Configure()
        {
            // When the host environment is named "Integrated", the module path gets a "/Portal/"
            // prefix; otherwise the module is requested from the site root.
            module = await runtime.InvokeAsync<IJSObjectReference>("import", $"{(hostEnvironment.Environment == "Integrated" ? "/Portal/" : "")}/_content/Velvobex.Portal.Blazor.Shared/js/history.js");
        }

        public async Task SetPreventNavigation(bool preventNavigation)
        {
            // If the import failed, this await rethrows that failure on every call.
            await configureTask;
            await module.InvokeVoidAsync("setShouldPreventNavigation", preventNavigation);
        }
    }

    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddBlazorHistory(this IServiceCollection services)
        {
            return services.AddSingleton<IHistoryService>(sp =>
            {
                return new HistoryService(sp.GetService<IJSRuntime>(), sp.GetService<IWebAssemblyHostEnvironment>());
            });
        }
    }
}
