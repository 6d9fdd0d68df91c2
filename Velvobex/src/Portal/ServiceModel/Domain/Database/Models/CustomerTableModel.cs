/*
 * Carries one table's per-customer settings, with EnableSharing held as an int.
 */
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Database.Models;

public class CustomerTableModel : PortalModel
{
    public string? TableId { get; set; }
    public int EnableSharing { get; set; }
    public bool EnableAudit { get; set; }
    public bool EnableAuditGateway { get; set; }
}
