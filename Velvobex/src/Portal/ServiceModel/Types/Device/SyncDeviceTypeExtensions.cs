/*
 * Tests device-type flags: each method returns true when every bit of its flag, WinRT for tablets
 * or Gateway for gateways, is set, regardless of other bits.
 */
namespace Velvobex.Portal.ServiceModel.Types.Device
{
    public static class SyncDeviceTypeExtensions
    {
        public static bool IsTablet(this SyncDeviceType deviceType)
        {
            return (deviceType & SyncDeviceType.WinRT) == SyncDeviceType.WinRT;
        }

        public static bool IsGateway(this SyncDeviceType deviceType)
        {
            return (deviceType & SyncDeviceType.Gateway) == SyncDeviceType.Gateway;
        }
    }
}
