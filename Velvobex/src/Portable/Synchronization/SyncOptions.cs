/*
 * Options for a sync run; IsDeviceFlagSet is true only when every bit of the given mask is set, so
 * a mask of zero always gives true.
 */
using System.Runtime.Serialization;

namespace Velvobex.Portable.Synchronization;

[DataContract(Namespace = "")]
public class SyncOptions
{
    public bool ForceSystemSync { get; set; }
    public bool TransferDatabase { get; set; }
    public bool IsAuthorized { get; set; }
    public DeviceFlags DeviceFlags { get; set; }

    public bool IsDeviceFlagSet(DeviceFlags forceSystemSync)
    {
        return (DeviceFlags & forceSystemSync) == forceSystemSync;
    }
}
