/*
 * Renders the pinning pages directly, adding a menu or modal host only where a test needs one, and
 * checks the markup and, through Client, what each save sent. Viewer signs in and opens
 * MobImageViewer either in anchoring mode or on a project, building and level. Click makes a press
 * and release at one canvas point. Eventually retries a server check because a save renders
 * nothing that could be waited on. SavedLayers reads and parses the pinning data of one fixed work
 * order, so the tests that save through the viewer all write to and read from it.
 */
using Bunit;
using Microsoft.AspNetCore.Components.Web;
using Newtonsoft.Json;
using Velvobex.Portal.Blazor.Pages;
using Velvobex.Portal.Blazor.Pages.Pinning;
using Velvobex.Portal.Blazor.Shared.Components.ContextMenu;
using Velvobex.Portal.Blazor.Shared.Components.ImageViewer;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.ServiceModel.Domain.DocumentStorage.Queries;
using Velvobex.Portal.ServiceModel.Domain.Navigation.Queries;
using Velvobex.Portal.ServiceModel.Domain.Pinning.Models;
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Commands;
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Queries;

namespace Velvobex.Tests.App.Pinning;

/// <summary>The pinning pages (explorer, editor, anchoring, component test) on the seeded drawing, against the stand-in server.</summary>
public class PinningTests : AppContext
{
    /// <summary>
    /// Fixed ids of the seeded project, building, level and drawing, which the tests query and
    /// create records against.
    /// </summary>
    private const string Project = "17a00000-0000-4000-8000-000000000001", Building = "17a00000-0000-4000-8000-000000000011",
        Level = "17a00000-0000-4000-8000-000000000021", Drawing = "17a00000-0000-4000-8000-000000000051";

    private async Task<IRenderedComponent<MobImageViewer>> Viewer(bool create = false, bool anchoring = false)
    {
        await SignIn("admin@velvobex.test", "admin");
        // The conditional is assigned to a discard because a lambda whose body is only a
        // conditional expression is not a valid statement. Anchoring mode gets just the drawing;
        // otherwise the viewer also gets the building, level and project, and whether to create a
        // work order.
        return Render<MobImageViewer>(p => _ = anchoring
            ? p.Add(v => v.DrawingId, Drawing).Add(v => v.AnchoringMode, true)
            : p.Add(v => v.DrawingId, Drawing).Add(v => v.BuildingId, Building).Add(v => v.LevelId, Level).Add(v => v.ProjectId, Project).Add(v => v.CreateWorkOrder, create));
    }

    /// <summary>Presses and releases on the canvas at a point of the page.</summary>
    private static void Click(IRenderedComponent<MobImageViewer> viewer, double x, double y)
    {
        // Down and up at the same offsets with no move in between; the drag in a later test shows
        // that a move turns this into a pan.
        viewer.Find("div[tabindex='0']").MouseDown(new MouseEventArgs { OffsetX = x, OffsetY = y });
        viewer.Find("div[tabindex='0']").MouseUp(new MouseEventArgs { OffsetX = x, OffsetY = y });
    }

    /// <summary>Retries the check until the server shows what a save (which renders nothing) sent.</summary>
    private static async Task Eventually(Func<Task> check)
    {
        // The filter lets attempts 0 to 49 fail and retry 200 ms later; the exception from attempt
        // 50 is not caught and fails the test, so the check runs at most 51 times, about ten
        // seconds.
        for (var attempt = 0; ; attempt++)
        {
            try
            {
                await check();
                return;
            }
            catch (Exception) when (attempt < 50)
            {
                await Task.Delay(200);
            }
        }
    }

    /// <summary>The layers the server holds for the seeded work order on the drawing.</summary>
    private async Task<IList<ImageLayer>> SavedLayers() => JsonConvert.DeserializeObject<ImageLayerCollection>(
        (await Client.GetAsync(new GetWorkOrderPinningData { Id = "17a00000-0000-4000-8000-000000000074" })).Value).Layers;

