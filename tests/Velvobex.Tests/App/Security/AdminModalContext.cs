using System.Reflection;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Velvobex.Portal.Blazor.Shared.Components.Administration;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Command;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;
using Velvobex.Portal.Blazor.Shared.Infrastructure;

namespace Velvobex.Tests.App.Security;

/// <summary>
/// Opens an admin entry as the hub does: signed in, a Modal host under the cascading assemblies
/// and authentication state the App gives, and the entry's AdministrationModal shown in it.
/// </summary>
public abstract class AdminModalContext : AppContext
{
    protected IRenderedComponent<Modal> Host { get; private set; }

    protected IModalService Modals => Services.GetRequiredService<IModalService>();

    protected async Task<IRenderedComponent<TEntry>> Open<TEntry>(string userName = "admin@velvobex.test", string password = "admin")
        where TEntry : AdministrationComponent
    {
        await SignIn(userName, password);
        var state = await Services.GetRequiredService<AuthenticationStateProvider>().GetAuthenticationStateAsync();
        var assemblies = new[] { typeof(Velvobex.Portal.Blazor.Program).Assembly, typeof(VelvobexComponentBase).Assembly };
        var root = Render<CascadingValue<Assembly[]>>(p => p
            .Add(c => c.Value, assemblies)
            .AddChildContent<CascadingValue<Task<AuthenticationState>>>(auth => auth
                .Add(c => c.Value, Task.FromResult(state))
                .AddChildContent<Modal>()));
        Host = root.FindComponent<Modal>();
        var attribute = typeof(TEntry).GetCustomAttribute<AdministrationModalAttribute>();
        var parameters = new ModalParameters();
        parameters.Add(nameof(AdministrationModal.ComponentType), typeof(TEntry));
        parameters.Add(nameof(AdministrationModal.HasSaveButton), attribute.HasSaveButton);
        await Host.InvokeAsync(() => Modals.Show<AdministrationModal>(attribute.Name, parameters, new ModalOptions { Size = attribute.Size }));
        Host.WaitForState(() => Host.FindComponents<TEntry>().Count > 0, TimeSpan.FromSeconds(10));
        return Host.FindComponent<TEntry>();
    }

    /// <summary>Waits until the host shows the text.</summary>
    protected Task Shows(string text) => Host.WaitForAssertionAsync(() => Assert.Contains(text, Host.Markup), TimeSpan.FromSeconds(10));

    /// <summary>Waits until the host no longer shows the text (a dialog closed, a row went).</summary>
    protected Task Hides(string text) => Host.WaitForAssertionAsync(() => Assert.DoesNotContain(text, Host.Markup), TimeSpan.FromSeconds(10));

    /// <summary>Clicks the first element of the host (a button by default) whose text starts with the label.</summary>
    protected Task Click(string label, string selector = "button") =>
        Act(() => Host.FindAll(selector).First(b => b.TextContent.Trim().StartsWith(label)).ClickAsync(new()));

    /// <summary>Types the value into the input with the placeholder, again if the dialog's own load overwrote it.</summary>
    protected async Task Fill(string placeholder, string value)
    {
        var input = $"input[placeholder='{placeholder}']";
        await Host.WaitForAssertionAsync(() =>
        {
            if (Host.Find(input).GetAttribute("value") != value)
                Act(() => Host.Find(input).ChangeAsync(new() { Value = value })).GetAwaiter().GetResult();
            Assert.Equal(value, Host.Find(input).GetAttribute("value"));
        }, TimeSpan.FromSeconds(10));
    }

    /// <summary>
    /// Fires an event on an element found afresh, again when a grid's reload rendered between
    /// finding the element and firing; does not wait for handlers that wait on a dialog.
    /// </summary>
    protected static async Task Act(Func<Task> act)
    {
        for (var attempt = 0; ; attempt++)
        {
            Task fired;
            try
            {
                fired = act();
            }
            catch (Bunit.Rendering.UnknownEventHandlerIdException) when (attempt < 20)
            {
                await Task.Delay(50);
                continue;
            }
            await Task.WhenAny(fired, Task.Delay(200));
            if (fired.IsFaulted && fired.Exception.InnerException is Bunit.Rendering.UnknownEventHandlerIdException && attempt < 20)
                continue;
            if (fired.IsFaulted)
                await fired;
            return;
        }
    }
}
