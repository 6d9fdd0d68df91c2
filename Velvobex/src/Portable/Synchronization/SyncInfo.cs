/*
 * Describes one sync request: the batch Guid and number of batches, the device's Guid, type, name,
 * version and flags, an optional user and the table concerned.
 */
using Velvobex.Portal.ServiceModel.Types.Device;

namespace Velvobex.Portable.Synchronization;

public class SyncInfo
{
    public Guid BatchId { get; set; }
    public int NumberOfBatches { get; set; }

    public Guid DeviceIdentifier { get; set; }

    public Guid? UserId { get; set; }
    public SyncDeviceType DeviceType { get; set; }
    public string? DeviceName { get; set; }
    public string? DeviceVersion { get; set; }
    public string? TableName { get; set; }
    public DeviceFlags DeviceFlags { get; set; }
}
