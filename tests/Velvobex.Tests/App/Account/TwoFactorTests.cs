/*
 * Checks two-factor registration and sign-in by computing codes with the server's own
 * TwoFactor.Code, so each test types the time-based code the server expects. Each flow first types
 * a code that must be refused, then the current one. The secret is fetched from the server after
 * the QR image shows, or is the seeded user's fixed one. Success is read back from CurrentUser or
 * from the 2FA icon on the Users card.
 */
using Bunit;
using Velvobex.Portal.Blazor.Modals.Administration.Security;
using Velvobex.Portal.Blazor.Shared;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Queries;
using Velvobex.PortalServer;

namespace Velvobex.Tests.App.Account;

/// <summary>Registering 2FA from the top bar, and signing in with the authenticator's code.</summary>
public class TwoFactorTests : ShellContext
{
    /// <summary>
    /// Computed at the moment it is typed, from the secret and the current UTC time.
    /// </summary>
    private static string Now(string secret) => TwoFactor.Code(secret, DateTimeOffset.UtcNow);

    /// <summary>
    /// Adds 500,000 modulo one million, so the result always differs from the current code, and D6
    /// keeps it six digits. For example, 123456 becomes 623456, 700000 becomes 200000 and 000123
    /// becomes 500123.
    /// </summary>
    private static string Wrong(string secret) => ((int.Parse(Now(secret)) + 500_000) % 1_000_000).ToString("D6");

    [Fact]
    public async Task A_code_from_the_shown_secret_registers_2FA_and_a_wrong_one_is_refused()
    {
        await SignIn("admin@velvobex.test", "admin");
        var shell = Shell<NavHeader>();
        await shell.WaitForAssertionAsync(() => Assert.Contains("Register 2FA", shell.Markup), TimeSpan.FromSeconds(10));

        await Act(() => shell.FindAll("a").First(a => a.TextContent.Contains("Register 2FA")).ClickAsync(new()));
        // The secret is fetched only once the QR image, a PNG data URL, has rendered.
        await shell.WaitForAssertionAsync(() => Assert.StartsWith("data:image/png;base64,", shell.Find(".modal-body img").GetAttribute("src")), TimeSpan.FromSeconds(10));
        var secret = (await Client.GetAsync<TwoFactorSecretModel>(new GetTwoFactorRegistrationDetails())).Secret;
        // The code is sent as an input event on the six-character box; no button is pressed.
        await Act(() => shell.Find("input[maxLength='6']").InputAsync(new() { Value = Wrong(secret) }));
        await shell.WaitForAssertionAsync(() => Assert.Contains("2FA code invalid", shell.Markup), TimeSpan.FromSeconds(10));
        Assert.False((await CurrentUser()).HasTwoFactor);
        await Act(() => shell.Find("input[maxLength='6']").InputAsync(new() { Value = Now(secret) }));

        await shell.WaitForAssertionAsync(() => Assert.DoesNotContain("Register 2FA", shell.Markup), TimeSpan.FromSeconds(10));
        Assert.True((await CurrentUser()).HasTwoFactor);
    }

    [Fact]
    public async Task Sign_in_asks_for_the_code_refuses_a_wrong_one_and_takes_the_right_one()
    {
        // The seeded user's secret, so the test can compute codes without registering.
        const string secret = "JBFHX9CSUMMI2IFV";
        var login = Render<ModalLogin>();
        await login.InvokeAsync(() => login.Instance.Login());
        login.Find("input[type=email]").Change("twofactor@velvobex.test");
        login.Find("input[type=password]").Change("twofactor");
        await login.Find("form").SubmitAsync();

        // A second dialog opening, rather than a sign-in error, shows that the code is being asked
        // for.
        login.WaitForAssertion(() => Assert.Equal(2, JSInterop.Invocations.Count(i => i.Identifier == "VelvobexModalDialog.Open")), TimeSpan.FromSeconds(10));
        Assert.DoesNotContain("Invalid UserName", login.Markup);
        await Act(() => login.Find("input[maxLength='6']").InputAsync(new() { Value = Wrong(secret) }));
        await login.WaitForAssertionAsync(() => Assert.Contains("2FA code invalid", login.Markup), TimeSpan.FromSeconds(10));
        // A wrong code leaves the session unauthenticated.
        Assert.False((await CurrentUser()).IsAuthenticated);
        login.Settle();
        await Act(() => login.Find("input[maxLength='6']").InputAsync(new() { Value = Now(secret) }));

        await login.WaitForAssertionAsync(async () => Assert.Equal("twofactor@velvobex.test", (await CurrentUser()).UserName), TimeSpan.FromSeconds(10));
    }

    [Fact]
    public async Task An_administrator_sets_and_resets_a_user_s_2FA_from_Users()
    {
        // Wes's user id, needed to fetch his secret as the administrator.
        const string wes = "5a1e0c3e-0000-4000-8000-000000000002";
        await Open<UsersModal>();
        await Shows("Wes Client");
        // Card and Press look the card up again on each call, because renders replace its
        // elements.
        AngleSharp.Dom.IElement Card() => Host.FindAll("div.card").First(r => r.TextContent.Contains("Wes Client"));
        async Task Press(string label)
        {
            // Waits until the card shows the label, then finds the element again to click it.
            await Host.WaitForAssertionAsync(() => Assert.Contains(Card().QuerySelectorAll("button, span"), e => e.TextContent.Trim() == label), TimeSpan.FromSeconds(10));
            await Act(() => Card().QuerySelectorAll("button, span").First(e => e.TextContent.Trim() == label).ClickAsync(new()));
        }

        await Press("Set 2FA");
        await Host.WaitForAssertionAsync(() => Host.Find(".modal-body img"), TimeSpan.FromSeconds(10));
        // Asks for the registration details of Wes, not of the signed-in administrator.
        var secret = (await Client.GetAsync<TwoFactorSecretModel>(new GetTwoFactorRegistrationDetails { UserId = wes })).Secret;
        await Act(() => Host.Find("input[maxLength='6']").InputAsync(new() { Value = Now(secret) }));
        // The card's icon title switches to enabled once the code is accepted.
        await Host.WaitForAssertionAsync(() => Assert.NotNull(Card().QuerySelector("[title='2FA Enabled']")), TimeSpan.FromSeconds(10));

        await Press("Reset 2FA");

        // Resetting takes no code; the icon turns back to disabled.
        await Host.WaitForAssertionAsync(() => Assert.NotNull(Card().QuerySelector("[title='2FA Disabled']")), TimeSpan.FromSeconds(10));
    }
}
