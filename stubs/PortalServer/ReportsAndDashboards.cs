// Part of the stand-in for the portal's API server: the report and dashboard resources — creating one
// with its type, the roles it is assigned to, the list a user sees (only what their roles open), the
// definition the designer saves and loads, and a report's parameters and list values read from it.
using System.Reflection;
using ServiceStack.Text;
using ServiceStack.Velvobex;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Queries;
using Velvobex.Portal.ServiceModel.Domain.Authorisation.Models;
using Velvobex.Portal.ServiceModel.Domain.Report.Commands;
using Velvobex.Portal.ServiceModel.Domain.Report.Models;
using Velvobex.Portal.ServiceModel.Domain.Report.Queries;
using Velvobex.Portal.ServiceModel.Domain.Resources.Commands;
using Velvobex.Portal.ServiceModel.Domain.Resources.Models;
using Velvobex.Portal.ServiceModel.Domain.Resources.Queries;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.PortalServer;

/// <summary>A role a report or dashboard is assigned to: a row of the stand-in's store.</summary>
public record ResourceRole(string ResourceId, string RoleId);

public class ReportsAndDashboards(Store store) : IHandler, IRows
{
    /// <summary>Roles that see every report (and every content given roles); others see those assigned to one of their roles.</summary>
    public static readonly string[] Administrators = { "GodMode", "KingMode", "Administrator" };

    public bool TryAnswer(object request, SeedUser user, out object answer)
    {
        answer = null;
        switch (request)
        {
            case GetReports or GetDashboards:
                var type = request is GetReports ? "report" : "dashboard";
                answer = store.All(typeof(ResourceModel)).Cast<ResourceModel>().Where(r => r.Type == type && MayOpen(user, r))
                    .Select(r => new ReportModel { Id = r.Id, Name = r.Name }).ToList();
                return true;
            case CreateResource create:
                store.Add(new ResourcesModel
                {
                    Id = create.Id, Name = create.Name, Config = create.Config ?? new(), Type = create.IsDashboard ? "dashboard" : "report",
                    Created = DateTimeOffset.UtcNow, CustomerId = Guid.TryParse(user.CustomerId, out var customer) ? customer : null,
                });
                Assign(create.Id, create.RolesToAssign, create.RolesToUnassign);
                return true;
            case UpdateResource update:
                var resource = Resource(update.Id);
                resource.Name = update.Name;
                resource.Config = update.Config ?? resource.Config;
                Assign(update.Id, update.RolesToAssign, update.RolesToUnassign);
                return true;
            case GetRolesByResource byResource:
                var assigned = Roles(byResource.SelectedResourceId).Select(r => r.RoleId).ToHashSet();
                var roles = store.All(typeof(RoleModel)).Cast<RoleModel>().Where(r => assigned.Contains(r.Id) == byResource.Assigned).ToList();
                answer = Answers.List(roles);
                return true;
            case UpdateReportRequest design:
                Resource(design.Id);
                var definition = Definition(design.Id);
                definition.Json = design.Report;
                return true;
            case GetReportJson json:
                answer = (store.Find(typeof(ReportDefinitionModel), json.Id) as ReportDefinitionModel)?.Json ?? "";
                return true;
            case GetReportParameters parameters:
                answer = Parameters(parameters.ReportId).Parameters;
                return true;
            case GetReportParameterData data:
                var rows = Parameters(data.ReportId).Lists.GetValueOrDefault(data.Id)
                    ?? throw new ApiError(404, "NotFound", $"The report has no list parameter {data.Id}.");
                answer = rows.Select(row => (ICollection<KeyValuePair<string, object>>)row.Select(c => new KeyValuePair<string, object>(c.Key, c.Value)).ToList()).ToList();
                return true;
        }
        return false;
    }

    /// <summary>
    /// The reports and dashboards list: only what the user may open, and under the System / Non
    /// System filter ("True", "False" or both) those whose stored IsSystem it names.
    /// </summary>
    public IEnumerable<object> Rows(object request, SeedUser user, Type m, IEnumerable<object> rows) =>
        request is GetReportsAndDashboardsView view
            ? rows.Where(r => MayOpen(user, (ResourceModel)r) && (string.IsNullOrEmpty(view.SystemResourceFilter) || view.SystemResourceFilter.Split(',')
                .Contains(((store.Find(typeof(ResourcesModel), ((ResourceModel)r).Id) as ResourcesModel)?.IsSystem == true).ToString(), StringComparer.OrdinalIgnoreCase)))
            : rows;

    /// <summary>
    /// A user may open a report when they hold a role the report requests require, and are an
    /// administrator or hold a role the report is assigned to.
    /// </summary>
    public bool MayOpen(SeedUser user, ResourceModel report)
    {
        var userRoles = user?.Roles ?? new();
        return typeof(GetReportParameters).GetCustomAttribute<RequiresAnyRoleAttribute>().RequiredRoles.Intersect(userRoles).Any()
            && (Administrators.Intersect(userRoles).Any() || Roles(report.Id)
                .Select(r => (store.Find(typeof(RoleModel), r.RoleId) as RoleModel)?.Name).Intersect(userRoles).Any());
    }

    private ResourceModel Resource(string id) => store.Find(typeof(ResourceModel), id) as ResourceModel
        ?? throw new ApiError(404, "NotFound", $"No report or dashboard has the id {id}.");

    private List<ResourceRole> Roles(string resourceId) =>
        store.Stored(typeof(ResourceRole)).Cast<ResourceRole>().Where(r => r.ResourceId == resourceId).ToList();

    private void Assign(string resourceId, List<RoleModel> assign, List<RoleModel> unassign)
    {
        foreach (var link in Roles(resourceId).Where(l => unassign?.Any(r => r.Id == l.RoleId) == true))
            store.Remove(link);
        foreach (var role in assign ?? new())
            if (!Roles(resourceId).Any(l => l.RoleId == role.Id))
                store.Add(new ResourceRole(resourceId, role.Id));
    }

    private ReportDefinitionModel Definition(string id)
    {
        if (store.Find(typeof(ReportDefinitionModel), id) is not ReportDefinitionModel definition)
            store.Add(definition = new ReportDefinitionModel { Id = id });
        return definition;
    }

    /// <summary>
    /// A report's parameters as its definition (JSON) declares them, with the rows each list
    /// parameter offers; a definition that is no such JSON (or none) declares none.
    /// </summary>
    private ReportParameters Parameters(string reportId)
    {
        Resource(reportId);
        var json = (store.Find(typeof(ReportDefinitionModel), reportId) as ReportDefinitionModel)?.Json?.Trim();
        return json?.StartsWith('{') == true ? JsonSerializer.DeserializeFromString<ReportParameters>(json) : new();
    }

    private class ReportParameters
    {
        public List<ReportParameter> Parameters { get; set; } = new();
        public Dictionary<string, List<Dictionary<string, string>>> Lists { get; set; } = new();
    }
}
