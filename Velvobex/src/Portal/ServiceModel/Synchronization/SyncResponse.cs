/*
 * Carries one sync reply: insert, update and delete version counters, the payload, an identifier,
 * the batch total and a table name.
 */
using System;
using System.Runtime.Serialization;
using Velvobex.Portal.ServiceModel.Domain.Device.Models;

namespace Velvobex.Portal.ServiceModel.Synchronization
{
    
    [DataContract(Namespace = "")]
    public class SyncResponse
    {
        /// <summary>
        /// With EmitDefaultValue false, a version of 0 is omitted, and so are a TotalBatches of 0
        /// and an empty Guid Identifier.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public long InsertVersion { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public long UpdateVersion { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public long DeleteVersion { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public SyncData Data { get; set; }

        [DataMember(EmitDefaultValue = false)]

        public Guid Identifier { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public int TotalBatches { get; set; }

        /// <summary>
        /// Unlike the other members, it has no DataMember attribute, so serializers that honor data
        /// contracts leave it out.
        /// </summary>
        public string Table { get; set; } 

    }
}
