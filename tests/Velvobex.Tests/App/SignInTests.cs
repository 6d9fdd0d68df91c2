/*
 * Drives the login dialog the way a user would, then checks the result both in the rendered markup
 * and through Client on the server. OpenLogin renders ModalLogin and calls its Login method to
 * show the form. Submit fills the email and password inputs and submits the form. Each test then
 * waits, with a timeout, for the outcome to appear, because the sign-in request completes
 * asynchronously after the submit.
 */
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using Velvobex.Portal.Blazor.Shared;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Queries;

namespace Velvobex.Tests.App;

/// <summary>Signing in through the app's login dialog and its router, against the stand-in server.</summary>
public class SignInTests : AppContext
{
    private IRenderedComponent<ModalLogin> OpenLogin()
    {
        var login = Render<ModalLogin>();
        // Login runs through the renderer's dispatcher and is blocked on, which keeps OpenLogin
        // synchronous for its callers.
        login.InvokeAsync(() => login.Instance.Login()).GetAwaiter().GetResult();
        login.WaitForAssertion(() => Assert.Contains("Login to your account", login.Markup));
        return login;
    }

    private static void Submit(IRenderedComponent<ModalLogin> login, string userName, string password)
    {
        login.Find("input[type=email]").Change(userName);
        login.Find("input[type=password]").Change(password);
        login.Find("form").Submit();
    }

    [Fact]
    public void The_router_sends_an_anonymous_user_to_the_login_dialog()
    {
        var app = Render<Velvobex.Portal.Blazor.App>();

        // With no session, the router ends up opening the modal through JS interop; the test waits
        // up to ten seconds for that call.
        app.WaitForAssertion(() => JSInterop.VerifyInvoke("VelvobexModalDialog.Open"), TimeSpan.FromSeconds(10));
        Assert.Contains("Login to your account", app.Markup);
    }

    [Fact]
    public async Task The_right_password_starts_a_session_and_reloads_the_app()
    {
        var login = OpenLogin();

        Submit(login, "admin@velvobex.test", "admin");

        // A successful sign-in navigates with ForceLoad, a full reload. If the navigation manager
        // is not bUnit's, the collection is null and the assertion fails.
        login.WaitForAssertion(() => Assert.Contains(Services.GetRequiredService<Microsoft.AspNetCore.Components.NavigationManager>() is Bunit.TestDoubles.BunitNavigationManager nav ? nav.History : null,
            entry => entry.Options.ForceLoad), TimeSpan.FromSeconds(10));
        var user = await Client.GetAsync<AuthenticatedUserModel>(new GetAuthenticatedUser());
        Assert.Equal("admin@velvobex.test", user.UserName);
    }

    [Fact]
    public async Task A_wrong_password_is_shown_in_the_dialog_and_starts_no_session()
    {
        var login = OpenLogin();

        Submit(login, "admin@velvobex.test", "wrong");

        login.WaitForAssertion(() => Assert.Contains("Invalid UserName or Password", login.Markup), TimeSpan.FromSeconds(10));
        var user = await Client.GetAsync<AuthenticatedUserModel>(new GetAuthenticatedUser());
        // With no session the query may return null or an unauthenticated user, and the check
        // treats both as signed out.
        Assert.False(user?.IsAuthenticated ?? false);
    }
}
