/*
 * Works the Users admin entry through the list, the add and edit dialogs, row menu actions and
 * filters, checking each result in the modal's markup and on the server. Stored finds a user in
 * the server's GetUsers results by email and gives null when none matches. Several tests then sign
 * in to show a password, new address or disabled state took effect. Row picks the first table row
 * whose text contains the given name, so that name must not appear in an earlier row.
 */
using Bunit;
using Velvobex.Portal.Blazor.Modals.Administration.Security;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Queries;
using Velvobex.Portal.ServiceModel.Domain.Authorisation.Models;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Models;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Queries;

namespace Velvobex.Tests.App.Security;

/// <summary>Administration / Users: the list, creating, editing, disabling, resetting and deleting a user, and what is assigned to a user.</summary>
public class UsersTests : AssignmentContext
{
    /// <summary>
    /// Id of the seeded Wes Client user, used to query the roles and data groups assigned to him.
    /// </summary>
    private const string Wes = "5a1e0c3e-0000-4000-8000-000000000002";

    private async Task<UserModel> Stored(string email) =>
        (await Client.GetAsync(new GetUsers())).Results.SingleOrDefault(u => u.EmailAddress == email);

    private AngleSharp.Dom.IElement Row(string text) => Host.FindAll("tr").First(r => r.TextContent.Contains(text));

    [Fact]
    public async Task The_list_shows_the_customer_s_users()
    {
        await Open<UsersModal>();

        await Shows("Wes Client");
        await Shows("Ada Admin");
    }

    [Fact]
    public async Task A_new_user_is_saved_listed_and_signs_in_with_its_password()
    {
        await Open<UsersModal>();
        await Click("Add User");
        // The Confirm Password field shows once the add dialog is open.
        await Shows("Confirm Password");

        await Fill("Email Address", "new@velvobex.test");
        await Fill("Full Name", "Nia New");
        await Fill("Password", "Secret12!");
        await Fill("Confirm Password", "Secret12!");
        await Click("Save", "button.btn-success");

        // Confirm Password disappearing means the dialog closed after the save.
        await Hides("Confirm Password");
        await Shows("Nia New");
        Assert.Equal("Nia New", (await Stored("new@velvobex.test"))?.FullName);
        // SignIn throws on bad credentials, so this passes only if the password was stored.
        await SignIn("new@velvobex.test", "Secret12!");
    }

    [Fact]
    public async Task A_new_user_without_a_password_is_refused_in_the_form()
    {
        await Open<UsersModal>();
        await Click("Add User");
        await Shows("Confirm Password");

        await Fill("Email Address", "nopass@velvobex.test");
        await Fill("Full Name", "No Pass");
        // Saved with both password fields left empty.
        await Click("Save", "button.btn-success");

        // The form shows its validation message and no user reaches the server.
        await Shows("'Password' must not be empty.");
        Assert.Null(await Stored("nopass@velvobex.test"));
    }

    [Fact]
    public async Task An_edited_name_address_and_password_are_saved_and_sign_in_takes_the_new_address()
    {
        await Open<UsersModal>();
        await Shows("Wes Client");

        await Act(() => Row("Wes Client").DoubleClickAsync(new()));
        await Shows("Confirm Password");
        await Fill("Email Address", "wes@velvobex.test");
        await Fill("Full Name", "Wes Renamed");
        await Fill("Password", "Changed12!");
        await Fill("Confirm Password", "Changed12!");
        await Click("Save", "button.btn-success");

        await Hides("Confirm Password");
        await Shows("Wes Renamed");
        // The pattern yields the user only when its full name is the new one, so NotNull checks
        // address and name together.
        Assert.NotNull(await Stored("wes@velvobex.test") is { FullName: "Wes Renamed" } user ? user : null);
        // The old address no longer signs in, even with the new password.
        await Assert.ThrowsAsync<ServiceStack.WebServiceException>(() => SignIn("webclient@velvobex.test", "Changed12!"));
        await SignIn("wes@velvobex.test", "Changed12!");
    }

