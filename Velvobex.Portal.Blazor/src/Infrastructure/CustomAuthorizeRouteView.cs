using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;

namespace Velvobex.Portal.Blazor.Infrastructure;

/// <summary>
/// The route view of the app: shows the page inside its layout when the user meets the page's
/// [Authorize] rules, else the NotAuthorized content (the sign-in for an anonymous user).
/// </summary>
public class CustomAuthorizeRouteView : ComponentBase
{
    [Parameter] public RouteData RouteData { get; set; }
    [Parameter] public Type DefaultLayout { get; set; }
    [Parameter] public RenderFragment<AuthenticationState> NotAuthorized { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AuthorizeRouteView>(0);
        builder.AddAttribute(1, nameof(AuthorizeRouteView.RouteData), RouteData);
        builder.AddAttribute(2, nameof(AuthorizeRouteView.DefaultLayout), DefaultLayout);
        builder.AddAttribute(3, nameof(AuthorizeRouteView.NotAuthorized), NotAuthorized);
        builder.CloseComponent();
    }
}
