// Part of the stand-in for the portal's API server: the Database entries of Administration that no
// convention answers — a table's switches kept on the table, and the database upgrade, which runs
// the pending scripts one by one and tells its progress on the "DatabaseUpdate" event stream. (A
// content item saved by its editor is ContentPages'.)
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
}
