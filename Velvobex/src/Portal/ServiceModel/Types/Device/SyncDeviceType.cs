using System;

namespace Velvobex.Portal.ServiceModel.Types.Device
{
    /// <summary>
    /// The bits combine. Server (-1) has every bit set, so a flag test against Server matches any
    /// type.
    /// </summary>
    [Flags]
    public enum SyncDeviceType
    {
        Server = -1,
        Unknown = 0,
        Gateway = 1, // primarily used for debugging and file viewing
        WinCE = 2,
        DebugClient = 8, // if this matches device flag, device doesnt show in sched
        WP7 = 16, // WINDOWS PHONE SHARED SYNC TYPE
        WP8 = 32,
        WinRT = 64,
        XamarinDevice = 128, // android and iOS device share frameworks
        Android = 256,
        /// <summary>
        /// 416 is Android (256) plus XamarinDevice (128) plus WP8 (32).
        /// </summary>
        AndroidPhone = 416,
        iOS = 512,
        /// <summary>
        /// 672 is iOS (512) plus XamarinDevice (128) plus WP8 (32).
        /// </summary>
        iPhone = 672,
        /// <summary>
        /// 448 is Android (256) plus XamarinDevice (128) plus WinRT (64).
        /// </summary>
        AndroidTablet = 448,
        /// <summary>
        /// 704 is iOS (512) plus XamarinDevice (128) plus WinRT (64).
        /// </summary>
        iPad = 704,
        WebClient = 1024,
        BookingsPanel = 2048,
    }
}
