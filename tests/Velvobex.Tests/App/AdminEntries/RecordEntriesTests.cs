/*
 * Checks five admin record lists against the server's queries. The icon and drawing tests send the
 * same small byte array as picture and as uploaded file, so the bytes the app serves back can be
 * compared with those sent. The drawing test saves a document with a building and a level, then
 * changes only its name and expects the stored file to be unchanged. The anchor test switches
 * filter buttons on and off, a schedule is suspended from its row menu, a hierarchy's edit dialog
 * must load that hierarchy's values, and an import config is added, cloned and deleted.
 */
using Bunit;
using Microsoft.AspNetCore.Components.Forms;
using Velvobex.Portal.Blazor.Modals.Administration.Asset;
using Velvobex.Portal.Blazor.Modals.Administration.CustomIcon;
using Velvobex.Portal.Blazor.Modals.Administration.Document;
using Velvobex.Portal.Blazor.Modals.Administration.Import;
using Velvobex.Portal.Blazor.Modals.Administration.Scheduling;
using Velvobex.Portal.ServiceModel.Domain.DocumentStorage.Commands;
using Velvobex.Portal.ServiceModel.Domain.DocumentStorage.Queries;
using Velvobex.Portal.ServiceModel.Domain.Icon.Commands;
using Velvobex.Portal.ServiceModel.Domain.Icon.Queries;
using Velvobex.Portal.ServiceModel.Domain.Import.Queries;
using Velvobex.Portal.ServiceModel.Domain.Scheduling.Commands;
using Velvobex.Portal.ServiceModel.Domain.Scheduling.Queries;
using Velvobex.Portal.ServiceModel.Types.Scheduling;

namespace Velvobex.Tests.App.AdminEntries;

/// <summary>Administration / Icon Register, Documents, Scheduling, Asset Hierarchy and Import Configs.</summary>
public class RecordEntriesTests : AdminEntryContext
{
    /// <summary>
    /// Bytes sent as an icon picture and as an uploaded document; the tests only compare them for
    /// equality.
    /// </summary>
    private static readonly byte[] Png = { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 1, 2, 3 };
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    [Fact]
    public async Task An_icon_is_listed_with_its_picture_and_deleted_from_its_menu()
    {
        await SignIn("admin@velvobex.test", "admin");
        // The picture is posted as the base64 text of Png.
        await Client.PostAsync(new CreateCustomIcon { Id = Guid.NewGuid().ToString(), Code = "boiler", Name = "Boiler", Picture = Convert.ToBase64String(Png) });
        await Open<CustomIconsModal>();
        await Shows("Boiler");

        // Fetches the row image's src through the client, which carries the session cookie, and
        // expects exactly the bytes posted.
        Assert.Equal(Png, await Client.GetByteArrayAsync(Host.FindAll("tr").First(r => r.TextContent.Contains("Boiler")).QuerySelector("img").GetAttribute("src")));
        await RowAction("Boiler", "Delete");
        await Click("Yes");

        await Hides("Boiler");
        Assert.DoesNotContain((await Client.GetAsync(new GetCustomIcons())).Results, i => i.Name == "Boiler");
    }

    [Fact]
    public async Task A_drawing_is_listed_with_its_file_building_level_and_type_and_edited_without_a_new_file()
    {
        await SignIn("admin@velvobex.test", "admin");
        await Client.PostAsync(new CreateDocumentType { Id = Guid.NewGuid().ToString(), Code = "PLAN", Name = "Floor plan", PinningSupported = true });
        await Open<DocumentsModal>();
        await Click("Add Document");
        await Shows("Select Document Type...");
        // Uploads Png under the file name plan.png, which the list row must show later.
        await Host.InvokeAsync(() => Host.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary(Png, "plan.png")));
        await Change("input.form-control:not([type=file])", 0, "Boiler room plan");
        await Change("select", 0, Host.FindAll("option").First(o => o.TextContent == "Floor plan").GetAttribute("value"));
        // Ticking the first checkbox brings up the building select that is awaited next.
        await Change("input[type=checkbox]", 0, true);
        await Shows("Select Building...");
        // The second and third selects are set to fixed ids, after which the saved row must show
        // Head office and L0 | Ground floor.
        await Change("select", 1, "14a00000-0000-4000-8000-000000000041");
        await Change("select", 2, "14a00000-0000-4000-8000-000000000051");
        await Click("Save", ".modal-content button.btn-success");
        await Host.WaitForAssertionAsync(() => Assert.Contains(Host.FindAll("tr"), r => r.TextContent.Contains("Boiler room plan")
            && r.TextContent.Contains("Head office") && r.TextContent.Contains("L0 | Ground floor") && r.TextContent.Contains("plan.png")), Wait);

        await RowAction("Boiler room plan", "Edit");
        await Shows("Select Level...");
        // Only the name changes on edit and no file is uploaded, so the document fetched below
        // must still hold the Png bytes.
        await Change("input.form-control:not([type=file])", 0, "Boiler room, east");
        await Click("Save", ".modal-content button.btn-success");

