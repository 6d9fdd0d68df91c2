using System.Collections.Specialized;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.Mvc.Testing.Handlers;
using ServiceStack;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Queries;
using Velvobex.Portal.ServiceModel.Domain.Configuration.Queries;
using Velvobex.Portal.ServiceModel.Domain.Customer.Queries;
using Velvobex.Portal.ServiceModel.Domain.Navigation.Queries;
using Velvobex.Portal.ServiceModel.Domain.Portal.Queries;
using Velvobex.Portal.ServiceModel.Domain.Projects.Commands;
using Velvobex.Portal.ServiceModel.Domain.Projects.Queries;
using Velvobex.Portal.ServiceModel.Domain.Translation.Commands;
using Velvobex.Portal.ServiceModel.Domain.Projects.Models;
using Velvobex.Portal.ServiceModel.Infrastructure;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Tests;

/// <summary>The stand-in API server in process, spoken to by the app's own JsonHttpClient.</summary>
public class PortalServerTests : IDisposable
{
    private readonly WebApplicationFactory<Program> _factory = new();

    public void Dispose() => _factory.Dispose();

    private JsonHttpClient Client() =>
        new("http://localhost/", "api", new CookieContainerHandler { InnerHandler = _factory.Server.CreateHandler() }, null);

    /// <summary>A client signed in as a seeded user (each one's password is its user name).</summary>
    private async Task<JsonHttpClient> SignedIn(string userName)
    {
        var client = Client();
        await client.PostAsync<Authenticate, AuthenticateResponse>("/auth/credentials", new Authenticate { UserName = userName + "@velvobex.test", Password = userName });
        return client;
    }

    private static async Task<WebServiceException> Refused(int status, Func<Task> call)
    {
        var error = await Assert.ThrowsAsync<WebServiceException>(call);
        Assert.Equal(status, error.StatusCode);
        return error;
    }

    [Fact]
    public async Task The_seeded_administrator_signs_in_and_is_the_current_user()
    {
        var client = await SignedIn("admin");

        var user = await client.GetAsync(new GetAuthenticatedUser());

        Assert.True(user.IsAuthenticated);
        Assert.Equal("admin@velvobex.test", user.UserName);
        Assert.Contains("GodMode", user.Roles);
    }

    [Fact]
    public async Task A_wrong_password_is_refused()
    {
        var client = Client();

        var error = await Refused(401, () => client.PostAsync<Authenticate, AuthenticateResponse>("/auth/credentials",
            new Authenticate { UserName = "admin@velvobex.test", Password = "wrong" }));

        Assert.Equal("Invalid UserName or Password", error.Message);
        Assert.False((await client.GetAsync(new GetAuthenticatedUser())).IsAuthenticated);
    }

    [Fact]
    public async Task Signing_out_ends_the_session()
    {
        var client = await SignedIn("admin");

        await client.PostAsync(new Authenticate { provider = "logout" });

        Assert.False((await client.GetAsync(new GetAuthenticatedUser())).IsAuthenticated);
    }

    [Fact]
    public async Task The_startup_requests_are_answered_anonymously_from_the_seed()
    {
        var client = Client();

        Assert.Contains((await client.GetAsync(new GetTranslations())).Results, t => t.Key == "NavHeader_SignIn");
        Assert.Equal("Velvobex Demo", (await client.GetAsync(new GetCustomer())).Name);
        Assert.NotNull(await client.GetAsync(new GetConfiguration()));
        var menu = await client.GetAsync(new GetUserNavigation());
        Assert.Contains(menu.NavigationItems, n => n.IsSubMenu && n.Children.Any(c => menu.ContentItems.Any(i => i.Id == c.ContentId)));
    }

    [Fact]
    public async Task A_new_translation_key_is_added_once()
    {
        var client = Client();

        await client.PostAsync(new CreateTranslationCommand { Key = "Test_Hello", Value = "Hello" });
        await client.PostAsync(new CreateTranslationCommand { Key = "Test_Hello", Value = "Hello again" });

        Assert.Equal("Hello", Assert.Single((await client.GetAsync(new GetTranslations())).Results, t => t.Key == "Test_Hello").Value);
    }

    [Fact]
    public async Task A_created_project_is_returned_by_the_project_query()
    {
        var client = await SignedIn("admin");

        await client.PostAsync(new CreateUpdateProject { Id = "p1", Name = "North", Code = "N1" });
        await client.PostAsync(new CreateUpdateProject { Id = "p2", Name = "South", Code = "S1" });

        var found = await client.GetAsync<QueryList<ProjectsModel>>(new GetProjects { IsPinning = false }, new NameValueCollection { ["NameContains"] = "nor" });
        Assert.Equal("N1", Assert.Single(found.Results).Code);
        Assert.Equal(1, found.Total);
    }

    [Fact]
    public async Task A_deleted_project_is_gone()
    {
        var client = await SignedIn("admin");
        await client.PostAsync(new CreateUpdateProject { Id = "p1", Name = "North", Code = "N1" });

        await client.PostAsync(new DeleteProject { ProjectId = "p1" });

        Assert.Empty((await client.GetAsync(new GetProjects())).Results);
    }

    [Fact]
    public async Task A_request_without_a_session_gets_401()
    {
        await Refused(401, () => Client().GetAsync(new GetProjects()));
    }

    [Fact]
    public async Task A_user_without_the_needed_role_gets_403()
    {
        var client = await SignedIn("webclient");

        await Refused(403, () => client.PostAsync(new CreateUpdateProject { Id = "p1", Name = "North", Code = "N1" }));
    }

    [Fact]
    public async Task A_request_failing_its_validator_gets_400_naming_the_field()
    {
        var client = await SignedIn("admin");

        var error = await Refused(400, () => client.PostAsync(new CreateUpdateProject { Id = "p1", Code = "N1" }));

        Assert.Equal("Name", Assert.Single(error.ToResponseStatus().Errors).FieldName);
    }

    [Fact]
    public async Task A_request_no_rule_answers_gets_501_naming_it()
    {
        var client = await SignedIn("admin");

        var error = await Refused(501, () => client.GetAsync(new GetBuildingsCountByProject { ProjectId = "p1" }));

        Assert.Contains(nameof(GetBuildingsCountByProject), error.Message);
    }

    [Fact]
    public async Task The_legacy_site_page_names_the_path_asked_for()
    {
        var page = await _factory.CreateClient().GetStringAsync("/v1/reports/list");

        Assert.Contains("/reports/list", page);
    }
}