    [Fact]
    public async Task Loaded_work_orders_show_every_pin_and_their_layers_at_once()
    {
        // A second work order on the drawing, whose pin has the project's custom icon (fetched while painting).
        await SignIn("admin@velvobex.test", "admin");
        // Value is the new work order's id, used below to post its pinning data.
        var second = (await Client.GetAsync(new CreatePinningWorkOrder { ProjectId = Project, BuildingId = Building, LevelId = Level, DocumentId = Drawing })).Value;
        var layer = new ImageLayer { Name = "Survey" };
        // One point at (450,300) of the drawing, whose template's icon has a Custom source.
        layer.Points.Add(new ImagePoint(450, 300) { Text = "SP:1", PinTemplate = new() { Id = "17a00000-0000-4000-8000-000000000063", Code = "SP",
            Icon = new() { Id = "17a00000-0000-4000-8000-000000000062", Source = IconSource.Custom } } });
        // Written through Client before the viewer renders, so the viewer's load finds it.
        await Client.PostAsync(new UpdatePinningData { WorkOrderId = second, ProjectId = Project, PinningData = new ImageLayerCollection { Layers = { layer } } });
        var viewer = await Viewer();

        // The drawing's image, the seeded pin's Font Awesome icon (fire-extinguisher), then the custom icon; both layers listed.
        viewer.WaitForAssertion(() => Assert.Matches("<svg [^>]*viewBox.*<image [^>]*data:image/png;base64,.*<path d=\"M434.027 26.329", viewer.Markup), TimeSpan.FromSeconds(10));
        // Waits without a timeout, so bUnit's default applies.
        viewer.WaitForAssertion(() => Assert.Contains("<circle cx=\"150\" cy=\"150\" r=\"40\"", viewer.Markup));
        Assert.Contains("<span>Survey</span>", viewer.Markup);
        Assert.Contains("<span>Layer 1</span>", viewer.Markup);
    }

    [Fact]
    public async Task A_pins_dialog_opens_from_its_menu_with_its_details_and_a_name_changed_there_is_saved()
    {
        var viewer = await Viewer();
        // The context menu and the dialog host are rendered beside the viewer, so the right-click
        // menu and the pin dialog have somewhere to show.
        var menu = Render<CascadingContextMenu>();
        var dialogs = Render<Modal>();
        // Waits for the pin's icon path, so the pin is painted before the right-click.
        viewer.WaitForAssertion(() => Assert.Contains("M434.027", viewer.Markup), TimeSpan.FromSeconds(10));

        // The seeded pin (300,120 on the 600x400 drawing) sits at (310,144) of the 800x600 canvas: right-click it, then Edit (the menu's first item).
        viewer.Find("div[tabindex='0']").MouseDown(new MouseEventArgs { OffsetX = 310, OffsetY = 144, Button = 2 });
        // A button-2 press on the canvas, then the context-menu event at the same page point,
        // opens the menu.
        viewer.Find("div[tabindex='0']").ContextMenu(new MouseEventArgs { PageX = 310, PageY = 144 });
        menu.WaitForElement(".dropdown-item").Click();
        dialogs.WaitForAssertion(() => Assert.Contains("title=\"FE:1\"", dialogs.Markup));
        Assert.Contains("Layer 1", dialogs.Markup);

        dialogs.Find(".card-body input.form-control").Change("Hall extinguisher");
        // Close leaves the dialog, and Save on the viewer sends the layers; the saved data must
        // hold one layer with one renamed point.
        dialogs.FindAll("button").First(b => b.TextContent.Trim() == "Close").Click();
        viewer.FindAll("button").First(b => b.TextContent.Trim() == "Save").Click();
        await Eventually(async () => Assert.Equal("Hall extinguisher", (await SavedLayers()).Single().Points.Single().Text));
        // A new viewer reads the saved data back and must draw the new name.
        var reopened = await Viewer();
        reopened.WaitForAssertion(() => Assert.Contains(">Hall extinguisher</text>", reopened.Markup), TimeSpan.FromSeconds(10));
    }

    [Fact]
    public async Task The_explorer_lists_drawings_with_their_project_and_finds_one_by_search()
    {
        await SignIn("admin@velvobex.test", "admin");
        var page = Render<PinExplorerPage>();
        page.WaitForAssertion(() => Assert.Contains("Harbour Point first floor", page.Markup), TimeSpan.FromSeconds(10));
        Assert.Contains("<span Title=\"Riverside Campus\">", page.Markup);

        // Lets the background renders finish before the search is typed, as the pickers test does.
        page.Settle();
        page.Find("input[type=search]").Input("Riverside");

        page.WaitForAssertion(() => Assert.DoesNotContain("Harbour Point first floor", page.Markup), TimeSpan.FromSeconds(10));
        Assert.Contains("Riverside House ground floor", page.Markup);
    }

