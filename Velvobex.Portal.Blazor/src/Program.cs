/*
 * Entry point of the WebAssembly app. It sets global ServiceStack JSON options and a Serilog
 * logger that writes to the browser console. It then registers the app's services and, before the
 * host is built, fetches all translations once with a standalone client that also backs the
 * localizer factory. Every concrete validator type in the JsonHttpClient assembly is registered by
 * reflection. Finally it applies LegacyHostAddress and Culture from configuration, sets the thread
 * cultures and runs the host.
 */
using System.Globalization;
using System.Runtime.CompilerServices;
using FluentValidation;
using FisSst.BlazorMaps.DependencyInjection;
using Humanizer;
using Microsoft.AspNetCore.Components.Authorization;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Notification;
using Velvobex.Portal.Blazor.Shared.Components.Notification.Interfaces;
using Velvobex.Portal.Blazor.Shared.Components.Notification.Services;
using Velvobex.Portal.Blazor.Shared.Components.RootComponent;
using Velvobex.Portal.Blazor.Shared.Components.TourGuide;
using Velvobex.Portal.Blazor.Shared.Components.TourGuide.Interfaces;
using Velvobex.Portal.Blazor.Shared.Components.TourGuide.Services;
using Velvobex.Portal.Blazor.Shared.Domain.Surveys.Factories;
using Velvobex.Portal.Blazor.Shared.Extensions;
using Velvobex.Portal.ServiceModel.Infrastructure;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Velvobex.Portal.Blazor.Shared;
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Shared.Components.History;
using Velvobex.Portal.Blazor.Shared.Components.Draggable.Services;
using Velvobex.Portal.Blazor.Shared.Components.Widgets.Services;
using Velvobex.Portal.ServiceModel.Domain.Navigation.Queries;
using Velvobex.Portal.ServiceModel.Domain.Translation.Models;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using Serilog.Sinks.BrowserConsole;
using ServiceStack;
using ServiceStack.Text;

namespace Velvobex.Portal.Blazor;

public class Program
{
    public static string Version = "21.0.1115";
    /// <summary>
    /// Default that is replaced just before Build when configuration holds a non-blank
    /// LegacyHostAddress.
    /// </summary>
    public static string LegacyHostAddress = "https://localhost:8091";

    /// <summary>
    /// Assigned by Build and kept static so code outside dependency injection can reach the host
    /// and its services.
    /// </summary>
    public static WebAssemblyHost? Host = null;

