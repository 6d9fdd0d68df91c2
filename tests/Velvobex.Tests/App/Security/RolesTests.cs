using Bunit;
using Velvobex.Portal.Blazor.Modals.Administration.Security;
using Velvobex.Portal.ServiceModel.Domain.Authorisation.Queries;

namespace Velvobex.Tests.App.Security;

/// <summary>Administration / Roles: creating and deleting a role.</summary>
public class RolesTests : AdminModalContext
{
    private async Task<List<string>> RoleNames() => (await Client.GetAsync(new GetRoles())).Results.Select(r => r.Name).ToList();

    [Fact]
    public async Task A_new_role_is_saved_and_listed()
    {
        await Open<RolesModal>();
        await Shows("Site Manager");
        await Click("Add Role");
        await Shows("Description:");

        await Act(() => Host.FindAll("input.form-control:not([type=search])")[0].ChangeAsync(new() { Value = "Auditor" }));
        await Click("Save", "button.btn-success");

        await Host.WaitForAssertionAsync(() => Assert.Contains(Host.FindAll("td"), td => td.TextContent.Trim() == "Auditor"), TimeSpan.FromSeconds(10));
        Assert.Contains("Auditor", await RoleNames());
    }

    [Fact]
    public async Task A_confirmed_delete_removes_the_role()
    {
        await Open<RolesModal>();
        await Shows("Site Manager");

        await Act(() => Host.FindAll("tr").First(r => r.TextContent.Contains("Site Manager")).QuerySelectorAll("span").First(s => s.TextContent.Trim() == "Delete").ClickAsync(new()));
        await Shows("This will be permanently deleted");
        await Click("Yes");

        await Hides("Site Manager");
        Assert.DoesNotContain("Site Manager", await RoleNames());
    }
}
