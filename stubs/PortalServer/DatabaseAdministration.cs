// Part of the stand-in for the portal's API server: the Database entries of Administration that no
// convention answers — a table's switches kept on the table, a content item saved by its editor
// (name, definition and the roles it is shown to, which ContentPages lists), and the database
// upgrade, which runs the pending scripts one by one and tells its progress on the "DatabaseUpdate"
// event stream.
using ServiceStack.Text;
using Velvobex.Portal.ServiceModel.Domain.Content.Commands;
using Velvobex.Portal.ServiceModel.Domain.Content.Models;
using Velvobex.Portal.ServiceModel.Domain.Content.Models.ContentTypes;
using Velvobex.Portal.ServiceModel.Domain.Database.Commands;
using Velvobex.Portal.ServiceModel.Domain.Database.Models;

namespace Velvobex.PortalServer;

public class DatabaseAdministration(Store store) : IHandler
{
    /// <summary>How long the stand-in takes to run one upgrade script.</summary>
    private static readonly TimeSpan ScriptTime = TimeSpan.FromMilliseconds(400);

    public bool TryAnswer(object request, SeedUser user, out object answer)
    {
        answer = null;
        switch (request)
        {
            case CreateUpdateCustomerTable switches:
                var table = store.Find(typeof(TableModel), switches.TableId) as TableModel
                    ?? throw new ApiError(404, "NotFound", $"No table has the id {switches.TableId}.");
                (table.EnableSharing, table.EnableAuditOverride, table.EnableAuditGateway, table.EnableIntegration) =
                    (switches.EnableSharing != 0, switches.EnableAudit, switches.EnableAuditGateway, switches.EnableIntegration);
                return true;
            case UpdateContentCommand update:
                var content = store.Find(typeof(ContentModel), update.Id) as ContentModel
                    ?? throw new ApiError(404, "NotFound", $"No content has the id {update.Id}.");
                // The editor's values go into the definition of the content's type (a report or
                // dashboard's ResourceId is its ReportId).
                var definition = content.GetContent();
                Values.Copy(update, definition, v => v == null, "Id");
                if (definition is ReportContent report && update.GetType().GetProperty("ResourceId")?.GetValue(update) is Guid resource)
                    report.ReportId = resource;
                (content.Name, content.Url, content.Definition) = (update.Name, update.Url, JsonSerializer.SerializeToString(definition, definition.GetType()));
                foreach (var role in ContentRoles(content.Id))
                    store.Remove(role);
                foreach (var roleId in update.SelectedRoleIds ?? new())
                    store.Add(new ContentRoleModel { Id = Guid.NewGuid().ToString(), ContentId = Guid.Parse(content.Id), RoleId = Guid.Parse(roleId) });
                return true;
            case UpgradeDatabase:
                var scripts = store.All(typeof(DatabaseScriptsModel)).Cast<DatabaseScriptsModel>().FirstOrDefault()
                    ?? throw new ApiError(404, "NotFound", "The store holds no database scripts.");
                while (scripts.ToExecute is [var script, ..])
                {
                    Thread.Sleep(ScriptTime);
                    (scripts.Executed, scripts.ToExecute) = ([.. scripts.Executed ?? [], script], scripts.ToExecute[1..]);
                    store.Events.Publish("DatabaseUpdate", $"Executed {script}");
                }
                foreach (var state in store.All(typeof(DatabaseStateModel)).Cast<DatabaseStateModel>())
                    (state.IsEmpty, state.DatabaseRequiresUpgrade) = (false, false);
                store.Events.Publish("DatabaseUpdate", "The database is up to date.");
                return true;
        }
        return false;
    }

    private List<ContentRoleModel> ContentRoles(string contentId) => store.Stored(typeof(ContentRoleModel)).Cast<ContentRoleModel>()
        .Where(r => string.Equals(r.ContentId.ToString(), contentId, StringComparison.OrdinalIgnoreCase)).ToList();
}
