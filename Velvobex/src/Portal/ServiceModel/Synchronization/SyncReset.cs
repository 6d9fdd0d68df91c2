/*
 * Lists the tables to reset, together with the sync metadata and, when known, the id of the last
 * logged-in user.
 */
using System;
using System.Runtime.Serialization;

namespace Velvobex.Portal.ServiceModel.Synchronization;

[DataContract(Namespace = "")]
public class SyncReset
{
    [DataMember(EmitDefaultValue = false)]
    public SyncInfo Info { get; set; }

    [DataMember(EmitDefaultValue = false)]
    public SyncResetData[] Tables { get; set; }

    [DataMember(EmitDefaultValue = false)]
    public Guid? LastLoggedInUserId { get; set; }
}
