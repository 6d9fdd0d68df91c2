/*
 * Data contract for a reset request carrying sync info, the tables to reset and the last logged-in
 * user, each left out when null.
 */
using System.Runtime.Serialization;

namespace Velvobex.Portable.Synchronization;

[DataContract(Namespace = "")]
public class SyncReset
{
    [DataMember(EmitDefaultValue = false)]
    public SyncInfo? Info { get; set; }

    [DataMember(EmitDefaultValue = false)]
    public SyncResetData[]? Tables { get; set; }

    [DataMember(EmitDefaultValue = false)]
    public Guid? LastLoggedInUserId { get; set; }
}
