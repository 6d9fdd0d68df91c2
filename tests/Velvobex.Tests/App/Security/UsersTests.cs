using Bunit;
using Velvobex.Portal.Blazor.Modals.Administration.Security;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Queries;

namespace Velvobex.Tests.App.Security;

/// <summary>Administration / Users: the list, creating, editing and disabling a user.</summary>
public class UsersTests : AdminModalContext
{
    private void Fill(string placeholder, string value) => Host.Find($"input[placeholder='{placeholder}']").Change(value);

    private async Task<UserModel> Stored(string email) =>
        (await Client.GetAsync(new GetUsers())).Results.SingleOrDefault(u => u.EmailAddress == email);

    [Fact]
    public async Task The_list_shows_the_customer_s_users()
    {
        await Open<UsersModal>();

        Shows("Wes Client");
        Shows("Ada Admin");
    }

    [Fact]
    public async Task A_new_user_is_saved_and_listed()
    {
        await Open<UsersModal>();
        Click("Add User");
        Shows("Confirm Password");

        Fill("Email Address", "new@velvobex.test");
        Fill("Full Name", "Nia New");
        Fill("Password", "Secret12!");
        Fill("Confirm Password", "Secret12!");
        Click("Save", "button.btn-success");

        Host.WaitForAssertion(() => Assert.DoesNotContain("Confirm Password", Host.Markup), TimeSpan.FromSeconds(10));
        Shows("Nia New");
        Assert.Equal("Nia New", (await Stored("new@velvobex.test"))?.FullName);
    }

    [Fact]
    public async Task A_new_user_without_a_password_is_refused_in_the_form()
    {
        await Open<UsersModal>();
        Click("Add User");
        Shows("Confirm Password");

        Fill("Email Address", "nopass@velvobex.test");
        Fill("Full Name", "No Pass");
        Click("Save", "button.btn-success");

        Shows("'Password' must not be empty.");
        Assert.Null(await Stored("nopass@velvobex.test"));
    }
}