    public static async Task Main(string[] args)
    {
        // Global ServiceStack serializer settings. They are set before any client is created so
        // every request and response uses them.
        JsConfig.IncludeNullValues = true;

        JsConfig.TimeSpanHandler = TimeSpanHandler.StandardFormat;

        JsConfig.TextCase = TextCase.PascalCase;

        JsConfig.AllowRuntimeType = (type) => true;

        // One switch drives both the logger's minimum level and the console sink's level.
        var levelSwitch = new LoggingLevelSwitch();

        // Each page load gets a fresh InstanceId, which lets log lines from different sessions be
        // told apart.
        Log.Logger = new LoggerConfiguration()
                        .MinimumLevel.ControlledBy(levelSwitch)
                        .Enrich.WithProperty("InstanceId", Guid.NewGuid().ToString("n"))
                        .Enrich.With(new Serilog.Enricher.CustomPropertiesEnricher())
                        .WriteTo.BrowserConsole(LogEventLevel.Verbose, levelSwitch)
        .CreateLogger();

        var builder = WebAssemblyHostBuilder.CreateDefault(args);

        builder.Logging.AddProvider(new global::Serilog.Extensions.Logging.SerilogLoggerProvider(global::Serilog.Log.Logger));

        // Mounts App on the element matched by the "app" selector.
        builder.RootComponents.Add<App>("app");

        builder.Services.AddOptions();
        builder.Services.AddAuthorizationCore();

        builder.Services.AddSingleton<EditorService>();
        builder.Services.AddScoped(typeof(DragDropService<>));

        builder.Services.AddScoped<ICookie, Cookie>();
        builder.Services.AddScoped<LocationService>();
        builder.Services.AddScoped<ClientInjectionService>();
        builder.Services.AddScoped<AutoClientInjectionHandler>();

        builder.Services.AddScoped<ITourGuideService, TourGuideService>();

        builder.Services.AddScoped<INotificationService, NotificationService>();

        builder.Services.AddScoped<IContextMenuService, ContextMenuService>();


        builder.Services.AddScoped<ReadOnlySurveyFactory>();
        builder.Services.AddScoped<EditorSurveyFactory>();



        // Each scope gets its own client whose pipeline sends requests through
        // AutoClientInjectionHandler and then a plain HttpClientHandler.
        builder.Services.AddScoped(sp =>
        {
            var handler = sp.GetRequiredService<AutoClientInjectionHandler>();
            handler.InnerHandler = new HttpClientHandler();

            return new JsonHttpClient(builder.HostEnvironment.BaseAddress, builder.Configuration["ApiPath"], handler, sp);
        });

        // Separate client without the injection handler, because the host and its services do not
        // exist yet. It is kept by the localizer factory for the app's lifetime.
        var client = new JsonHttpClient(builder.HostEnvironment.BaseAddress, builder.Configuration["ApiPath"]);
        // Awaited before Build, so startup waits for translations; if this call throws, Main ends
        // before the host runs.
        var translations = await client.GetAsync(new GetTranslations());

        builder.Services.AddSingleton<IStringLocalizerFactory>((sp) => new RemoteResourceManagerStringLocalizerFactory(sp.GetRequiredService<ILoggerFactory>(), client, translations));
        // TryAdd registers the generic localizer only if no other IStringLocalizer<> mapping
        // exists.
        builder.Services.TryAddTransient(typeof(IStringLocalizer<>), typeof(StringLocalizer<>));

        builder.Services.AddBlazorModal();

        builder.Services.AddQueryDataService();

        builder.Services.AddBlazorHistory();

        builder.Services.AddRootComponent();

        builder.Services.AddBlazorLeafletMaps();



        builder.Services.AddScoped(typeof(DragDropService<>));

        builder.Services.AddScoped<AuthenticationStateProvider, HostAuthenticationStateProvider>();

        builder.Services.AddSingleton<ApplicationStateContainer>();


        // Collects every non-abstract type in the JsonHttpClient assembly that implements
        // IValidator<> in some form.
        var assemblyValidators = typeof(JsonHttpClient).Assembly.GetTypes().Where(t =>
                    t.IsOrHasGenericInterfaceTypeOf(typeof(IValidator<>)) && !t.IsAbstract).ToList();
        foreach (var validator in assemblyValidators)
        {
            // Takes only the first closed IValidator<> interface. A type implementing several of
            // them is registered under that first one alone.
            var baseType = validator.GetInterfaces().Where(i =>
                    i.IsGenericType &&
                        i.GetGenericTypeDefinition() == typeof(IValidator<>))
                .FirstOrDefault();
            if (baseType != null)
            {
                var baseString = baseType.FullName;
                builder.Services.AddScoped(baseType, validator);
            }
        }

        builder.Services.AddScoped<IClipboardService, ClipboardService>();

        if (!string.IsNullOrWhiteSpace(builder.Configuration["LegacyHostAddress"]))
        {
            LegacyHostAddress = builder.Configuration["LegacyHostAddress"];
        }

        Host = builder.Build();

        // The same Culture key feeds all four settings, with "en-GB" when it is missing. They are
        // set after Build and before RunAsync, so components render with this culture.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.GetCultureInfo(builder.Configuration["Culture"] ?? "en-GB");
        CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.GetCultureInfo(builder.Configuration["Culture"] ?? "en-GB");
        System.Globalization.CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo(builder.Configuration["Culture"] ?? "en-GB");
        CultureInfo.CurrentUICulture = CultureInfo.GetCultureInfo(builder.Configuration["Culture"] ?? "en-GB");

        await Host.RunAsync();
    }
}
