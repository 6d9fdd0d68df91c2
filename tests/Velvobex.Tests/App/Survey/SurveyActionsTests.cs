using System.Text;
using Bunit;
using Velvobex.Portal.Blazor.Shared.Components.Inputs;
using EventSource = Velvobex.Portal.Blazor.Shared.Components.EventSource;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Commands;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Domain.Customer.Queries;
using Velvobex.Portal.ServiceModel.Domain.Report.Queries;
using Velvobex.Portal.ServiceModel.Domain.Survey.Queries;

namespace Velvobex.Tests.App.Survey;

/// <summary>The survey list's row actions: view, edit, the area filter, approvals and reassignment.</summary>
public class SurveyActionsTests : SurveyListContext
{
    private const string MillLane = "16a00000-0000-4000-8000-000000000603";

    [Fact]
    public async Task Two_edited_answers_are_saved_and_shown_in_the_viewer()
    {
        await OpenList();

        Row("S-1603").DoubleClick();
        Shows("Inspector name");
        Screen.Settle();
        Screen.Find(".modal-body input.form-control").Change("Ian Insight");
        Screen.Find(".modal-body textarea").Change("Checked twice");
        for (var i = 0; i < 50 && (await Client.GetAsync(new GetSurveyDetails { SurveyHeaderId = Guid.Parse(MillLane) }))
            .Item.Answers.Count(a => a.Value is "Ian Insight" or "Checked twice") < 2; i++)
            await Task.Delay(100);
        Screen.Find(".modal-header button.close").Click();

        Menu("S-1603", "View");
        Shows("value=\"Ian Insight\"");
        Shows("Checked twice");
    }

    [Fact]
    public async Task Choosing_an_area_leaves_only_its_buildings_to_choose()
    {
        await OpenList();
        Shows("Harbour Works");

        Click("North");

        Screen.WaitForAssertion(() => Assert.DoesNotContain("Harbour Works", Screen.Markup));
        Assert.Contains("Riverside House", Screen.Markup);
    }

    [Fact]
    public async Task A_search_term_finds_the_surveys_any_of_whose_fields_hold_it()
    {
        await OpenList();

        Screen.Find("input[placeholder='Type to filter...']").Input("Mill");

        Screen.WaitForAssertion(() => Assert.DoesNotContain("S-1601", Screen.Markup));
        Assert.Contains("S-1603", Assert.Single(Screen.FindAll("tbody tr")).TextContent);
    }

    [Fact]
    public async Task A_reassigned_and_reverted_survey_shows_its_new_owner_and_status()
    {
        await OpenList();

        Menu("S-1601", "Revert/Reassign");
        Shows("Mark Audit as Incomplete");
        Screen.FindAll(".modal-body .bootstrap-switch-label")[0].Click();
        Screen.FindAll(".modal-body .bootstrap-switch-label")[2].Click();
        var users = Screen.FindComponent<DynamicSelect<UserModel>>();
        // Neither the owner nor the users without the Insight role are offered (the first entry is the placeholder).
        Assert.Equal(new[] { "Isla Inspector" }, users.Instance.Items.Skip(1).Select(u => u.FullName));
        await Screen.InvokeAsync(() => users.Instance.OnSelectedItemChanged.InvokeAsync(users.Instance.Items.Last()));
        Click("Apply");

        Screen.WaitForAssertion(() => Assert.Contains("Isla Inspector", Row("S-1601").TextContent));
        Assert.Contains("Started on web", Row("S-1601").TextContent);
    }

    [Fact]
    public async Task With_approvals_on_a_survey_s_approvals_show_its_own_trail()
    {
        await SignIn("admin@velvobex.test", "admin");
        var customer = await Client.GetAsync(new GetCustomer());
        customer.Features.Survey.I.EnableSurveyApprovals = true;
        // The save the Customer Features dialog sends; the request requires a provision key and trial expiry.
        await Client.PostAsync(new UpdateCustomerRequest
        {
            Name = customer.Name, DomainName = customer.DomainName, Enabled = true, Features = customer.Features,
            ProvisionKey = customer.ProvisionKey ?? "SURVEYS", TrialExpiry = customer.TrialExpiry ?? DateTime.Today,
        });
        await OpenList();

        Shows("Awaiting approval");
        // Only the template with approval levels offers approvals.
        Assert.Contains("Revert/Reassign", Row("S-1601").TextContent);
        Menu("S-1602", "Approvals");

        Shows("Sent for review by Ian Insight");
        Assert.DoesNotContain("Completed by Ada Admin", Screen.Markup);
    }

    [Fact]
    public async Task The_template_s_report_renders_for_that_survey()
    {
        await OpenList();

        Menu("S-1001", "Fire door inspections");
        Screen.WaitForState(() => Screen.FindComponents<EventSource>().Count > 0);
        var stream = Screen.FindComponent<EventSource>();
        // The browser's event stream connects, and the viewer asks for the render on its channel.
        await Screen.InvokeAsync(() => stream.Instance.Connected.InvokeAsync(stream.Instance));

        var pdf = Encoding.Latin1.GetString(await Client.GetAsync(new GetRenderedReport { Id = stream.Instance.Url.Split("channel=")[1] }));
        Assert.Contains("(Fire door inspections)", pdf);
        Assert.Contains("(SelectedSurveyHeaderId: d0000000-0000-4000-8000-000000000001)", pdf);
    }
}
