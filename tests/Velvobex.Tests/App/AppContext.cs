using Bunit;
using FisSst.BlazorMaps.DependencyInjection;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.Mvc.Testing.Handlers;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using ServiceStack;
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Shared.Components.History;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Notification.Interfaces;
using Velvobex.Portal.Blazor.Shared.Components.Notification.Services;
using Velvobex.Portal.Blazor.Shared.Components.RootComponent;
using Velvobex.Portal.Blazor.Shared.Components.TourGuide.Interfaces;
using Velvobex.Portal.Blazor.Shared.Components.TourGuide.Services;
using Velvobex.Portal.Blazor.Shared.Components.Widgets.Services;
using Velvobex.Portal.Blazor.Shared.Domain.Surveys.Factories;
using Velvobex.Portal.Blazor.Shared.Extensions;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Domain.Navigation.Queries;
using Velvobex.Portal.ServiceModel.Infrastructure;

namespace Velvobex.Tests.App;

/// <summary>
/// Renders the app's own components with the services Program.Main registers, against the stand-in
/// server in process: the real JsonHttpClient (keeping the session cookie) and the real
/// authentication state provider.
/// </summary>
public abstract class AppContext : BunitContext
{
    private readonly WebApplicationFactory<global::Program> _server = new();
    private readonly CookieContainerHandler _cookies;

    protected AppContext()
    {
        JSInterop.Mode = JSRuntimeMode.Loose;
        _cookies = new CookieContainerHandler { InnerHandler = _server.Server.CreateHandler() };
        Client = new JsonHttpClient("http://localhost/", "api", _cookies, null);
        var translations = Client.GetAsync(new GetTranslations()).GetAwaiter().GetResult();

        AddAuthorization();
        Services.AddSingleton(Client);
        Services.AddSingleton<EditorService>();
        Services.AddScoped<ICookie, Cookie>();
        Services.AddScoped<ClientInjectionService>();
        Services.AddScoped<ITourGuideService, TourGuideService>();
        Services.AddScoped<INotificationService, NotificationService>();
        Services.AddScoped<IContextMenuService, ContextMenuService>();
        Services.AddScoped<ReadOnlySurveyFactory>();
        Services.AddScoped<EditorSurveyFactory>();
        Services.AddSingleton<IStringLocalizerFactory>(sp => new RemoteResourceManagerStringLocalizerFactory(sp.GetRequiredService<ILoggerFactory>(), Client, translations));
        Services.TryAddTransient(typeof(IStringLocalizer<>), typeof(StringLocalizer<>));
        Services.AddBlazorModal();
        Services.AddQueryDataService();
        Services.AddBlazorHistory();
        Services.AddRootComponent();
        Services.AddBlazorLeafletMaps();
        Services.AddScoped<AuthenticationStateProvider, HostAuthenticationStateProvider>();
        Services.AddSingleton<ApplicationStateContainer>();
        Services.AddScoped(typeof(Velvobex.Portal.Blazor.Shared.Components.Draggable.Services.DragDropService<>));
        Services.AddScoped<LocationService>();
        Services.AddScoped<IClipboardService, ClipboardService>();
        foreach (var validator in typeof(JsonHttpClient).Assembly.GetTypes().Where(t => !t.IsAbstract && !t.IsGenericTypeDefinition))
        {
            var contract = validator.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(FluentValidation.IValidator<>));
            if (contract != null)
                Services.AddScoped(contract, validator);
        }
    }

    /// <summary>The app's client: what it signs in with, the tests' requests share.</summary>
    protected JsonHttpClient Client { get; }

    protected Task SignIn(string userName, string password) =>
        Client.PostAsync<Authenticate, AuthenticateResponse>("/auth/credentials", new Authenticate { UserName = userName, Password = password });

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        if (disposing)
            _server.Dispose();
    }
}
