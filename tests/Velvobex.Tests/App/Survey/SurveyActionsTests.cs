/*
 * Exercises the survey list's row actions end to end on the screen that OpenList builds. UI clicks
 * are mixed with direct API calls through Client, used to switch on customer features, save a
 * template or read back what the UI stored. Tests that need a feature call Features before
 * OpenList, so the list renders with the feature already on. Features signs in as the
 * administrator, lets the caller change the survey config on the fetched customer, and posts the
 * whole customer back.
 */
using System.Text;
using Bunit;
using Bunit.TestDoubles;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Velvobex.Portal.Blazor.Shared.Components.Inputs;
using EventSource = Velvobex.Portal.Blazor.Shared.Components.EventSource;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Commands;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Domain.Customer.Models;
using Velvobex.Portal.ServiceModel.Domain.Customer.Queries;
using Velvobex.Portal.ServiceModel.Domain.Report.Queries;
using Velvobex.Portal.ServiceModel.Domain.Survey.Commands;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;
using Velvobex.Portal.ServiceModel.Domain.Survey.Queries;

namespace Velvobex.Tests.App.Survey;

/// <summary>The survey list's row actions: view, edit, the area filter, approvals and reassignment.</summary>
public class SurveyActionsTests : SurveyListContext
{
    /// <summary>
    /// Header id used to read back the saved answers of S-1603, the survey this file's edit test
    /// changes.
    /// </summary>
    private const string MillLane = "16a00000-0000-4000-8000-000000000603";
    /// <summary>
    /// Header id read back in the approval-comment test, which edits S-1601.
    /// </summary>
    private const string Riverside = "16a00000-0000-4000-8000-000000000601";

    /// <summary>Ticks survey features as the Customer Features dialog saves them; the request requires a provision key and trial expiry.</summary>
    private async Task Features(Action<SurveyConfig> tick)
    {
        await SignIn("admin@velvobex.test", "admin");
        var customer = await Client.GetAsync(new GetCustomer());
        // The callback edits the config object in place, so the same Features instance is posted
        // below with the change in it.
        tick(customer.Features.Survey.I);
        await Client.PostAsync(new UpdateCustomerRequest
        {
            Name = customer.Name, DomainName = customer.DomainName, Enabled = true, Features = customer.Features,
            ProvisionKey = customer.ProvisionKey ?? "SURVEYS", TrialExpiry = customer.TrialExpiry ?? DateTime.Today,
        });
    }

    [Fact]
    public async Task Two_edited_answers_are_saved_and_shown_in_the_viewer()
    {
        await OpenList();

        // Double-clicking a row opens the survey in its editor dialog.
        Row("S-1603").DoubleClick();
        Shows("Inspector name");
        Screen.Settle();
        Screen.Find(".modal-body input.form-control").Change("Ian Insight");
        Screen.Find(".modal-body textarea").Change("Checked twice");
        Screen.Find(".modal-body input[type=date]").Change("2025-11-03");
        // Polls the server up to 50 times, 100 ms apart (about five seconds), until three answers
        // carry the new values: the two texts and a date in 2025. The edits reach the server some
        // time after the changes, so closing the dialog sooner could race them.
        for (var i = 0; i < 50 && (await Client.GetAsync(new GetSurveyDetails { SurveyHeaderId = Guid.Parse(MillLane) }))
            .Item.Answers.Count(a => a.Value is "Ian Insight" or "Checked twice" || a.Value_DateTimeOffset?.Year == 2025) < 3; i++)
            await Task.Delay(100);
        Screen.Find(".modal-header button.close").Click();
        // The list counts the answers given.
        Screen.WaitForAssertion(() => Assert.Contains("3 / 5", Row("S-1603").TextContent));

        // In the viewer, a text answer shows as an input's value attribute, which is why the check
        // looks for the attribute form.
        Menu("S-1603", "View");
        Shows("value=\"Ian Insight\"");
        Shows("Checked twice");
        Shows("2025");
    }

