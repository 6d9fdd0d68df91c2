/*
 * Opens the Reports and Dashboards admin entry in a Modal host and checks two paths: adding a
 * resource with its type switch flipped and then saving its design, and narrowing the list with
 * the System Resource toggle. The save is driven by calling the ReportDesigner's OnSaving with a
 * JSON definition, as its script would. The server is then queried for the resource by name, and
 * its type, id and stored JSON are compared.
 */
using System.Collections.Specialized;
using Bunit;
using Velvobex.Portal.Blazor.Modals.Administration.Report;
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.ServiceModel.Domain.Report.Queries;
using Velvobex.Portal.ServiceModel.Domain.Resources.Models;
using Velvobex.Portal.ServiceModel.Domain.Resources.Queries;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Tests.App.Security;

namespace Velvobex.Tests.App.Reports;

/// <summary>Administration / Reports and Dashboards: adding a resource and designing it.</summary>
public class ReportsAndDashboardsAdminTests : AdminModalContext
{
    [Fact]
    public async Task A_new_dashboard_keeps_its_type_and_the_design_saved()
    {
        await Open<ReportsAndDashboardsModal>();
        await Shows("Fire door inspections");
        await Click("Add Resource");
        await Fill("Name", "Boiler checks");
        // Clicking the switch's off handle changes the resource type, which the test later expects
        // to be "dashboard".
        await Act(() => Host.FindComponent<ReportAndDashboardModal>().Find("span.bootstrap-switch-handle-off").ClickAsync(new()));
        await Click("Save", "button.btn-success");

        // The designer opens on the new resource; its script hands the edited definition back.
        Host.WaitForState(() => Host.FindComponents<ReportDesigner>().Count > 0, TimeSpan.FromSeconds(10));
        var designer = Host.FindComponent<ReportDesigner>();
        await Host.InvokeAsync(() => designer.Instance.OnSaving("{\"Parameters\":[]}"));

        // The NameContains filter on "Boiler" must match exactly one resource, the one just added.
        var added = (await Client.GetAsync<QueryList<ResourcesModel>>(new GetReportsAndDashboardsAdmin(), new NameValueCollection { ["NameContains"] = "Boiler" })).Results.Single();
        Assert.Equal("dashboard", added.Type);
        // The designer must be opened on the id the server gave the new resource.
        Assert.Equal(added.Id, designer.Instance.ReportId);
        Assert.Equal("{\"Parameters\":[]}", await Client.GetAsync(new GetReportJson { Id = added.Id }));
    }

    [Fact]
    public async Task The_system_resource_toggle_leaves_out_the_others()
    {
        await Open<ReportsAndDashboardsModal>();
        await Shows("Fire door inspections");

        // The toggle leaves out the non-system resources, so the seeded report disappears.
        await Click("System Resource");

        await Hides("Fire door inspections");
    }
}
