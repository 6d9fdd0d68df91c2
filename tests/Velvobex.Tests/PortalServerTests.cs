/*
 * Runs the PortalServer program in memory through WebApplicationFactory and talks to it with the
 * app's JsonHttpClient. The tests cover sign-in and sessions, startup data served anonymously,
 * role and validation refusals, how commands are stored and queried, uploads, the event stream and
 * the legacy page. Each client wraps the test server's handler in a CookieContainerHandler, which
 * keeps the session cookie across one client's calls. A SignedIn client therefore stays
 * authenticated, while a fresh Client() is anonymous. Refused asserts that a call throws
 * WebServiceException with the expected status and returns the exception for further checks.
 */
using System.Collections.Specialized;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.Mvc.Testing.Handlers;
using ServiceStack;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Commands;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Queries;
using Velvobex.Portal.ServiceModel.Domain.Billing.Commands;
using Velvobex.Portal.ServiceModel.Domain.Billing.Models;
using Velvobex.Portal.ServiceModel.Domain.Billing.Queries;
using Velvobex.Portal.ServiceModel.Domain.Customer.Commands;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Commands;
using Velvobex.Portal.ServiceModel.Domain.DocumentStorage.Commands;
using Velvobex.Portal.ServiceModel.Domain.DocumentStorage.Queries;
using Velvobex.Portal.ServiceModel.Domain.Icon.Commands;
using Velvobex.Portal.ServiceModel.Domain.Icon.Queries;
using Velvobex.Portal.ServiceModel.Domain.Navigation.Commands;
using Velvobex.Portal.ServiceModel.Domain.Scheduling.Commands;
using Velvobex.Portal.ServiceModel.Domain.Scheduling.Queries;
using Velvobex.Portal.ServiceModel.Domain.Survey.Commands;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;
using Velvobex.Portal.ServiceModel.Domain.Survey.Queries;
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
using Velvobex.Portal.ServiceModel.Types.Scheduling;
using Velvobex.PortalServer;

namespace Velvobex.Tests;