        await Shows("Boiler room, east");
        var document = (await Client.GetAsync(new GetDocuments())).Results.Single(d => d.Name == "Boiler room, east");
        Assert.Equal(Png, (await Client.GetAsync(new GetDocument { DocumentId = document.Id })).Value);
    }

    [Fact]
    public async Task The_anchor_points_filter_lists_only_the_anchored_drawing_and_each_type_button_only_its_type()
    {
        await SignIn("admin@velvobex.test", "admin");
        // Sets anchor points, an empty JSON object, on one document by fixed id before the list
        // opens.
        await Client.PostAsync(new UpdateDrawingAnchor { DocumentId = "17a00000-0000-4000-8000-000000000051", AnchorPoints = "{}" });
        await Open<DocumentsModal>();
        await Shows("Harbour Point first floor");
        // Clicks the first button whose trimmed text is the label; a second click on the same
        // label undoes the first, as the steps below rely on.
        Task Toggle(string label) => Act(() => Host.FindAll("button").First(b => b.TextContent.Trim() == label).ClickAsync(new()));

        // With Anchor Points Set on, Riverside House ground floor stays while Harbour Point first
        // floor and Ground floor plan go.
        await Toggle("Anchor Points Set");
        await Hides("Harbour Point first floor");
        Assert.Contains("Riverside House ground floor", Host.Markup);
        Assert.DoesNotContain("Ground floor plan", Host.Markup);
        await Toggle("Anchor Points Set");
        await Shows("Ground floor plan");
        // With Document on, Ground floor plan goes and Harbour Point first floor stays.
        await Toggle("Document");
        await Hides("Ground floor plan");
        Assert.Contains("Harbour Point first floor", Host.Markup);
        await Toggle("Document");
        // After Document is switched off again, None hides Harbour Point first floor and shows
        // Ground floor plan.
        await Toggle("None");

        await Hides("Harbour Point first floor");
        await Shows("Ground floor plan");
    }

    [Fact]
    public async Task A_schedule_is_suspended_from_its_menu()
    {
        await SignIn("admin@velvobex.test", "admin");
        await Client.PostAsync(new CreateUpdateSchedule { Id = Guid.NewGuid().ToString(), Code = "SCH1", Description = "Weekly fire doors" });
        await Open<SchedulesModal>();
        await Shows("Weekly fire doors");

        // Picks the row's Set as Suspended menu item; the server's only schedule must then report
        // Suspended.
        await RowAction("SCH1", "Set as Suspended");

        await Host.WaitForAssertionAsync(async () => Assert.Equal(ScheduleStatus.Suspended, Assert.Single((await Client.GetAsync(new GetSchedules())).Results).Status), Wait);
        await Shows("Suspended");
    }

    [Fact]
    public async Task Each_hierarchy_opens_with_its_own_name_and_flags()
    {
        await Open<AssetHierarchiesModal>();
        // Adds Mechanical with flag Y and Electrical with flag O; the flag goes into the second
        // select, and Serial Number vanishing marks each dialog as closed before the next one
        // opens.
        foreach (var (name, flag) in new[] { ("Mechanical", "Y"), ("Electrical", "O") })
        {
            await Click("Add Hierarchy");
            await Shows("Serial Number");
            await Change("input.form-control", 0, name);
            await Change("select", 1, flag);
            await Click("Save", ".modal-content button.btn-success");
            await Hides("Serial Number");
        }

        await Host.WaitForAssertionAsync(() => Assert.Equal(2, Host.FindAll("tr").Count(r => r.TextContent.Contains("Mechanical") || r.TextContent.Contains("Electrical"))), Wait);
        // Editing Mechanical after Electrical was added checks that the dialog loads the chosen
        // row rather than the latest one.
        await RowAction("Mechanical", "Edit");
        await Shows("Serial Number");

        var dialog = Host.FindAll(".modal-content").Last();
        Assert.Equal("Mechanical", dialog.QuerySelector("input").GetAttribute("value"));
        Assert.Equal("Y", dialog.QuerySelectorAll("select")[1].GetAttribute("value"));
    }

    [Fact]
    public async Task An_import_config_is_added_listed_cloned_and_deleted()
    {
        await Open<ImportConfigsModal>();
        await Click("Add Config");
        await Shows("Name");
        await Change("input.form-control", 0, "Buildings import");
        await Click("Save", ".modal-content button.btn-success");
        // The new row shows today's UTC date as dd/MM/yyyy.
        await Shows(DateTime.UtcNow.ToString("dd/MM/yyyy"));

        await RowAction("Buildings import", "Clone");
        await Host.WaitForAssertionAsync(async () => Assert.Equal(2, (await Client.GetAsync(new GetImportConfigs())).Results.Count), Wait);
        // The menu used is that of the first row containing the name; after Yes the server must
        // hold exactly one config.
        await RowAction("Buildings import", "Delete");
        await Click("Yes");

        await Host.WaitForAssertionAsync(async () => Assert.Single((await Client.GetAsync(new GetImportConfigs())).Results), Wait);
    }
}
