/*
 * Tags client devices with bit flags and a display Description for each. Composite members OR a
 * platform bit, XamarinDevice (128) and a form-factor bit, WP8 (32) for phones or WinRT (64) for
 * tablets.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Velvobex.Portal.ServiceModel.Domain.Device.Models;

[Flags]
public enum DeviceClientType
{
    [Description("Server")]
    Server = -1,

    [Description("Unknown")]
    Unknown = 0,

    [Description("Gateway")]
    Gateway = 1,

    [Description("Windows CE")]
    WinCE = 2,

    [Description("Debug Client")]
    DebugClient = 8,

    [Description("Windows Phone 7")]
    WP7 = 16,

    [Description("Phone Form Factor")]
    WP8 = 32,

    [Description("Tablet Form Factor")]
    WinRT = 64,

    [Description("Xamarin Device")]
    XamarinDevice = 128,

    [Description("Android")]
    Android = 256,

    [Description("Android Phone")]
    AndroidPhone = Android | XamarinDevice | WP8,

    [Description("iOS Device")]
    iOS = 512,

    [Description("IPhone")]
    iPhone = iOS | XamarinDevice | WP8,

    [Description("Android Tablet")]
    AndroidTablet = Android | XamarinDevice | WinRT,

    [Description("iPad")]
    iPad = iOS | XamarinDevice | WinRT,

    [Description("Web Client")]
    WebClient = 1024,

    [Description("Booking Panel")]
    BookingPanel = 2048
}
