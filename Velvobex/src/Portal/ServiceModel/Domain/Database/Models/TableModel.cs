/*
 * Describes a table's name, description and audit, sharing and integration flags. It overrides the
 * PortalModel Id, and here EnableSharing is a bool, while CustomerTableModel uses an int.
 */
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Database.Models;

public class TableModel : PortalModel 
{
    public override string Id { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public bool Auditing { get; set; }
    public bool EnableAuditOverride { get; set; }
    public bool EnableAuditGateway { get; set; }
    public bool EnableSharing { get; set; }
    public bool EnableIntegration { get; set; }
}