/// <summary>The stand-in API server in process, spoken to by the app's own JsonHttpClient.</summary>
public class PortalServerTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance of the class for each test, so each test starts its own server.
    /// </summary>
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
        // The failed attempt must leave no session on this client.
        Assert.False((await client.GetAsync(new GetAuthenticatedUser())).IsAuthenticated);
    }

    [Fact]
    public async Task Signing_out_ends_the_session()
    {
        var client = await SignedIn("admin");

        // Signing out is an Authenticate request whose provider is "logout".
        await client.PostAsync(new Authenticate { provider = "logout" });

        Assert.False((await client.GetAsync(new GetAuthenticatedUser())).IsAuthenticated);
    }

    [Fact]
    public async Task The_startup_requests_are_answered_anonymously_from_the_seed()
    {
        var client = Client();

        // Translations, the customer, configuration and navigation are all read without signing
        // in.
        Assert.Contains((await client.GetAsync(new GetTranslations())).Results, t => t.Key == "NavHeader_SignIn");
        Assert.Equal("Velvobex Demo", (await client.GetAsync(new GetCustomer())).Name);
        Assert.NotNull(await client.GetAsync(new GetConfiguration()));
        var menu = await client.GetAsync(new GetUserNavigation());
        // At least one submenu must link a child to a content item returned in the same response.
        Assert.Contains(menu.NavigationItems, n => n.IsSubMenu && n.Children.Any(c => menu.ContentItems.Any(i => i.Id == c.ContentId)));
    }

    [Fact]
    public async Task A_new_translation_key_is_added_once()
    {
        var client = Client();

        await client.PostAsync(new CreateTranslationCommand { Key = "Test_Hello", Value = "Hello" });
        // The second create with the same key is ignored, so the first value stays.
        await client.PostAsync(new CreateTranslationCommand { Key = "Test_Hello", Value = "Hello again" });

        Assert.Equal("Hello", Assert.Single((await client.GetAsync(new GetTranslations())).Results, t => t.Key == "Test_Hello").Value);
    }

    [Fact]
    public async Task A_created_project_is_returned_by_the_project_query()
    {
        var client = await SignedIn("admin");

        await client.PostAsync(new CreateUpdateProject { Id = "p1", Name = "North", Code = "N1" });
        await client.PostAsync(new CreateUpdateProject { Id = "p2", Name = "South", Code = "S1" });

        // NameContains is sent as an extra query argument. "nor" matches North regardless of case,
        // and Total counts the matches.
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

        Assert.DoesNotContain((await client.GetAsync(new GetProjects())).Results, p => p.Id == "p1");
    }

    [Fact]
    public async Task A_request_without_a_session_gets_401()
    {
        await Refused(401, () => Client().GetAsync(new GetProjects()));
    }

    [Fact]
    public async Task A_user_without_the_needed_role_gets_403()
    {
        // The seeded webclient user may sign in but does not hold the role that creating a project
        // requires.
        var client = await SignedIn("webclient");

        await Refused(403, () => client.PostAsync(new CreateUpdateProject { Id = "p1", Name = "North", Code = "N1" }));
    }

    [Fact]
    public async Task A_request_failing_its_validator_gets_400_naming_the_field()
    {
        var client = await SignedIn("admin");

        // Name is left out, so the validator reports that single field.
        var error = await Refused(400, () => client.PostAsync(new CreateUpdateProject { Id = "p1", Code = "N1" }));

        Assert.Equal("Name", Assert.Single(error.ToResponseStatus().Errors).FieldName);
    }

    [Fact]
    public async Task A_request_no_rule_answers_gets_501_naming_it()
    {
        var client = await SignedIn("admin");

        // No handler exists for this request type, and the 501 message names the type.
        var error = await Refused(501, () => client.GetAsync(new GetBuildingsCountByProject { ProjectId = "p1" }));

        Assert.Contains(nameof(GetBuildingsCountByProject), error.Message);
    }

    [Fact]
    public async Task A_declared_check_refuses_an_empty_or_too_long_value_naming_the_field()
    {
        var client = await SignedIn("admin");

        var empty = await Refused(400, () => client.PostAsync(new CreateUpdateSchedule { Id = "s1", Description = "No code" }));
        // A 257-character name goes past the declared maximum length.
        var tooLong = await Refused(400, () => client.PostAsync(new CreateUpdateDataGroup { Id = "g1", Name = new string('n', 257) }));

        // The exception's message is that of the first field error.
        Assert.Equal(("Code", "'Code' must not be empty."), (empty.ToResponseStatus().Errors[0].FieldName, empty.Message));
        Assert.Equal("Name", Assert.Single(tooLong.ToResponseStatus().Errors).FieldName);
    }

    [Fact]
    public async Task A_delete_finds_the_key_the_request_names_in_its_own_way()
    {
        var client = await SignedIn("admin");
        await client.PostAsync(new CreateCustomIcon { Id = "i1", Name = "Pump", Code = "pump", Picture = "<svg/>" });

        // The delete request names its key IconId, while the stored icon's key is Id.
        await client.PostAsync(new DeleteCustomIcon { IconId = "i1" });

        Assert.DoesNotContain((await client.GetAsync(new GetCustomIcons())).Results, i => i.Id == "i1");
    }

    [Fact]
    public async Task A_model_without_a_key_is_the_customer_s_one_record_saved_whole()
    {
        var client = await SignedIn("admin");

        await client.PostAsync(new UpdateSecurityConfiguration { UseAdvancedSecurity = true, MinRequiredPasswordLength = 12 });
        // The second save replaces the record whole: both fields come from it, not a mix of the
        // two saves.
        await client.PostAsync(new UpdateSecurityConfiguration { UseAdvancedSecurity = false, MinRequiredPasswordLength = 10 });

        var saved = await client.GetAsync(new Velvobex.Portal.ServiceModel.Domain.Customer.Queries.GetSecurityConfiguration());
        Assert.Equal((false, 10), (saved.UseAdvancedSecurity, saved.MinRequiredPasswordLength));
    }

    [Fact]
    public async Task An_update_writes_only_what_the_request_sets_and_an_update_without_a_model_changes_its_entity()
    {
        var client = await SignedIn("admin");
        var customer = await client.GetAsync(new GetCustomer());

        // The request sets neither Enabled nor Features, so the check below shows both keep their
        // stored values.
        await client.PostAsync(new CreateUpdateCustomerRequest { Id = customer.CustomerId, Name = customer.Name, Town = "York", County = "Yorkshire", PostCode = "YO1", Country = "UK" });
        await client.PostAsync(new CreateUpdateSchedule { Id = "s1", Code = "S1", Status = ScheduleStatus.Suspended });
        // UpdateScheduleStatus carries only a key and a status, yet it changes the stored
        // schedule.
        await client.PostAsync(new UpdateScheduleStatus { ScheduleId = "s1", Status = ScheduleStatus.Active });

        var saved = await client.GetAsync(new GetCustomer());
        Assert.Equal(("York", true, true), (saved.Town, saved.Enabled, saved.Features.InsightEnabled));
        Assert.Equal(ScheduleStatus.Active, (await client.GetAsync(new GetScheduleById { Id = "s1" })).Item.Status);
    }

    [Fact]
    public async Task A_wrapped_record_is_stored_as_it_is()
    {
        var client = await SignedIn("admin");

        await client.PostAsync(new UpdateBillingConfiguration { model = new BillingConfigurationModel { Id = "b1", Name = "Annual", Notes = "first" } });
        // The second save leaves Notes out, and the stored record ends with Notes null, so nothing
        // is merged from the first save.
        await client.PostAsync(new UpdateBillingConfiguration { model = new BillingConfigurationModel { Id = "b1", Name = "Annual" } });

        var stored = Assert.Single((await client.GetAsync(new GetBillingConfigurations())).Results, c => c.Id == "b1");
        Assert.Equal(("Annual", null), (stored.Name, stored.Notes));
    }

    [Fact]
    public async Task An_upload_is_kept_as_bytes_and_served_as_a_file()
    {
        var client = await SignedIn("admin");
        // A few bytes starting like a PNG header are enough for ContentType to report image/png.
        var png = new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 1, 2, 3 };

        await client.PostAsync(new CreateDocument { DocumentId = "d1", Name = "Plan", FileName = "plan.png", Document = png });

        Assert.Equal(png, (await client.GetAsync(new GetDocument { DocumentId = "d1" })).Value);
        // The listing must not show the byte array's type name in place of its content.
        Assert.DoesNotContain((await client.GetAsync(new GetDocuments())).Results, d => d.Document == "System.Byte[]");
        Assert.Equal("image/png", Velvobex.PortalServer.Api.ContentType(png));
    }

    [Fact]
    public async Task A_model_without_a_parameterless_constructor_is_built_from_the_stored_models()
    {
        var client = await SignedIn("admin");
        var header = Guid.NewGuid();
        // The answer is posted for a new random header, and the details are then built from the
        // stored answers alone.
        await client.PostAsync(new UpdateSurveyAnswer { Answer = new SurveyAnswerModel { Id = "a1", SurveyHeaderId = header.ToString(), Value = "42" } });

        var survey = (await client.GetAsync(new GetSurveyDetails { SurveyHeaderId = header })).Item;

        Assert.Equal("42", Assert.Single(survey.Answers).Value);
    }

    [Fact]
    public async Task Search_terms_of_an_Or_query_widen_while_own_filters_narrow()
    {
        var client = await SignedIn("admin");
        await client.PostAsync(new CreateUpdateProject { Id = "p1", Name = "North", Code = "N1", IsPinning = true });
        await client.PostAsync(new CreateUpdateProject { Id = "p2", Name = "South", Code = "S1" });

        // Each search term adds matches: S-1001 through its name and S-1002 through its number.
        var headers = await client.GetAsync<QueryList<SurveyHeadersModel>>(new GetSurveyHeaders(), new NameValueCollection { ["NameContains"] = "fire", ["SurveyNumberContains"] = "1002" });
        // PinningFilter narrows the projects, so only the pinned p1 remains.
        var pinning = await client.GetAsync(new GetProjects { PinningFilter = "Enabled" });

        Assert.Equal(new[] { "S-1001", "S-1002" }, headers.Results.Select(h => h.SurveyNumber).Order());
        Assert.Contains(pinning.Results, p => p.Id == "p1");
        Assert.DoesNotContain(pinning.Results, p => p.Id == "p2");
    }

    [Fact]
    public async Task A_model_declaring_its_own_Id_is_stored_and_listed()
    {
        var client = await SignedIn("admin");

        // This model carries its own TranslationId, and the stored record must still come back in
        // the listing.
        await client.PostAsync(new CreateUpdateCustomerTranslationCommand { TranslationId = "t1", Key = "Home_Title", Value = "Welcome" });

        Assert.Contains((await client.GetAsync(new GetCustomerTranslations())).Results, t => t.Value == "Welcome");
    }

    [Fact]
    public async Task A_message_published_to_a_channel_reaches_its_listener_only()
    {
        var http = _factory.CreateClient();
        // Subscribing opens the stream, and the first line must be the channel's onConnect event.
        using var stream = await http.GetStreamAsync("/api/event-stream?channel=Updates");
        using var reader = new StreamReader(stream);
        Assert.StartsWith("data: Updates@cmd.onConnect", await reader.ReadLineAsync());

        // Publishing goes straight through the server's Store. The "Other" message must not reach
        // this listener.
        var events = _factory.Services.GetService(typeof(Store)) is Store store ? store.Events : null;
        events.Publish("Other", "not for this listener");
        events.Publish("Updates", "step 1");

        // This read consumes the blank line that ends the connect event. If "Other" had been
        // delivered, the next line would be its data instead of "step 1".
        await reader.ReadLineAsync();
        Assert.Equal("data: Updates@cmd.String \"step 1\"", await reader.ReadLineAsync());
    }

    [Fact]
    public async Task The_legacy_site_page_names_the_path_asked_for()
    {
        // The legacy page answers any path under /v1 and echoes the remainder in its content.
        var page = await _factory.CreateClient().GetStringAsync("/v1/reports/list");

        Assert.Contains("/reports/list", page);
    }
}
