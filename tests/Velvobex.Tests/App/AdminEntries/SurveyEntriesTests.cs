/*
 * Sets up data and checks results through Client, while the admin lists and dialogs are driven
 * from the screen. Row menus go through RowAction and inputs through Change, and Change acts on
 * the last .modal-content. AddTemplate and ProductPicker let the template-dialog tests start only
 * once the Product lists have loaded, and they read the dialog's own product picker.
 */
using Bunit;
using Velvobex.Portal.Blazor.Components.Administration;
using Velvobex.Portal.Blazor.Modals.Administration.Surveys;
using Velvobex.Portal.Blazor.Shared.Components.Inputs;
using Velvobex.Portal.Blazor.Shared.Components.Menus;
using Velvobex.Portal.ServiceModel.Domain.Survey.Commands;
using Velvobex.Portal.ServiceModel.Domain.Survey.Queries;

namespace Velvobex.Tests.App.AdminEntries;

/// <summary>Administration / Surveys: Survey Templates, Survey Approval Templates and Home Items.</summary>
public class SurveyEntriesTests : AdminEntryContext
{
    /// <summary>
    /// Names of every template the server holds, read after the screen's actions.
    /// </summary>
    private async Task<IReadOnlyList<string>> TemplateNames() =>
        (await Client.GetAsync(new GetSurveyTemplates())).Results.Select(t => t.Name).ToList();

    [Fact]
    public async Task A_template_offers_its_design_and_is_cloned_and_deleted_from_its_menu()
    {
        // Signed in first, since the template is posted through Client before the list opens.
        await SignIn("admin@velvobex.test", "admin");
        await Client.PostAsync(new CreateUpdateSurveyTemplate { Id = Guid.NewGuid().ToString(), Name = "Fire doors", Description = "Door check", Product = "I" });
        await Open<SurveyTemplatesModal>();
        await Shows("Fire doors");
        Assert.Contains(Host.FindAll(".dropdown-item"), i => i.TextContent.Trim() == "Design");

        await RowAction("Fire doors", "Clone");
        await Shows("Clone Survey");
        // The new name goes into the first input of the clone dialog, the last .modal-content,
        // through an input event.
        await Act(() => Host.FindAll(".modal-content").Last().QuerySelector("input").InputAsync(new() { Value = "Fire doors 2" }));
        await Click("Save", "button.btn-success");
        await Shows("Fire doors 2");
        await RowAction("Fire doors 2", "Delete");
        await Click("Yes");

        await Hides("Fire doors 2");
        // StartsWith catches both names, so this proves the clone was deleted on the server and
        // the original kept.
        Assert.Equal(new[] { "Fire doors" }, (await TemplateNames()).Where(n => n.StartsWith("Fire doors")));
    }

    /// <summary>Opens the list and its Add dialog once the page's Product filter lists "I", as a user sees the filter's entries first.</summary>
    private async Task AddTemplate()
    {
        await Open<SurveyTemplatesModal>();
        await Shows("Add Survey Template");
        // FindComponent throws until the filter exists, so the retry covers both its arrival and
        // its items.
        await Host.WaitForAssertionAsync(() => Assert.Contains("I", Host.FindComponent<FilterButtonDropdownItems<string>>().Instance.Items), TimeSpan.FromSeconds(10));
        await Click("Add Survey Template");
    }

    /// <summary>
    /// Single throws unless exactly one picker inside the dialog has the field Product.
    /// </summary>
    private DynamicSelect<string> ProductPicker() =>
        Host.FindComponent<SurveyTemplateModal>().FindComponents<DynamicSelect<string>>().Single(s => s.Instance.FieldName == "Product").Instance;

    [Fact]
    public async Task The_template_dialog_offers_the_customers_products()
    {
        await AddTemplate();

        await Host.WaitForAssertionAsync(() => Assert.Contains("I", ProductPicker().Items), TimeSpan.FromSeconds(10));
    }

