/*
 * Event data for a sync signal: customer, partner code, a device Guid, the devices to notify, the
 * table and whether the change is significant. Devices and TableName start null despite their
 * non-nullable types, so whoever raises the event must set them.
 */
using Velvobex.Portal.ServiceModel;

namespace Velvobex.Win.Business.Synchronization
{
    public class SyncSignalEventArgs : EventArgs
    {
        public Guid Customer { get; set; }
        public string? PartnerCode { get; set; }
        public Guid DeviceIdentifier { get; set; }
        public NotifyDeviceInfo[] Devices { get; set; } = null!;
        public string TableName { get; set; } = null!;
        public bool IsSignificantChange { get; set; }
    }
}
