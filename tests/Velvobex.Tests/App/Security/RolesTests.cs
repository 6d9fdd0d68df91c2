/*
 * Works the Roles admin entry: adding and deleting a role, assigning a user and a report to Site
 * Manager, moving a user before Move all, and the User Roles filter. OpenSiteManagerUsers
 * double-clicks that role's row and switches to the Assigned Users tab. RoleNames reads the names
 * the server holds. Assignments are checked through the users-by-role, reports-by-role and
 * roles-by-resource queries.
 */
using Bunit;
using Velvobex.Portal.Blazor.Modals.Administration.Security;
using Velvobex.Portal.Blazor.Shared.Components.Inputs;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Queries;
using Velvobex.Portal.ServiceModel.Domain.Authorisation.Queries;
using Velvobex.Portal.ServiceModel.Domain.Report.Models;
using Velvobex.Portal.ServiceModel.Domain.Report.Queries;

namespace Velvobex.Tests.App.Security;

/// <summary>Administration / Roles: creating and deleting a role, and its users and reports.</summary>
public class RolesTests : AssignmentContext
{
    /// <summary>
    /// Id of the seeded Site Manager role, used for the assignment queries.
    /// </summary>
    private const string SiteManager = "7e000000-0000-4000-8000-000000000001";

    /// <summary>Opens the Site Manager role's dialog on its Assigned Users tab.</summary>
    private async Task OpenSiteManagerUsers()
    {
        await Open<RolesModal>();
        await Shows("Site Manager");
        await Act(() => Host.FindAll("tr").First(r => r.TextContent.Contains("Site Manager")).DoubleClickAsync(new()));
        // Waiting for the tab label first means the dialog's tabs exist before one is clicked.
        await Shows("Assigned Users");
        await Click("Assigned Users", "a.nav-link");
    }

    private async Task<List<string>> RoleNames() => (await Client.GetAsync(new GetRoles())).Results.Select(r => r.Name).ToList();

    [Fact]
    public async Task A_new_role_is_saved_and_listed()
    {
        await Open<RolesModal>();
        await Shows("Site Manager");
        await Click("Add Role");
        await Shows("Description:");

        // The first form-control input other than the search box is the role name.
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

        // Delete only asks for confirmation; the role goes when Yes is clicked below.
        await Act(() => Host.FindAll("tr").First(r => r.TextContent.Contains("Site Manager")).QuerySelectorAll("span").First(s => s.TextContent.Trim() == "Delete").ClickAsync(new()));
        await Shows("This will be permanently deleted");
        await Click("Yes");

        await Hides("Site Manager");
        Assert.DoesNotContain("Site Manager", await RoleNames());
    }

    [Fact]
    public async Task A_role_s_assigned_user_and_report_are_kept()
    {
        await OpenSiteManagerUsers();
        // Users are listed as full name with the email in brackets, and Assign matches the whole
        // trimmed text.
        await Assign<UserModel>("Wes Client [webclient@velvobex.test]");
        await Click("Assigned Reports", "a.nav-link");
        await Assign<ReportModel>("Open work orders");
        await Click("Save", "button.btn-success");

        await Hides("Assigned Reports");
        var users = await Client.GetAsync(new GetUsersByRole { Assigned = true, RoleId = SiteManager });
        // The seeded approver holds the role already.
        Assert.Equal(new[] { "Amy Approver", "Wes Client" }, users.Results.Select(u => u.FullName).Order());
        var reports = await Client.GetAsync(new GetReportsByRole { Assigned = true, RoleId = SiteManager });
        Assert.Equal("Open work orders", Assert.Single(reports.Results).Name);
        // Looks the link up from the report's side as well: Site Manager must be that report's
        // only role.
        var roles = await Client.GetAsync(new GetRolesByResource { Assigned = true, SelectedResourceId = reports.Results[0].Id });
        Assert.Equal("Site Manager", Assert.Single(roles.Results).Name);
    }

    [Fact]
    public async Task A_user_moved_before_move_all_stays_assigned()
    {
        await OpenSiteManagerUsers();
        await Assign<UserModel>("Wes Client [webclient@velvobex.test]");
        // Move all after a single move must still leave Wes on the assigned side.
        await Act(() => Host.FindComponent<DualListbox<UserModel>>().Find("button[title='Move all']").ClickAsync(new()));
        await Click("Save", "button.btn-success");

        await Hides("Assigned Users");
        var users = await Client.GetAsync(new GetUsersByRole { Assigned = true, RoleId = SiteManager });
        Assert.Contains("Wes Client", users.Results.Select(u => u.FullName));
    }

    [Fact]
    public async Task The_user_roles_filter_hides_the_system_roles()
    {
        await Open<RolesModal>();
        await Shows("User Manager");

        // The filter must drop User Manager while Site Manager stays listed.
        await Click("User Roles");

        await Hides("User Manager");
        await Shows("Site Manager");
    }
}
