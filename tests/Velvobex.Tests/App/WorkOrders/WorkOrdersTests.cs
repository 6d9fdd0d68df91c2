/*
 * Signs in and renders the asset scanner, the create work order form and the work order details
 * dialog, then checks their markup and the work orders read back from the server. Form renders the
 * creation component for the fixed asset, with optional hidden fields and an OnTaskCreated
 * callback that hands over the new number. The last test uses only the client: it posts an event
 * and a photo and reads each back through its own query.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Velvobex.Portal.Blazor.Components.AssetScanner;
using Velvobex.Portal.Blazor.Components.WorkOrder;
using Velvobex.Portal.Blazor.Modals.WorkOrder;
using Velvobex.Portal.Blazor.Shared.Components.Inputs;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Commands;
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Models;
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Queries;

namespace Velvobex.Tests.App.WorkOrders;

/// <summary>The asset scanner, raising a work order for the scanned asset, and a work order's details, against the stand-in server.</summary>
public class WorkOrdersTests : AppContext
{
    /// <summary>
    /// Asset is the asset the scanner and the form use; Planned is the work order opened in the
    /// details dialog and given the event and the photo.
    /// </summary>
    private const string Asset = "17a00000-0000-4000-8000-000000000041", Planned = "17a00000-0000-4000-8000-000000000071";

    [Fact]
    public async Task A_scanned_asset_shows_its_building_and_each_list_only_its_own_type()
    {
        await SignIn("admin@velvobex.test", "admin");
        // The field lists are comma separated, and up to ten work orders are listed in each
        // section.
        var scanner = Render<AssetScannerComponent>(p => p.Add(s => s.Barcode, "AST-0001").Add(s => s.NoOfWorkOrders, 10).Add(s => s.WorkOrderSort, "-DateLogged")
            .Add(s => s.ShowBuildingFields, "Name,Code,Postcode").Add(s => s.ShowWorkOrderFields, "WorkOrderNo,Status"));

        // The postcode appears once the asset's building has loaded.
        scanner.WaitForAssertion(() => Assert.Contains("LS1 4AB", scanner.Markup), TimeSpan.FromSeconds(10));
        // Slices the markup between the two section headings so the next checks see only the
        // planned maintenance section; if either heading is missing, IndexOf returns -1 and the
        // range throws.
        var planned = scanner.Markup[scanner.Markup.IndexOf("Planned Maintenance")..scanner.Markup.IndexOf("Breakdown Work Orders")];
        Assert.Contains("WO-0701", planned);
        Assert.DoesNotContain("WO-0702", planned);
    }

    /// <summary>Renders the work order form for the asset, with these fields hidden.</summary>
    private IRenderedComponent<CreateWorkOrderComponent> Form(Action<string> created, string hideFields = null) =>
        Render<CreateWorkOrderComponent>(p => p.Add(c => c.AssetId, Asset).Add(c => c.Contract, "TEST").Add(c => c.HideFields, hideFields)
            .Add(c => c.OnTaskCreated, EventCallback.Factory.Create<string>(this, created)));

    [Fact]
    public async Task A_work_order_raised_for_the_asset_gets_a_number_and_dates()
    {
        await SignIn("admin@velvobex.test", "admin");
        string created = null;
        // The callback stores the new number, which the test waits for after submitting.
        var form = Form(number => created = number);

        // The asset's building and location are taken over; the first category is preset, so its problems are offered.
        form.WaitForAssertion(() => Assert.Contains("Plant room", form.Markup), TimeSpan.FromSeconds(10));
        // Settle lets the preset category load its problems before the picker is looked up, and
        // NotEmpty makes a missing picker fail plainly.
        form.Settle();
        Assert.NotEmpty(form.FindComponents<DynamicSelect<WorkOrderProblemModel>>());
        var problems = form.FindComponent<DynamicSelect<WorkOrderProblemModel>>();
        // Single requires exactly one problem named Noisy fan and passes it to the picker's
        // callback.
        await form.InvokeAsync(() => problems.Instance.OnSelectedItemChanged.InvokeAsync(problems.Instance.Items.Single(i => i.Name == "Noisy fan")));
        form.FindAll("button").First(b => b.TextContent.Contains("Submit")).Click();

        form.WaitForAssertion(() => Assert.NotNull(created), TimeSpan.FromSeconds(10));
        // Single fails if the asset has no work order with the new number, or more than one.
        var order = (await Client.GetAsync(new GetWorkOrdersByAssetId { AssetId = Asset })).Results.Single(w => w.WorkOrderNo == created);
        Assert.NotNull(order.Created);
        // The order takes its category from the preset first category.
        Assert.Equal("Mechanical", order.Category);
    }

    [Fact]
    public async Task With_the_building_and_level_hidden_the_form_still_takes_the_assets_location()
    {
        await SignIn("admin@velvobex.test", "admin");
        // Building and level are hidden, yet the location from the asset must still appear.
        var form = Form(_ => { }, "BuildingId,LevelId");

        form.WaitForAssertion(() => Assert.Contains("Plant room", form.Markup), TimeSpan.FromSeconds(10));
    }

    [Fact]
    public async Task A_note_typed_into_a_work_orders_details_is_saved_and_shown()
    {
        await SignIn("admin@velvobex.test", "admin");
        var host = Render<Modal>();
        var modals = Services.GetRequiredService<IModalService>();
        var parameters = new ModalParameters();
        parameters.Add(nameof(WorkOrderModal.Id), Planned);
        // The host is rendered first and the dialog is shown through the service inside the host's
        // dispatcher.
        await host.InvokeAsync(() => modals.Show<WorkOrderModal>("Task Details", parameters));
        host.WaitForAssertion(() => Assert.Contains("Quarterly service", host.Markup), TimeSpan.FromSeconds(10));

        host.FindAll("span.dropdown-item").First(b => b.TextContent.Contains("Attach Note")).Click();
        host.WaitForAssertion(() => host.Find("textarea#noteText"));
        host.Find("textarea#noteText").Input("Belt replaced");
        // Save is waited on until it is enabled after typing, and the last Save in the markup is
        // the one clicked.
        host.WaitForAssertion(() => Assert.False(host.FindAll("button").Last(b => b.TextContent.Trim() == "Save").HasAttribute("disabled")));
        host.FindAll("button").Last(b => b.TextContent.Trim() == "Save").Click();

        // The text area leaving the markup shows that the note dialog closed.
        host.WaitForAssertion(() => Assert.Empty(host.FindAll("textarea#noteText")), TimeSpan.FromSeconds(10));
        host.WaitForAssertion(() => Assert.Contains("Belt replaced", host.Markup), TimeSpan.FromSeconds(10));
        // The note is stored in the work order's Notes.
        Assert.Equal("Belt replaced", (await Client.GetAsync(new GetWorkOrderDetail(Planned))).Item.Notes);
    }

    [Fact]
    public async Task An_added_event_and_photo_are_kept_beside_the_work_order_and_the_photo_served()
    {
        await SignIn("admin@velvobex.test", "admin");
        // These bytes are compared whole with what the server serves for the photo.
        var photo = new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3 };

        await Client.PostAsync(new AddEventToWorkOrder { ObjectId = Planned, EventId = "17a00000-0000-4000-8000-000000000082", Event = "Parts ordered", Notes = "Belt" });
        await Client.PostAsync(new AddPhotoToWorkOrder { Id = Planned, Photo = photo, Notes = "Before", PictureType = new() { Id = "17a00000-0000-4000-8000-0000000000d1", Code = "BEF", Name = "Before work" } });

        Assert.Contains("Parts ordered", (await Client.GetAsync(new GetEvents { WorkOrderId = Planned })).Results.Select(e => e.Event));
        var kept = (await Client.GetAsync(new GetWorkOrderPhotos { WorkOrderId = Planned })).Results.Single();
        Assert.Equal("Before", kept.PictureDetails);
        // Notes stays null, so the event and the photo are kept apart from the work order's own
        // note.
        Assert.Null((await Client.GetAsync(new GetWorkOrderDetail(Planned))).Item.Notes);
        // Fetching the photo by the id of the kept record returns exactly the bytes posted.
        Assert.Equal(photo, await Client.GetAsync(new GetWorkOrderPhoto { Id = kept.Id }));
    }
}
