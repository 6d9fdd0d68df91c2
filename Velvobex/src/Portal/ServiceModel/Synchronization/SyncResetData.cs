/*
 * Names one table to reset. ToString returns only that name, or an empty string when it is null.
 */
using Velvobex.Portal.ServiceModel.Domain.Device.Models;
using System.Runtime.Serialization;

namespace Velvobex.Portal.ServiceModel.Synchronization
{
    
    [DataContract(Namespace = "")]
    public class SyncResetData
    {
        [DataMember(EmitDefaultValue = false)]
        public string TableName { get; set; }

        public override string ToString()
        {
            return $"{TableName}";
        }
    }

}