    [Fact]
    public async Task A_new_templates_location_autofill_typed_then_switched_off_is_not_saved()
    {
        await AddTemplate();
        await Host.WaitForAssertionAsync(() => Assert.Contains("I", ProductPicker().Items), TimeSpan.FromSeconds(10));
        await Change("input.form-control", 0, "Lift check");
        await Change("textarea", 0, "Monthly lift check");
        // Raises the picker's selection callback directly, inside InvokeAsync so it runs on the
        // renderer's dispatcher, instead of opening its drop-down.
        await Host.InvokeAsync(() => ProductPicker().OnSelectedItemChanged.InvokeAsync("I"));

        await Click("Template Properties", "a");
        await Change("#LocationAutofillEnabled", 0, true);
        await Change("input[placeholder='Enter auto fill key expression']", 0, "Site");
        // Autofill is switched on, given a key, then switched off again; the saved template must
        // then carry no LocationAutofill at all.
        await Change("#LocationAutofillEnabled", 0, false);
        await Click("Save", "button.btn-success");

        // The description leaving the markup shows that the dialog has closed.
        await Hides("Monthly lift check");
        var saved = (await Client.GetAsync(new GetSurveyTemplates())).Results.Single(t => t.Name == "Lift check");
        // Reads the one template by its id to reach its TemplateConfig.
        Assert.Null((await Client.GetAsync(new GetSurveyTemplate { SurveyTemplateId = saved.Id })).Item.TemplateConfig.LocationAutofill);
    }

    [Fact]
    public async Task The_approval_email_is_saved_as_the_approval_one_and_shown_again()
    {
        await Open<SurveyApprovalTemplatesModal>();
        await Shows("Subject");

        // Host.Find takes the first match, here the subject input and the body textarea.
        await Act(() => Host.Find("input.form-control").ChangeAsync(new() { Value = "Survey approved" }));
        await Act(() => Host.Find("textarea").ChangeAsync(new() { Value = "<p>Well done</p>" }));
        await Click("Save", "button.btn-success");

        await Hides("Subject");
        await Open<SurveyApprovalTemplatesModal>();
        // Reopening must show the saved body again once the form's load renders.
        await Host.WaitForAssertionAsync(() => Assert.Equal("<p>Well done</p>", Host.Find("textarea").GetAttribute("value")), TimeSpan.FromSeconds(10));
        Assert.Equal("Survey approved", (await Client.GetAsync(new GetSurveyApprovalTemplates { ForApproval = true })).Item.SurveyApprovalEmail.Subject);
        // The non-approval template's Subject stays null, so the save went to the approval
        // template only.
        Assert.Null((await Client.GetAsync(new GetSurveyApprovalTemplates { ForApproval = false })).Item.SurveyApprovalEmail.Subject);
    }

    [Fact]
    public async Task A_home_item_opens_with_its_action_and_takes_a_picked_icon()
    {
        await SignIn("admin@velvobex.test", "admin");
        await Client.PostAsync(new CreateUpdateHomeItem { Title = "Buildings", HelpText = "Open the buildings", Product = "I", ActionType = "Building.List();", Enabled = true });
        await Open<HomeItems>();
        await Shows("Open the buildings");

        await RowAction("Buildings", "Edit");
        await Shows("Building Editor");
        // The .icomoon element in the editor opens an icon picker as a further dialog; its first
        // .card is clicked once it renders.
        await Act(() => Host.FindAll(".modal-content").Last().QuerySelector(".icomoon").ClickAsync(new()));
        await Host.WaitForAssertionAsync(() => Assert.NotNull(Host.FindAll(".modal-content").Last().QuerySelector(".card")), TimeSpan.FromSeconds(10));
        await Act(() => Host.FindAll(".modal-content").Last().QuerySelector(".card").ClickAsync(new()));
        await Click("Save", ".modal-content button.btn-success");

        // Retried for up to ten seconds because the save reaches the server after the dialog acts;
        // Assert.Single needs exactly one home item, and its Icon must be 0xE900 after the first
        // card was clicked.
        await Host.WaitForAssertionAsync(async () =>
        {
            var item = Assert.Single((await Client.GetAsync(new GetHomeItems())).Results);
            Assert.Equal((ushort?)0xE900, item.Icon);
            Assert.Equal("Building.List();", item.Config.Function);
        }, TimeSpan.FromSeconds(10));
    }
}
