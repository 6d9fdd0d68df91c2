/*
 * Base for the component tests: its constructor registers authorization, localization, the modal,
 * query data, notification and drag-and-drop services. It also registers a singleton JSON client
 * whose handler records each request in Requests and answers it with an empty result list and a
 * total of zero. Derived tests read Requests to see what their components sent.
 */
using System.Net;
using System.Text;
using Bunit;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Velvobex.Portal.Blazor.Shared.Components.Draggable.Services;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Notification.Interfaces;
using Velvobex.Portal.Blazor.Shared.Components.Notification.Services;
using Velvobex.Portal.ServiceModel.Infrastructure;

namespace Velvobex.Tests.Shared;

/// <summary>
/// Renders the shared library's components with the services the app registers for them, and a
/// real JsonHttpClient whose requests are recorded and answered with an empty list.
/// </summary>
public abstract class SharedLibraryContext : BunitContext
{
    protected List<HttpRequestMessage> Requests { get; } = new();

    protected SharedLibraryContext()
    {
        // Unplanned JS calls return default values instead of failing the test.
        JSInterop.Mode = JSRuntimeMode.Loose;
        AddAuthorization();
        Services.AddLocalization();
        Services.AddBlazorModal();
        Services.AddQueryDataService();
        Services.AddScoped<INotificationService, NotificationService>();
        Services.AddScoped(typeof(DragDropService<>));
        // The handler gets the Requests list itself, so every request the client sends shows up
        // there.
        Services.AddSingleton(new JsonHttpClient("http://portal.test/", "api", new RecordingHandler(Requests), null));
    }

    private sealed class RecordingHandler(List<HttpRequestMessage> requests) : HttpMessageHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Locked because tests read this list while polling from the test thread.
            lock (requests)
                requests.Add(request);
            // Each request gets a fresh response with the same JSON body.
            return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK)
            {
                Content = new StringContent("{\"Results\":[],\"Total\":0}", Encoding.UTF8, "application/json"),
            });
        }
    }
}
