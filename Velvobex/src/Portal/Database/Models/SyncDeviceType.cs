/*
 * Tags sync devices with bit flags; composite members OR a platform, XamarinDevice and a
 * form-factor bit, so AndroidPhone is 256|128|32 = 416.
 */
namespace Velvobex.Portal.Database.Models
{
    [Flags]
    public enum SyncDeviceType
    {
        /// <summary>
        /// At -1 every bit is set, so HasFlag on Server is true for any flag.
        /// </summary>
        Server = -1,

        Unknown = 0,

        Gateway = 1,

        WinCE = 2,

        DebugClient = 8,

        WP7 = 16,

        WP8 = 32,

        WinRT = 64,

        XamarinDevice = 128,

        Android = 256,

        AndroidPhone = Android | XamarinDevice | WP8,

        iOS = 512,

        iPhone = iOS | XamarinDevice | WP8,

        AndroidTablet = Android | XamarinDevice | WinRT,

        iPad = iOS | XamarinDevice | WinRT,

        WebClient = 1024,

        BookingsPanel = 2048
    }
}