    [Fact]
    public async Task The_explorer_s_project_building_and_level_pickers_each_narrow_the_next_and_the_list()
    {
        await SignIn("admin@velvobex.test", "admin");
        var page = Render<PinExplorerPage>();
        page.WaitForAssertion(() => Assert.Contains("Harbour Point first floor", page.Markup), TimeSpan.FromSeconds(10));
        // The pickers load their lists in the background: a pick before they arrive is overwritten by them.
        page.Settle();
        // Local helpers: Offered lists every drop-down button's text, and Pick clicks the single
        // exact match, retried for up to ten seconds.
        string[] Offered() => page.FindAll(".dropdown-menu button").Select(b => b.TextContent.Trim()).ToArray();
        void Pick(string name) => page.WaitForAssertion(() => page.FindAll(".dropdown-menu button").Single(b => b.TextContent.Trim() == name).Click(), TimeSpan.FromSeconds(10));

        Pick("Riverside Campus");
        page.WaitForAssertion(() => Assert.DoesNotContain("Harbour Point first floor", page.Markup), TimeSpan.FromSeconds(10));
        // The building menu must drop Harbour Point before Riverside House is picked from it.
        page.WaitForAssertion(() => Assert.DoesNotContain("Harbour Point", Offered()), TimeSpan.FromSeconds(10));
        Pick("Riverside House");
        Pick("L0 | Ground floor");

        page.WaitForAssertion(() => Assert.Contains("Riverside House ground floor", page.Markup), TimeSpan.FromSeconds(10));
        // After the level pick, the other level is no longer offered.
        Assert.DoesNotContain("L1 | First floor", Offered());
    }

    [Fact]
    public async Task A_pinning_work_order_is_created_on_the_drawing_and_a_placed_pin_is_saved()
    {
        var viewer = await Viewer(create: true);
        viewer.WaitForAssertion(() => Assert.Contains("Layer 1", viewer.Markup), TimeSpan.FromSeconds(10));

        // Three clicks at separate points, each a press and release, place three pins.
        foreach (var (x, y) in new[] { (400, 300), (450, 320), (500, 340) })
            Click(viewer, x, y);
        // A drag pans the drawing and adds no pin.
        viewer.Find("div[tabindex='0']").MouseDown(new MouseEventArgs { OffsetX = 300, OffsetY = 200 });
        viewer.Find("div[tabindex='0']").MouseMove(new MouseEventArgs { OffsetX = 340, OffsetY = 230 });
        viewer.Find("div[tabindex='0']").MouseUp(new MouseEventArgs { OffsetX = 340, OffsetY = 230 });
        // Three points only: the drag added none.
        viewer.WaitForAssertion(() => Assert.Contains("3 Point(s)", viewer.Markup));
        viewer.FindAll("button").First(b => b.TextContent.Trim() == "Save").Click();

        // Queried once, without Eventually; Single over the user's work orders other than the
        // seeded one needs the one created here to be the only other.
        var created = (await Client.GetAsync(new GetPinningWorkOrdersByUsers { ProjectId = Project, BuildingId = Building, LevelId = Level, DocumentId = Drawing, Users = new() { "5a1e0c3e-0000-4000-8000-000000000001" } }))
            .Results.Single(w => w.Id != "17a00000-0000-4000-8000-000000000074");
        // The point count is retried, since the save renders nothing to wait on.
        await Eventually(async () => Assert.Equal(3, JsonConvert.DeserializeObject<ImageLayerCollection>(
            (await Client.GetAsync(new GetWorkOrderPinningData { Id = created.Id })).Value).Layers.Single().Points.Count));
    }

    [Fact]
    public async Task Layers_added_and_deleted_in_the_layers_panel_are_saved()
    {
        var viewer = await Viewer();
        viewer.WaitForAssertion(() => Assert.Contains("<span>Layer 1</span>", viewer.Markup), TimeSpan.FromSeconds(10));
        // Settle lets the load's renders end before the first click.
        viewer.Settle();

        // Each step waits for the one before to show: a click on markup a later render replaced is lost.
        viewer.Find("button[title='Add Layer']").Click();
        viewer.WaitForAssertion(() => Assert.Contains("<span>Layer 2</span>", viewer.Markup));
        viewer.Find("button[title='Add Layer']").Click();
        viewer.WaitForAssertion(() => Assert.Contains("<span>Layer 3</span>", viewer.Markup));
        // Last deletes the newest layer, Layer 3.
        viewer.FindAll("i[title='Delete Layer']").Last().Click();
        viewer.WaitForAssertion(() => Assert.DoesNotContain("<span>Layer 3</span>", viewer.Markup));
        viewer.FindAll("button").First(b => b.TextContent.Trim() == "Save").Click();

        // Deleted layers can stay in the saved data; only those whose Deleted is null must be
        // Layer 1 and Layer 2, in that order.
        await Eventually(async () => Assert.Equal(new[] { "Layer 1", "Layer 2" }, (await SavedLayers()).Where(l => l.Deleted == null).Select(l => l.Name)));
    }

