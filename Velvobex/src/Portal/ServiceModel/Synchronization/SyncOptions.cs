/*
 * Holds the switches for one sync request together with the device's flag set.
 */
using Velvobex.Portal.ServiceModel.Domain.Device.Models;
using System.Runtime.Serialization;

namespace Velvobex.Portal.ServiceModel.Synchronization
{
    [DataContract(Namespace = "")]
    public class SyncOptions
    {
        public bool ForceSystemSync { get; set; }
        public bool TransferDatabase { get; set; }
        public bool IsAuthorized { get; set; }
        public DeviceFlags DeviceFlags { get; set; }

        /// <summary>
        /// True only when every bit of the argument is also set in DeviceFlags. For example, flags
        /// 0110 with argument 0010 gives true, and with 0011 gives false. A zero argument always
        /// gives true.
        /// </summary>
        public bool IsDeviceFlagSet(DeviceFlags forceSystemSync)
        {
            return (DeviceFlags & forceSystemSync) == forceSystemSync;
        }
    }

}