    [Fact]
    public async Task Choosing_an_area_leaves_only_its_buildings_to_choose()
    {
        await OpenList();
        Shows("Harbour Works");

        // North is an area; choosing it narrows the building choices to that area's buildings.
        Click("North");

        Screen.WaitForAssertion(() => Assert.DoesNotContain("Harbour Works", Screen.Markup));
        Assert.Contains("Riverside House", Screen.Markup);
    }

    [Fact]
    public async Task A_search_term_finds_the_surveys_any_of_whose_fields_hold_it()
    {
        await OpenList();

        // Input fires the input event rather than change, so the filter applies as the term is
        // typed.
        Screen.Find("input[placeholder='Type to filter...']").Input("Mill");

        Screen.WaitForAssertion(() => Assert.DoesNotContain("S-1601", Screen.Markup));
        // Exactly one body row may remain, and it must be the Mill Lane survey.
        Assert.Contains("S-1603", Assert.Single(Screen.FindAll("tbody tr")).TextContent);
    }

    [Fact]
    public async Task A_reassigned_and_reverted_survey_shows_its_new_owner_and_status()
    {
        await OpenList();

        Menu("S-1601", "Revert/Reassign");
        Shows("Mark Audit as Incomplete");
        // The first switch is the "Mark Audit as Incomplete" option that the dialog has just
        // shown.
        Screen.FindAll(".modal-body .bootstrap-switch-label")[0].Click();
        // The user picker is read as a component so its item list can be compared directly.
        var users = Screen.FindComponent<DynamicSelect<UserModel>>();
        // Neither the owner nor the users without the Insight role are offered (the first entry is the placeholder).
        Assert.Equal(new[] { "Isla Inspector", "Amy Approver" }, users.Instance.Items.Skip(1).Select(u => u.FullName));
        // Sent to a mobile device (which also marks it incomplete), only users with an authorised device are offered.
        Screen.FindAll(".modal-body .bootstrap-switch-label")[1].Click();
        Screen.WaitForAssertion(() => Assert.Equal(new[] { "Amy Approver" }, users.Instance.Items.Skip(1).Select(u => u.FullName)));
        // Picks the last item, Amy Approver, by invoking the selection callback rather than
        // clicking in the DOM.
        await Screen.InvokeAsync(() => users.Instance.OnSelectedItemChanged.InvokeAsync(users.Instance.Items.Last()));
        Click("Apply");

        Screen.WaitForAssertion(() => Assert.Contains("Amy Approver", Row("S-1601").TextContent));
        Assert.Contains("Started on device", Row("S-1601").TextContent);
    }

    [Fact]
    public async Task With_approvals_on_a_survey_s_approvals_show_its_own_trail()
    {
        // Approvals are switched on before the list renders, so the approval statuses and menu
        // entries appear.
        await Features(f => f.EnableSurveyApprovals = true);
        await OpenList();

        Shows("Awaiting approval");
        // Only the template with approval levels offers approvals.
        Assert.Contains("Revert/Reassign", Row("S-1601").TextContent);
        Menu("S-1602", "Approvals");

        Shows("Sent for review by Ian Insight");
        // The trail shown belongs to S-1602 alone; another survey's completion entry must not leak
        // into it.
        Assert.DoesNotContain("Completed by Ada Admin", Screen.Markup);
    }

