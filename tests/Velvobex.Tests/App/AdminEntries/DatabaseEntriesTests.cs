/*
 * Works through three database admin entries and checks each change with the server's own queries.
 * A switch in the tables list sets EnableIntegration on its table, and an edited content item
 * stores its name, editor text and roles. A document chosen for a document content is stored in
 * its definition and shown again, and the upgrade refuses an empty code before it runs the pending
 * scripts.
 */
using Bunit;
using Velvobex.Portal.Blazor.Modals.Administration.Database;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Queries;
using Velvobex.Portal.ServiceModel.Domain.Content.Queries;
using Velvobex.Portal.ServiceModel.Domain.Database.Queries;

namespace Velvobex.Tests.App.AdminEntries;

/// <summary>Administration / Database: Tables, Contents and Database Update.</summary>
public class DatabaseEntriesTests : AdminEntryContext
{
    [Fact]
    public async Task A_table_switch_is_kept_on_its_table_and_the_list_offers_no_save()
    {
        await Open<TablesModal>();
        await Shows("Sites and their buildings");
        // The list footer must offer no Save button, so the change below has to be stored by the
        // switch click itself.
        Assert.DoesNotContain(Host.FindAll(".modal-footer button"), b => b.TextContent.Trim() == "Save");

        // Clicks the last switch label in the Buildings row; the check then polls GetTables until
        // Buildings reports EnableIntegration.
        await Act(() => Host.FindAll("tr").First(r => r.TextContent.Contains("Buildings")).QuerySelectorAll(".bootstrap-switch-label").Last().ClickAsync(new()));

        await Host.WaitForAssertionAsync(async () => Assert.True((await Client.GetAsync(new GetTables())).Results.Single(t => t.Name == "Buildings").EnableIntegration), Wait);
    }

    [Fact]
    public async Task A_content_item_saves_its_editor_values_and_roles()
    {
        const string id = "14a00000-0000-4000-8000-000000000031";
        await Open<ContentsModal>();
        await Shows("Opening hours");

        await RowAction("Opening hours", "Edit");
        // Waiting on this text makes sure the dialog has loaded, with no items assigned, before
        // its inputs change.
        await Shows("Showing 0 assigned Items");
        await Change("input.form-control[type=text]", 0, "Opening times");
        await Change("textarea", 0, "<p>Mon-Sat 8-6</p>");
        // Move all shifts every role to the assigned side, which is why the unassigned query below
        // must come back empty.
        await Act(() => Host.Find("button[title='Move all']").ClickAsync(new()));
        await Click("Save Changes");

        await Hides("Save Changes");
        var content = (await Client.GetAsync(new GetContentById { ContentId = id })).Item;
        Assert.Equal("Opening times", content.Name);
        Assert.Contains("Mon-Sat", content.Definition);
        Assert.Contains((await Client.GetAsync(new GetRolesByContent { SelectedContentId = id, Assigned = true })).Results, r => r.Name == "Site Manager");
        Assert.Empty((await Client.GetAsync(new GetRolesByContent { SelectedContentId = id, Assigned = false })).Results);
    }

    [Fact]
    public async Task A_document_picked_for_a_document_content_is_saved_and_shown_on_reopening()
    {
        await Open<ContentsModal>();
        await Shows("Fire policy");

        await RowAction("Fire policy", "Edit");
        await Shows("Site induction");
        // The select is changed to the option's value attribute, not to its text.
        await Change("select", 0, Host.FindAll("option").First(o => o.TextContent == "Site induction").GetAttribute("value"));
        await Click("Save Changes");
        await Hides("Save Changes");
        await RowAction("Fire policy", "Edit");

        // On reopening, the select in the topmost dialog must carry the value 1, matching the
        // DocumentId stored in the definition.
        await Host.WaitForAssertionAsync(() => Assert.Equal("1", Host.FindAll(".modal-content").Last().QuerySelector("select")?.GetAttribute("value")), Wait);
        Assert.Contains("\"DocumentId\":1", (await Client.GetAsync(new GetContentById { ContentId = "14a00000-0000-4000-8000-000000000032" })).Item.Definition);
    }

    [Fact]
    public async Task The_upgrade_refuses_an_empty_code_then_runs_the_scripts_and_clears_the_error()
    {
        await Open<DatabaseUpdateModal>();
        await Shows("0043_AddImportConfigs.sql");

        await Click("Upgrade");
        await Shows("'Upgrade Code' must not be empty.");
        await Change("input.form-control", 0, "UPGRADE");
        await Click("Upgrade");

        await Hides("must not be empty");
        // No script may remain in ToExecute once the upgrade has run.
        await Host.WaitForAssertionAsync(async () => Assert.Empty((await Client.GetAsync(new GetDatabaseScripts())).ToExecute), Wait);
    }

    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);
}
