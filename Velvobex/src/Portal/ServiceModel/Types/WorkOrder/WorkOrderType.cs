/*
 * Enumerates work order kinds by short code, with Description attributes giving readable labels.
 */
using System.ComponentModel;

namespace Velvobex.Portal.ServiceModel.Types.WorkOrder;

public enum WorkOrderType
{
    [Description("Planned Maintenance")]
    PM = 0,
    [Description("Reactive Work")]
    RW = 1,
    [Description("Breakdown")]
    BD = 2,
    /// <summary>
    /// The only member without a Description label.
    /// </summary>
    SC = 3,
    [Description("Breakdown Remedial")]
    BDR = 4,
    [Description("Pinning")]
    PIN = 5
}