    [Fact]
    public async Task The_approver_approves_one_survey_and_rejects_another_with_comments()
    {
        await Features(f => f.EnableSurveyApprovals = true);
        // Only a user who holds the role of the level a survey waits at may approve it.
        await SignIn("insight@velvobex.test", "insight");
        Assert.False((await Client.GetAsync(new GetSurveyHeader { Id = "16a00000-0000-4000-8000-000000000602" })).Item.CanApprove);
        await OpenList("approver@velvobex.test", "approver");
        var nav = (BunitNavigationManager)Services.GetRequiredService<NavigationManager>();

        // The same steps approve one survey and reject the other, each with its own comment.
        foreach (var (survey, action, comment) in new[] { ("S-1602", "Approve", "All clear"), ("S-1604", "Reject", "Photos missing") })
        {
            Menu(survey, "View");
            Click(action);
            Screen.WaitForElement(".modal-body textarea").Change(comment);
            // The history length is taken before confirming, so the wait below detects the
            // navigation back to the list.
            var returns = nav.History.Count;
            // The action's label appears twice, in the viewer and in the confirm dialog, so the
            // second click is limited to footer buttons.
            Click(action, ".modal-footer button");
            // Done, the viewer returns to the list (closing).
            Screen.WaitForAssertion(() => Assert.True(nav.History.Count > returns));
        }

        // A rejected survey goes back to "Not submitted".
        Screen.WaitForAssertion(() => Assert.Contains("Not submitted", Row("S-1604").TextContent));
        Assert.Contains("Approved", Row("S-1602").TextContent);
        Menu("S-1604", "Approvals");
        Shows("Rejected by Amy Approver: Photos missing");
        Click("Close", ".modal-footer button");
        Menu("S-1602", "Approvals");
        Shows("Approved (Level 1) by Amy Approver: All clear");
    }

    [Fact]
    public async Task An_approval_comment_added_to_an_answer_is_listed_on_reopening()
    {
        // Answer details need both the customer feature and the template's own flag, so both are
        // saved before the list opens.
        await Features(f => f.EnableAnswerDetails = true);
        // The save of the template's "Show Answer Details" in its dialog.
        await Client.PostAsync(new CreateUpdateSurveyTemplate
        {
            Id = "16a00000-0000-4000-8000-000000000302", Name = "Plant room check", Description = "Weekly", Product = "I",
            TemplateConfig = new TemplateConfig { SurveyConfig = new TemplateSurveyConfig { EnableAnswerDetails = true } },
        });
        await OpenList();

        // Opens the answer's menu by clicking the button that holds the bars icon, then picks its
        // comments entry.
        void Comments()
        {
            Screen.WaitForElement(".modal-body button .fa-bars").ParentElement.Click();
            Click("Approval Comments", "a");
        }
        // The comments box must hold exactly one "author: text" line. Reopening must therefore
        // neither lose the comment nor list it twice.
        void Listed() => Screen.WaitForAssertion(() => Assert.Equal("Ada Admin: Recheck the reading\n", Screen.Find("textarea[rows='12']").GetAttribute("value")));

        Row("S-1601").DoubleClick();
        Comments();
        Screen.Find("input[placeholder='Add Comment...']").Change("Recheck the reading");
        Click("Add Comment");
        Listed();
        Click("Close", ".modal-footer button");
        Screen.Find(".modal-header button.close").Click();

        Menu("S-1601", "View");
        Comments();
        Listed();
        var answer = (await Client.GetAsync(new GetSurveyDetails { SurveyHeaderId = Guid.Parse(Riverside) })).Item.Answers.First(a => a.Label == "Inspector name");
        // The approval comment is kept apart from the answer's Notes, which stay null.
        Assert.Null(answer.Notes);
    }

    [Fact]
    public async Task The_template_s_report_renders_for_that_survey()
    {
        await OpenList();

        Menu("S-1001", "Fire door inspections");
        // The report viewer renders its EventSource only after it opens, so the test waits for it
        // before looking it up.
        Screen.WaitForState(() => Screen.FindComponents<EventSource>().Count > 0);
        var stream = Screen.FindComponent<EventSource>();
        // The browser's event stream connects, and the viewer asks for the render on its channel.
        await Screen.InvokeAsync(() => stream.Instance.Connected.InvokeAsync(stream.Instance));

        // The channel id is taken from the stream URL's "channel=" query. Latin-1 maps each byte
        // to one character, so the binary PDF decodes without loss and its text can be searched.
        var pdf = Encoding.Latin1.GetString(await Client.GetAsync(new GetRenderedReport { Id = stream.Instance.Url.Split("channel=")[1] }));
        Assert.Contains("(Fire door inspections)", pdf);
        // PDF literal strings sit in parentheses, so these checks match the report's title and the
        // selected header id that was passed to the report.
        Assert.Contains("(SelectedSurveyHeaderId: d0000000-0000-4000-8000-000000000001)", pdf);
    }
}
