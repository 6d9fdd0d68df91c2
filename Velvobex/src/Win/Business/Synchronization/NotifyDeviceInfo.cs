/*
 * Carries a device's Guid, push token, PushTables text and client device type for notification.
 */
namespace Velvobex.Win.Business.Synchronization
{
    public class NotifyDeviceInfo
    {
        public Guid Identifier { get; set; }
        public string? PushToken { get; set; }
        public string? PushTables { get; set; }
        public Portal.ServiceModel.Types.Device.SyncDeviceType ClientType { get; set; }
    }
}
