/*
 * Bundles sync metadata with one table's payload, and SyncTempData adds a filter tree to the same
 * pair. EmitDefaultValue false leaves null members out of the serialized output.
 */
using SyncTableData = Velvobex.Portable.Synchronization.SyncTableData;
using System.Runtime.Serialization;
using Velvobex.Portal.ServiceModel.Domain.Device.Models;

namespace Velvobex.Portal.ServiceModel.Synchronization
{
    
    [DataContract(Namespace = "")]
    public class SyncData
    {
        [DataMember(EmitDefaultValue = false)]
        public SyncInfo Info { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public SyncTableData Table { get; set; }

    }

    [DataContract(Namespace = "")]
    public class SyncTempData : SyncData
    {
        [DataMember(EmitDefaultValue = false)]
        public SyncFilter Filters { get; set; }
    }
}
