using Bunit;
using Velvobex.Portal.Blazor.Modals.Administration.Security;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Queries;

namespace Velvobex.Tests.App.Security;

/// <summary>Administration / Users: the list, creating, editing and disabling a user.</summary>
public class UsersTests : AdminModalContext
{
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
    public async Task A_new_user_is_saved_and_listed()
    {
        await Open<UsersModal>();
        await Click("Add User");
        await Shows("Confirm Password");

        await Fill("Email Address", "new@velvobex.test");
        await Fill("Full Name", "Nia New");
        await Fill("Password", "Secret12!");
        await Fill("Confirm Password", "Secret12!");
        await Click("Save", "button.btn-success");

        await Hides("Confirm Password");
        await Shows("Nia New");
        Assert.Equal("Nia New", (await Stored("new@velvobex.test"))?.FullName);
    }

    [Fact]
    public async Task A_new_user_without_a_password_is_refused_in_the_form()
    {
        await Open<UsersModal>();
        await Click("Add User");
        await Shows("Confirm Password");

        await Fill("Email Address", "nopass@velvobex.test");
        await Fill("Full Name", "No Pass");
        await Click("Save", "button.btn-success");

        await Shows("'Password' must not be empty.");
        Assert.Null(await Stored("nopass@velvobex.test"));
    }

    [Fact]
    public async Task An_edited_name_is_saved()
    {
        await Open<UsersModal>();
        await Shows("Wes Client");

        await Act(() => Row("Wes Client").DoubleClickAsync(new()));
        await Shows("Confirm Password");
        await Fill("Full Name", "Wes Renamed");
        await Click("Save", "button.btn-success");

        await Hides("Confirm Password");
        await Shows("Wes Renamed");
        Assert.NotNull(await Stored("webclient@velvobex.test") is { FullName: "Wes Renamed" } user ? user : null);
    }

    [Fact]
    public async Task A_disabled_user_leaves_the_list_of_enabled_users()
    {
        await Open<UsersModal>();
        await Shows("Wes Client");

        await Act(() => Row("Wes Client").QuerySelectorAll("span").First(a => a.TextContent.Trim() == "Disable").ClickAsync(new()));

        await Hides("Wes Client");
        Assert.NotNull((await Stored("webclient@velvobex.test")).Disabled);
    }
}
