/*
 * Reply to a sync request with insert, update and delete versions, a data payload, a batch Guid
 * and the total batch count; members at their default value are left out when serialized. Table
 * has no DataMember and so is not part of the contract.
 */
using System.Runtime.Serialization;

namespace Velvobex.Portable.Synchronization;

[DataContract(Namespace = "")]
public class SyncResponse
{
    [DataMember(EmitDefaultValue = false)]
    public long InsertVersion { get; set; }
    [DataMember(EmitDefaultValue = false)]
    public long UpdateVersion { get; set; }
    [DataMember(EmitDefaultValue = false)]
    public long DeleteVersion { get; set; }
    [DataMember(EmitDefaultValue = false)]
    public SyncData? Data { get; set; }
    [DataMember(EmitDefaultValue = false)]
    public Guid Identifier { get; set; }
    [DataMember(EmitDefaultValue = false)]
    public int TotalBatches { get; set; }
    public string? Table { get; set; }
}
