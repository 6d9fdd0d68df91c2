/*
 * Pairs a device Guid with its DeviceFlags value.
 */
namespace Velvobex.Portable.Synchronization;

public class SyncDeviceFlags
{
    public Guid DeviceIdentifier { get; set; }
    public DeviceFlags Flags { get; set; }
}
