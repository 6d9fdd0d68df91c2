/*
 * Logs the user out when the route is reached: it posts a logout Authenticate request, resets the
 * client authentication state without re-rendering, then force-reloads the app root.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using ServiceStack;
using RouteAttribute = Microsoft.AspNetCore.Components.RouteAttribute;

namespace Velvobex.Portal.Blazor.Pages.Authentication;

[Route("/Authentication/Logout")]
public class LogoutPage : VelvobexPageBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
    }

    protected override async Task OnParametersSetAsync()
    {
        await Client.PostAsync(new Authenticate
        {
            provider = "logout"
        });
        
        // The cast throws if the registered provider is of another type.
        await ((HostAuthenticationStateProvider)AuthenticationStateProvider).Reset(render: false);
        Navigation.NavigateTo("", true);
    }
}
