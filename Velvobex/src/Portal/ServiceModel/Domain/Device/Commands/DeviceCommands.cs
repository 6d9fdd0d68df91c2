using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.Device.Commands
{
    /// <summary>
    /// Lets the device sign in. IsVelvobex marks it as one of the vendor's own devices rather than
    /// a client device; a plain authorisation leaves it false.
    /// </summary>
    [Route("/Device/AuthorizeDevice", "POST")]
    [Authenticate]
    [RequiresAnyRole("GodMode", "KingMode", "Device Manager", "Administrator")]
    public class AuthorizeDevice : UserBoundPortalCommand
    {
        public bool IsVelvobex { get; set; }
    }

    /// <summary>Withdraws the device's authorisation.</summary>
    [Route("/Device/BanDevice", "POST")]
    [Authenticate]
    [RequiresAnyRole("GodMode", "KingMode", "Device Manager", "Administrator")]
    public class BanDevice : UserBoundPortalCommand { }

    [Route("/Device/DeleteDevice", "POST")]
    [Authenticate]
    [RequiresAnyRole("GodMode", "KingMode", "Device Manager", "Administrator")]
    public class DeleteDevice : UserBoundPortalCommand { }

    /// <summary>The device starts sending its positions.</summary>
    [Route("/Device/EnableTracking", "POST")]
    [Authenticate]
    [RequiresAnyRole("GodMode", "KingMode", "Device Manager", "Administrator")]
    public class EnableTracking : UserBoundPortalCommand { }

    [Route("/Device/DisableTracking", "POST")]
    [Authenticate]
    [RequiresAnyRole("GodMode", "KingMode", "Device Manager", "Administrator")]
    public class DisableTracking : UserBoundPortalCommand { }

    /// <summary>
    /// The next three pairs set or clear one of the device's DeviceFlags (ForceSystemSync,
    /// ForceCustomerSync, KillDatabase), which the client acts upon.
    /// </summary>
    [Route("/Device/ForceSystemSync", "POST")]
    [Authenticate]
    [RequiresAnyRole("GodMode", "KingMode", "Device Manager", "Administrator")]
    public class ForceSystemSync : UserBoundPortalCommand { }

    [Route("/Device/CancelSystemSync", "POST")]
    [Authenticate]
    [RequiresAnyRole("GodMode", "KingMode", "Device Manager", "Administrator")]
    public class CancelSystemSync : UserBoundPortalCommand { }

    [Route("/Device/ForceDataSync", "POST")]
    [Authenticate]
    [RequiresAnyRole("GodMode", "KingMode", "Device Manager", "Administrator")]
    public class ForceDataSync : UserBoundPortalCommand { }

    [Route("/Device/CancelDataSync", "POST")]
    [Authenticate]
    [RequiresAnyRole("GodMode", "KingMode", "Device Manager", "Administrator")]
    public class CancelDataSync : UserBoundPortalCommand { }

    /// <summary>The device deletes its local database at its next sync.</summary>
    [Route("/Device/KillDatabase", "POST")]
    [Authenticate]
    [RequiresAnyRole("GodMode", "KingMode", "Device Manager", "Administrator")]
    public class KillDatabase : UserBoundPortalCommand { }

    [Route("/Device/CancelKillDatabase", "POST")]
    [Authenticate]
    [RequiresAnyRole("GodMode", "KingMode", "Device Manager", "Administrator")]
    public class CancelKillDatabase : UserBoundPortalCommand { }

    /// <summary>
    /// Renames the device and sets the user it signs in as; a null AutoLoginModelId clears it.
    /// </summary>
    [Route("/Device/UpdateDevice", "POST")]
    [Authenticate]
    [RequiresAnyRole("GodMode", "KingMode", "Device Manager", "Administrator")]
    public class UpdateDevice : UserBoundPortalCommand
    {
        public string Name { get; set; }
        public Guid? AutoLoginModelId { get; set; }
    }

    /// <summary>
    /// Replaces the device's configuration, e.g. a BookingPanelConfiguration for a booking panel.
    /// </summary>
    [Route("/Device/UpdateDeviceConfiguration", "POST")]
    [Authenticate]
    [RequiresAnyRole("GodMode", "KingMode", "Device Manager", "Administrator")]
    public class UpdateDeviceConfiguration : UserBoundPortalCommand
    {
        public object Configuration { get; set; }
    }
}
