/*
 * Drives the top bar (NavHeader) and the Users entry inside the shell from ShellContext, and
 * checks each change of identity against the server through Client, not through markup alone.
 * Picking a customer or impersonating a user forces a reload, which Reloads waits for before the
 * user is read again. Stopping forces another, so those waits count two forced loads in all.
 */
using Bunit;
using Velvobex.Portal.Blazor.Modals.Administration.Security;
using Velvobex.Portal.Blazor.Shared;
using Velvobex.Portal.Blazor.Shared.Components.Inputs;
using Velvobex.Portal.ServiceModel.Domain.Customer.Models;
using Velvobex.Portal.ServiceModel.Domain.Customer.Queries;

namespace Velvobex.Tests.App.Account;

/// <summary>Switching customer from the top bar, impersonating a user from Users, and stopping either.</summary>
public class ImpersonationTests : ShellContext
{
    /// <summary>
    /// Renders a fresh shell and waits until the administrator's name is drawn, so the header has
    /// loaded the user before a test acts on it. It is called again after a reload to get a header
    /// built from the reloaded session.
    /// </summary>
    private async Task<IRenderedComponent<NavHeader>> Header()
    {
        var shell = Shell<NavHeader>();
        await shell.WaitForAssertionAsync(() => Assert.Contains("Ada Admin", shell.Markup), TimeSpan.FromSeconds(10));
        return shell.FindComponent<NavHeader>();
    }

    /// <summary>
    /// Selects a customer as the dropdown would, by invoking DynamicSelect's selection callback on
    /// the renderer's dispatcher with a model that carries only the id. The test reads the name
    /// back through GetCustomer.
    /// </summary>
    private static Task Pick(IRenderedComponent<NavHeader> header, string customerId) =>
        header.InvokeAsync(() => header.FindComponent<DynamicSelect<CustomerModel>>().Instance.OnSelectedItemChanged
            .InvokeAsync(new CustomerModel { CustomerId = customerId }));

    [Fact]
    public async Task A_picked_customer_is_the_session_s_until_stopped()
    {
        await SignIn("admin@velvobex.test", "admin");
        var header = await Header();

        await Pick(header, "12a00000-0000-4000-8000-000000000001");

        // Waits for the forced load the pick triggers and resets authentication, so GetCustomer
        // and CurrentUser below see the switched session.
        await Reloads(header);
        Assert.Equal("Harbour Estates", (await Client.GetAsync(new GetCustomer())).Name);
        Assert.True((await CurrentUser()).IsImpersonatingCustomer);
        header = await Header();
        header.WaitForAssertion(() => Assert.Contains("Stop Impersonating Customer: Harbour Estates", header.Markup));
        // The header can draw more than one danger button; the one whose text names Customer stops
        // the customer switch.
        await Act(() => header.FindAll("div.btn-danger").First(b => b.TextContent.Contains("Customer")).ClickAsync(new()));
        // The count is 2 because the pick's forced load is still in the history and the stop adds
        // the second.
        await Reloads(header, 2);
        Assert.Equal("Velvobex Demo", (await Client.GetAsync(new GetCustomer())).Name);
    }

    [Fact]
    public async Task An_unknown_customer_is_refused_in_the_top_bar()
    {
        await SignIn("admin@velvobex.test", "admin");
        var header = await Header();

        // An id no seeded customer is expected to have: the refusal shows in the header, and the
        // session is not switched.
        await Pick(header, "12a00000-0000-4000-8000-0000000000ff");

        header.WaitForAssertion(() => Assert.Contains("No customer has the id", header.Markup));
        Assert.False((await CurrentUser()).IsImpersonatingCustomer);
    }

    [Fact]
    public async Task A_user_impersonated_from_Users_is_the_session_s_until_stopped()
    {
        await Open<UsersModal>();
        await Shows("Wes Client");

        // Trimmed text picks the Impersonate span out of the row's other actions.
        await Act(() => Host.FindAll("tr").First(r => r.TextContent.Contains("Wes Client"))
            .QuerySelectorAll("span").First(s => s.TextContent.Trim() == "Impersonate").ClickAsync(new()));

        await Reloads(Host);
        var user = await CurrentUser();
        // Name and flag are compared as one tuple, so a failure shows both.
        Assert.Equal(("webclient@velvobex.test", true), (user.UserName, user.IsImpersonatingUser));
        var header = Shell<NavHeader>();
        await header.WaitForAssertionAsync(() => Assert.Contains("Stop Impersonating User: Wes Client", header.Markup), TimeSpan.FromSeconds(10));
        await Act(() => header.FindAll("div.btn-danger").First().ClickAsync(new()));
        await Reloads(header, 2);
        Assert.Equal("admin@velvobex.test", (await CurrentUser()).UserName);
    }

    [Fact]
    public async Task Restart_in_design_mode_is_answered()
    {
        await SignIn("admin@velvobex.test", "admin");
        var header = await Header();

        // Restart is the link holding the power-off icon. The test passes when no error text is
        // drawn after the click.
        await header.FindAll("a").First(a => a.QuerySelector("i.fa-power-off") != null).ClickAsync(new());

        Assert.Empty(header.FindAll(".text-danger"));
    }
}
