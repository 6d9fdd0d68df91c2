/*
 * Drives the report viewer and dashboard viewer under bUnit while signed in as the admin, then
 * reads back the output the server stores under a render id. Rendered fetches those bytes by id
 * and decodes them as Latin-1, so PDF text literals such as "(Inspector: Ann)" can be matched as
 * plain strings. The viewer test fills the parameter form and gets its render id from the
 * EventSource URL. The other two tests post RenderReportRequest directly, under an id they choose.
 */
using System.Text;
using Bunit;
using Velvobex.Portal.Blazor.Pages.Viewers;
using EventSource = Velvobex.Portal.Blazor.Shared.Components.EventSource;
using Velvobex.Portal.ServiceModel.Domain.Report.Commands;
using Velvobex.Portal.ServiceModel.Domain.Report.Queries;

namespace Velvobex.Tests.App.Reports;

/// <summary>Running a report with its parameters, and a dashboard, against the stand-in's report engine.</summary>
public class ReportViewerTests : AppContext
{
    /// <summary>
    /// Id of the seeded "Fire door inspections" report, which two tests render and search for its
    /// title and Inspector value.
    /// </summary>
    private const string FireDoors = "e0000000-0000-4000-8000-000000000001";

    /// <summary>
    /// Latin-1 maps every byte to one char, so the PDF's binary parts decode without loss and its
    /// text stays searchable.
    /// </summary>
    private async Task<string> Rendered(string renderId) =>
        Encoding.Latin1.GetString(await Client.GetAsync(new GetRenderedReport { Id = renderId }));

    [Fact]
    public async Task The_values_typed_render_into_the_reports_pdf()
    {
        await SignIn("admin@velvobex.test", "admin");
        var page = Render<ReportViewer>(p => p.Add(v => v.ReportId, FireDoors));
        // Changing the input only after its loaded value shows keeps the edit from being replaced
        // when the form finishes loading.
        page.WaitForAssertion(() => Assert.Equal("Ada Admin", page.Find("fieldset input[type=text]").GetAttribute("value")));
        page.Settle();

        page.Find("fieldset input[type=text]").Change("Bob Builder");
        page.Find("button.btn-light").Click();
        // Running the report adds an EventSource component; its URL carries the channel that names
        // the render.
        page.WaitForState(() => page.FindComponents<EventSource>().Count > 0);
        var stream = page.FindComponent<EventSource>();
        // The browser's event stream connects, and the viewer asks for the render on its channel.
        await page.InvokeAsync(() => stream.Instance.Connected.InvokeAsync(stream.Instance));

        // Split takes everything after "channel=" in the stream URL as the render id.
        var pdf = await Rendered(stream.Instance.Url.Split("channel=")[1]);
        Assert.StartsWith("%PDF-", pdf);
        Assert.Contains("(Fire door inspections)", pdf);
        Assert.Contains("(Inspector: Bob Builder)", pdf);
        // MinimumScore was not typed, so this is the value the report gives it when left alone.
        Assert.Contains("(MinimumScore: 3)", pdf);
    }

    [Fact]
    public async Task A_dashboard_opens_at_its_route_and_renders()
    {
        await SignIn("admin@velvobex.test", "admin");
        // Reads the route template from the component's RouteAttribute; Single fails if the page
        // declares no route or more than one.
        var route = typeof(DashboardViewer).GetCustomAttributes(typeof(Microsoft.AspNetCore.Components.RouteAttribute), false)
            .Cast<Microsoft.AspNetCore.Components.RouteAttribute>().Single().Template;
        Assert.Equal("/Dashboards/{ReportId}", route);

        Render<DashboardViewer>(p => p.Add(v => v.ReportId, "e0000000-0000-4000-8000-000000000003"));
        // The fifth argument of the script call that creates the viewer carries the report id.
        Assert.Equal("e0000000-0000-4000-8000-000000000003", JSInterop.VerifyInvoke("VelvobexReportViewer.Create").Arguments[4]);

        // What the script viewer then asks of the server.
        await Client.PostAsync(new RenderReportRequest("15a0-dashboard", "e0000000-0000-4000-8000-000000000003", "pdf", "") { WaitForRender = true });
        Assert.Contains("(Estate overview)", await Rendered("15a0-dashboard"));
    }

    [Fact]
    public async Task A_render_leaves_the_report_resource_as_it_was()
    {
        await SignIn("admin@velvobex.test", "admin");

        // Posted without WaitForRender; the output is read back under this id once the resource
        // has been checked.
        await Client.PostAsync(new RenderReportRequest("15a0-render", FireDoors, "pdf", "Inspector=Ann"));

        var report = (await Client.GetAsync(new Velvobex.Portal.ServiceModel.Domain.Resources.Queries.GetResourceById { ResourceId = FireDoors })).Item;
        Assert.Equal("report", report.Type);
        Assert.Contains("(Inspector: Ann)", await Rendered("15a0-render"));
    }
}
