/*
 * Data contract pairing optional sync info with optional table data; members left null are not
 * written when serialized.
 */
using System.Runtime.Serialization;

namespace Velvobex.Portable.Synchronization;

[DataContract(Namespace = "")]
public class SyncData
{
    [DataMember(EmitDefaultValue = false)]
    public SyncInfo? Info { get; set; }

    [DataMember(EmitDefaultValue = false)]
    public SyncTableData? Table { get; set; }
}
