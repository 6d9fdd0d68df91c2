/*
 * Exercises the password screens (ModalLogin, Activate and the forced change in MainLayout)
 * against the seeded reset user and one fixed reset link. Each flow that sends or uses a link is
 * checked by LinkValid turning false, meaning the seeded link no longer loads. Dialogs opened
 * through JS are counted by Opened. Type fills the two password boxes of whichever Modal hosts the
 * form and presses Change Password: first with a mismatch to see the message, then with a matching
 * pair.
 */
using System.Reflection;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using ServiceStack;
using Velvobex.Portal.Blazor.Modals.Administration.Security;
using Velvobex.Portal.Blazor.Pages;
using Velvobex.Portal.Blazor.Shared;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Widgets;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Queries;

namespace Velvobex.Tests.App.Account;

/// <summary>Forgotten and reset passwords, setting one from a reset link, and changing an expired one.</summary>
public class PasswordTests : ShellContext
{
    /// <summary>
    /// The activation id of the seeded reset link. The tests expect it to stop resolving once a new
    /// link is sent or the link is used.
    /// </summary>
    private const string ResetLink = "12a00000-0000-4000-8000-000000000201";

    /// <summary>
    /// True while GetActivationLink still returns a model for the seeded link.
    /// </summary>
    private async Task<bool> LinkValid() => await Client.GetAsync<ActivationLinkModel>(new GetActivationLink { ActivationId = ResetLink }) != null;

    /// <summary>
    /// Counts calls to the JS function that opens a modal dialog. This covers every render in the
    /// test, since JSInterop records all of the context's invocations.
    /// </summary>
    private int Opened => JSInterop.Invocations.Count(i => i.Identifier == "VelvobexModalDialog.Open");

    /// <summary>
    /// Renders the login dialog, opens it, switches to the forgotten-password form, enters the
    /// address and submits. It returns the component so the caller can wait on its markup.
    /// </summary>
    private async Task<IRenderedComponent<ModalLogin>> Forgot(string email)
    {
        var login = Render<ModalLogin>();
        await login.InvokeAsync(() => login.Instance.Login());
        await login.FindAll("a").First(a => a.TextContent == "Forgot password?").ClickAsync(new());
        login.Find("input[type=email]").Change(email);
        await login.Find("form").SubmitAsync();
        return login;
    }

    private static Task Type(IRenderedComponent<Modal> host, string password, string confirm)
    {
        host.Find("input[placeholder='Password']").Change(password);
        host.Find("input[placeholder='Confirm Password']").Change(confirm);
        return host.FindAll("button").First(b => b.TextContent == "Change Password").ClickAsync(new());
    }

    [Fact]
    public async Task A_forgotten_password_sends_a_new_reset_link_and_a_malformed_address_is_refused()
    {
        var login = await Forgot("not-an-address");
        await login.WaitForAssertionAsync(() => Assert.Contains("not a valid email address", login.Markup), TimeSpan.FromSeconds(10));

        login = await Forgot("reset@velvobex.test");

        // The count spans both Forgot calls of this test, because each rendered login adds its own
        // opens to the shared record.
        login.WaitForAssertion(() => Assert.Equal(3, Opened), TimeSpan.FromSeconds(10));
        // Sending a new link leaves the seeded one unusable.
        Assert.False(await LinkValid());
    }

    [Fact]
    public async Task Reset_password_while_signed_in_sends_the_user_s_link()
    {
        await SignIn("reset@velvobex.test", "forgotten");
        var login = Render<ModalLogin>();

        // Called on the instance through the dispatcher, with no Login call before it, so only the
        // reset's dialog is counted.
        await login.InvokeAsync(() => login.Instance.ResetPassword());

        Assert.Equal(1, Opened);
        Assert.False(await LinkValid());
    }

    [Fact]
    public async Task A_reset_link_sets_a_password_that_then_signs_in()
    {
        // The Modal host is rendered first, so the dialog Activate shows has a host to appear in.
        var host = Render<Modal>();
        Render<Activate>(p => p.Add(a => a.ActivationId, ResetLink));
        await host.WaitForAssertionAsync(() => Assert.Contains("Password Reset", host.Markup), TimeSpan.FromSeconds(10));

        await Type(host, "Fresh123!", "Other123!");
        await host.WaitForAssertionAsync(() => Assert.Contains("do not match", host.Markup), TimeSpan.FromSeconds(10));
        await Type(host, "Fresh123!", "Fresh123!");

        // Setting the password forces a reload; waiting for it also resets the authentication
        // state before the sign-ins below.
        await Reloads(host);
        // The old password must now be refused.
        await Assert.ThrowsAsync<WebServiceException>(() => SignIn("reset@velvobex.test", "forgotten"));
        await SignIn("reset@velvobex.test", "Fresh123!");
        Assert.Equal("reset@velvobex.test", (await CurrentUser()).UserName);
        Assert.False(await LinkValid());
    }

    [Fact]
    public async Task A_forced_password_change_asks_the_user_for_a_new_password_after_sign_in()
    {
        await Open<UsersModal>();
        await Shows("Wes Client");
        await Act(() => Host.FindAll("tr").First(r => r.TextContent.Contains("Wes Client"))
            .QuerySelectorAll("span").First(s => s.TextContent.Trim() == "Force Password Reset").ClickAsync(new()));
        // Signs the administrator out, so the next SignIn starts a new session as the user.
        await Client.PostAsync(new Authenticate { provider = "logout" });

        await SignIn("webclient@velvobex.test", "webclient");
        // Resetting the provider and reading the state again makes MainLayout render for the user
        // whose password must change.
        var provider = (HostAuthenticationStateProvider)Services.GetRequiredService<AuthenticationStateProvider>();
        await provider.Reset(false);
        await provider.GetAuthenticationStateAsync();
        Render<CascadingEditor>(p => p.AddChildContent<MainLayout>());

        await Shows("Your password has expired and requires changing");
        // The home page's frame of the older site sets the same address again once it loads, as an intercepted change.
        typeof(NavigationManager).GetMethod("NotifyLocationChanged", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(Nav, new object[] { true });
        await Type(Host, "NewPass12!", "Other12!");
        await Shows("do not match");
        await Type(Host, "NewPass12!", "NewPass12!");
        // The notice goes once the matching pair is accepted.
        await Hides("Your password has expired");
        Assert.False((await CurrentUser()).PasswordChangeRequired);
        // The old password no longer signs in, while the new one does.
        await Assert.ThrowsAsync<WebServiceException>(() => SignIn("webclient@velvobex.test", "webclient"));
        await SignIn("webclient@velvobex.test", "NewPass12!");
        Assert.Equal("webclient@velvobex.test", (await CurrentUser()).UserName);
    }
}
