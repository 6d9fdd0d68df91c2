/*
 * Serilog enricher that adds the current page URI to each log event and, once authentication state
 * has resolved, the user's signed-in flag and four claim values. Both services are looked up from
 * Program.Host on every event, so the host must be built before anything is logged through this
 * enricher. AddPropertyIfAbsent keeps any value of the same name already on the event.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Serilog.Core;
using Serilog.Events;
using System.Security.Claims;

namespace Velvobex.Portal.Blazor.Serilog.Enricher
{
    public class CustomPropertiesEnricher : ILogEventEnricher
    {
        public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
        {
            if (logEvent is null) throw new ArgumentNullException(nameof(logEvent));

            var navigationManager = (NavigationManager)Program.Host.Services.GetService(typeof(NavigationManager));
            // The URI is read at enrich time, so it reflects the page current when the event is
            // written.
            logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty("Uri", navigationManager.Uri));

            var authenticationStateProvider = (AuthenticationStateProvider)Program.Host.Services.GetService(typeof(AuthenticationStateProvider));
            var task = authenticationStateProvider.GetAuthenticationStateAsync();
            // Enrich is synchronous and cannot block on this runtime, so the user properties are added only once the state is available.
            if (!task.IsCompletedSuccessfully) return;

            logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty("IsAuthenticated", task.Result.User.Identity.IsAuthenticated));
            // FindFirst returns null when the user lacks that claim, so the property is still
            // added but with a null value rather than throwing.
            logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty("Claim:Email", task.Result.User.FindFirst(c => c.Type == ClaimTypes.Email)?.Value));
            logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty("Claim:GivenName", task.Result.User.FindFirst(c => c.Type == ClaimTypes.GivenName)?.Value));
            logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty("Claim:Sid", task.Result.User.FindFirst(c => c.Type == ClaimTypes.Sid)?.Value));
            logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty("Claim:Name", task.Result.User.FindFirst(c => c.Type == ClaimTypes.Name)?.Value));
        }
    }
}