    [Fact]
    public async Task A_click_where_a_deleted_layers_pin_lay_places_a_new_pin()
    {
        var viewer = await Viewer();
        viewer.WaitForAssertion(() => Assert.Contains("M434.027", viewer.Markup), TimeSpan.FromSeconds(10));
        viewer.Settle();
        viewer.Find("button[title='Add Layer']").Click();
        viewer.WaitForAssertion(() => Assert.Contains("<span>Layer 2</span>", viewer.Markup));
        // First deletes Layer 1, which holds the seeded pin.
        viewer.FindAll("i[title='Delete Layer']").First().Click();
        viewer.WaitForAssertion(() => Assert.DoesNotContain("<span>Layer 1</span>", viewer.Markup));

        // The seeded pin of the deleted Layer 1 lay at (310,144).
        Click(viewer, 310, 144);
        viewer.FindAll("button").First(b => b.TextContent.Trim() == "Save").Click();

        // SelectMany yields a layer's name once for each of its points, skipping deleted layers,
        // so the expected list means exactly one live point, in Layer 2. If the seeded pin had
        // been kept in Layer 1 as well, the list would read Layer 1, Layer 2 and fail.
        await Eventually(async () => Assert.Equal(new[] { "Layer 2" }, (await SavedLayers()).Where(l => l.Deleted == null).SelectMany(l => l.Points.Select(_ => l.Name))));
    }

    [Fact]
    public async Task Anchor_points_set_on_the_drawing_are_saved_and_shown_on_reopening()
    {
        var viewer = await Viewer(anchoring: true);
        viewer.WaitForAssertion(() => Assert.Contains("<image", viewer.Markup), TimeSpan.FromSeconds(10));

        // Anchoring takes two points (PointLimit): two clicks make them.
        Click(viewer, 200, 200);
        Click(viewer, 500, 400);
        // The warning button's badge counts the anchor points set.
        viewer.WaitForAssertion(() => Assert.Equal("2", viewer.Find("button.bg-warning .badge").TextContent.Trim()));
        // Two points with two lines each make four.
        Assert.Equal(4, Crosses(viewer));
        viewer.FindAll("button").First(b => b.TextContent.Trim() == "Save").Click();

        // The anchors are saved as drawing metadata, one layer with two points, not as work-order
        // data.
        await Eventually(async () => Assert.Equal(2,
            JsonConvert.DeserializeObject<ImageLayerCollection>((await Client.GetAsync(new GetDrawingMetadata { DocumentId = Drawing })).Value).Layers.Single().Points.Count));
        var reopened = Render<MobImageViewer>(p => p.Add(v => v.DrawingId, Drawing).Add(v => v.AnchoringMode, true));
        reopened.WaitForAssertion(() => Assert.Equal("2", reopened.Find("button.bg-warning .badge").TextContent.Trim()), TimeSpan.FromSeconds(10));
        reopened.WaitForAssertion(() => Assert.Equal(4, Crosses(reopened)));
        // The warning button hides the crosses, so the count drops from four to none.
        reopened.Find("button.bg-warning").Click();
        Assert.Equal(0, Crosses(reopened));
    }

    /// <summary>The lime lines drawn plainly (colour-dodged, they would leave the black and white drawing unchanged): two for each anchor point's cross.</summary>
    private static int Crosses(IRenderedComponent<MobImageViewer> viewer) => viewer.FindAll("line[stroke='rgba(0,255,0,1)']:not([style*=dodge])").Count;

    [Fact]
    public async Task The_component_test_page_shows_the_viewer()
    {
        await SignIn("admin@velvobex.test", "admin");
        // Renders the component test page with the Id "1".
        var page = Render<ComponentTest>(p => p.Add(c => c.Id, "1"));

        page.WaitForAssertion(() => Assert.Contains("Pinning Explorer", page.Markup));
        // The viewer's svg uses the 800 by 600 canvas that the pin dialog test works in.
        Assert.Matches("<svg [^>]*viewBox=\"0 0 800 600\"", page.Markup);
    }
}
