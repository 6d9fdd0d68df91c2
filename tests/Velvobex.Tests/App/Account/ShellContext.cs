using Bunit;
using Bunit.TestDoubles;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;
using Velvobex.Portal.Blazor.Shared.Components.Widgets;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Queries;
using Velvobex.Tests.App.Security;

namespace Velvobex.Tests.App.Account;

/// <summary>
/// The app's shell around a component, as App and MainLayout give it: the modal service and its
/// host, and the design-mode editor; the host environment Program registers.
/// </summary>
public abstract class ShellContext : AdminModalContext
{
    protected ShellContext() => Services.AddSingleton<IWebAssemblyHostEnvironment>(new HostEnvironment());

    protected BunitNavigationManager Nav => (BunitNavigationManager)Services.GetRequiredService<NavigationManager>();

    /// <summary>The modal host and the component T under the editor (in design mode with edit).</summary>
    protected IRenderedComponent<CascadingValue<IModalService>> Shell<T>(bool edit = false) where T : IComponent =>
        Render<CascadingValue<IModalService>>(p => p
            .Add(c => c.Value, Modals)
            .AddChildContent(b =>
            {
                b.OpenComponent<Modal>(0);
                b.CloseComponent();
                b.OpenComponent<CascadingEditor>(1);
                b.AddAttribute(2, nameof(CascadingEditor.Edit), edit);
                b.AddAttribute(3, nameof(CascadingEditor.ChildContent), (RenderFragment)(c => { c.OpenComponent<T>(4); c.CloseComponent(); }));
                b.CloseComponent();
            }));

    /// <summary>Waits until the app reloads itself (a navigation that forces a load): it then reads the user afresh.</summary>
    protected Task Reloads<T>(IRenderedComponent<T> any, int count = 1) where T : IComponent
    {
        any.WaitForAssertion(() => Assert.True(Nav.History.Count(h => h.Options.ForceLoad) >= count), TimeSpan.FromSeconds(10));
        return ((HostAuthenticationStateProvider)Services.GetRequiredService<AuthenticationStateProvider>()).Reset(false);
    }

    protected Task<AuthenticatedUserModel> CurrentUser() => Client.GetAsync<AuthenticatedUserModel>(new GetAuthenticatedUser());

    private sealed class HostEnvironment : IWebAssemblyHostEnvironment
    {
        public string Environment => "Production";
        public string BaseAddress => "http://localhost/";
    }
}
