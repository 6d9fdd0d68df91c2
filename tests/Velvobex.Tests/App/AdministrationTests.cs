/*
 * Renders the administration page as a signed-in user would meet it, with the app's three
 * assemblies and the user's authentication state cascaded to it. It then compares the entries
 * shown to an administrator with those shown to a web client user.
 */
using System.Reflection;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Velvobex.Portal.Blazor.Pages.Administration;
using Velvobex.Portal.Blazor.Shared.Infrastructure;

namespace Velvobex.Tests.App;

/// <summary>The administration hub lists the admin entries of the app's assemblies the user may open.</summary>
public class AdministrationTests : AppContext
{
    private async Task<IRenderedComponent<Administration>> Hub(string userName, string password)
    {
        await SignIn(userName, password);
        // The state is read from the registered provider after sign-in, so the cascade carries the
        // signed-in user.
        var state = await Services.GetRequiredService<AuthenticationStateProvider>().GetAuthenticationStateAsync();
        var assemblies = new[]
        {
            typeof(Velvobex.Portal.Blazor.Program).Assembly,
            typeof(VelvobexComponentBase).Assembly,
            typeof(Velvobex.Workflow.Blazor.Modals.Administration.Workflow.WorkflowsModal).Assembly,
        };
        var hub = Render<CascadingValue<Assembly[]>>(p => p
            .Add(c => c.Value, assemblies)
            .AddChildContent<CascadingValue<Task<AuthenticationState>>>(auth => auth
                .Add(c => c.Value, Task.FromResult(state))
                .AddChildContent<Administration>()));
        var page = hub.FindComponent<Administration>();
        // The wait holds until at least one .col-md-4 element exists, giving the entries time to
        // render before they are read.
        page.WaitForAssertion(() => Assert.NotEmpty(page.FindAll(".col-md-4")), TimeSpan.FromSeconds(10));
        return page;
    }

    /// <summary>
    /// Trimmed text of each matched element, duplicates kept, so the first test can compare the
    /// count with the distinct count.
    /// </summary>
    private static List<string> Entries(IRenderedComponent<Administration> hub) =>
        hub.FindAll("btn").Select(b => b.TextContent.Trim()).ToList();

    [Fact]
    public async Task The_administrator_sees_each_entry_once()
    {
        var entries = Entries(await Hub("admin@velvobex.test", "admin"));

        Assert.Contains("Users", entries);
        Assert.Contains("Countries", entries);
        Assert.Contains("Customer Features", entries);
        // Equal counts mean no entry appears twice.
        Assert.Equal(entries.Count, entries.Distinct().Count());
    }

    [Fact]
    public async Task An_entry_is_hidden_from_a_user_without_its_roles()
    {
        var entries = Entries(await Hub("webclient@velvobex.test", "webclient"));

        Assert.DoesNotContain("Users", entries);
        Assert.DoesNotContain("Countries", entries);
    }
}
