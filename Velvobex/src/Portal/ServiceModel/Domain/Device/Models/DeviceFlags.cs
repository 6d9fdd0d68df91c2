using System.ComponentModel;

namespace Velvobex.Portal.ServiceModel.Domain.Device.Models
{
    /// <summary>
    /// Simple flags set at the server to capture and act upon requests back from the client
    /// </summary>
    [Flags]
    public enum DeviceFlags
    {
        [Description("")]
        None = 0,

        [Description("Force System Sync")]
        ForceSystemSync = 1,

        [Description("Force Data Sync")]
        ForceCustomerSync = 2,

        /// <summary>
        /// Equals 3, so it sets both sync requests at once. Clearing it clears both.
        /// </summary>
        [Description("Force All Sync")]
        ForceAllSync = ForceSystemSync | ForceCustomerSync,

        [Description("Transfer Database")]
        TransferDatabase = 4,

        [Description("Kill Database")]
        KillDatabase = 8,

        [Description("Kill Confirmed")]
        KillConfirmed = 16
    }
}