    [Fact]
    public async Task A_disabled_user_leaves_the_list_of_enabled_users_and_signs_in_again_once_enabled()
    {
        await Open<UsersModal>();
        await Shows("Wes Client");

        // Disable is one of the row's span menu items; the default list shows enabled users only,
        // so the row goes.
        await Act(() => Row("Wes Client").QuerySelectorAll("span").First(a => a.TextContent.Trim() == "Disable").ClickAsync(new()));

        await Hides("Wes Client");
        // Disabled must hold a value once the user is disabled.
        Assert.NotNull((await Stored("webclient@velvobex.test")).Disabled);
        await Assert.ThrowsAsync<ServiceStack.WebServiceException>(() => SignIn("webclient@velvobex.test", "webclient"));
        // The Disabled filter lists Wes again, where Enable is offered; once enabled, he leaves
        // that list.
        await Click("Disabled");
        await Shows("Wes Client");
        await RowAction("Wes Client", "Enable");
        await Hides("Wes Client");
        await SignIn("webclient@velvobex.test", "webclient");
    }

    [Fact]
    public async Task A_role_and_a_data_group_moved_to_the_user_are_kept()
    {
        await Open<UsersModal>();
        await Shows("Wes Client");

        await Act(() => Row("Wes Client").DoubleClickAsync(new()));
        await Shows("Confirm Password");
        await Click("Roles", "a.nav-link");
        await Assign<RoleModel>("Site Manager");
        await Click("Data Groups", "a.nav-link");
        await Assign<DataGroupModel>("North region");
        await Click("Save", "button.btn-success");

        await Hides("Confirm Password");
        var roles = await Client.GetAsync(new GetRolesByUser { Assigned = true, SelectedUserId = Wes });
        // Web Client was already assigned, so two roles are expected, sorted for the comparison.
        Assert.Equal(new[] { "Site Manager", "Web Client" }, roles.Results.Select(r => r.Name).Order());
        var groups = await Client.GetAsync(new GetDataGroupsByUser { Assigned = true, SelectedUserId = Wes });
        Assert.Equal("North region", Assert.Single(groups.Results).Name);
    }

    [Fact]
    public async Task Resetting_login_attempts_clears_the_count()
    {
        await Open<UsersModal>();
        await Shows("Lee Locked");

        // The reset may finish after the click returns, so the count is polled through Eventually.
        await RowAction("Lee Locked", "Reset Login Attempts");

        await Eventually(async () => (await Stored("locked@velvobex.test")).InvalidLoginAttempts == 0);
    }

    [Fact]
    public async Task A_confirmed_delete_removes_the_user()
    {
        await Open<UsersModal>();
        await Shows("Lee Locked");

        await RowAction("Lee Locked", "Delete");
        await Shows("This will be permanently deleted");
        await Click("Yes");

        await Hides("Lee Locked");
        Assert.Null(await Stored("locked@velvobex.test"));
    }

    [Fact]
    public async Task The_disabled_and_role_filters_narrow_the_list()
    {
        await SignIn("admin@velvobex.test", "admin");
        // Disables a user through the API before the list opens; the checks below expect it to be
        // Lee Locked.
        await Client.PostAsync(new Velvobex.Portal.ServiceModel.Domain.Authentication.Commands.DisableEnableUser { SelectedUserId = "18a05000-0000-4000-8000-000000000001", Disable = true });
        await Open<UsersModal>();
        await Shows("Wes Client");
        await Hides("Lee Locked");

        await Click("Disabled");
        await Shows("Lee Locked");
        await Hides("Wes Client");
        // Pressing Disabled again turns the filter off, and the enabled users come back.
        await Click("Disabled");
        await Shows("Wes Client");
        // The Administrator role filter keeps Ada Admin and drops Wes Client.
        await Click("Administrator");

        await Hides("Wes Client");
        await Shows("Ada Admin");
    }
}
