/*
 * Describes a registered device: its identity, authorisation and tracking switches, flags, client
 * type, last and automatic sign-in users, sync times, version, address and free-form
 * configuration. Two read-only properties are derived on each read.
 */
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Device.Models
{
    /// <summary>A device (mobile client, web client or booking panel) registered to the customer.</summary>
    public class DeviceModel : PortalModel
    {
        public string Name { get; set; }
        public Guid Identifier { get; set; }
        /// <summary>
        /// Computed on every read from Identifier in the default hyphenated Guid form.
        /// </summary>
        public string IdentifierString => Identifier.ToString();
        public bool IsAuthorised { get; set; }
        public bool TrackDevice { get; set; }
        public DeviceFlags Flags { get; set; }
        public DeviceClientType ClientType { get; set; }
        public string LastLoginUserName { get; set; }
        public string AutoLoginUserName { get; set; }
        public Guid? AutoLoginUserId { get; set; }
        public DateTimeOffset? LastSyncBegin { get; set; }
        public DateTimeOffset? LastSyncEnd { get; set; }
        /// <summary>
        /// Null until LastSyncEnd is set. It is measured against the clock at read time, so the
        /// value grows between reads. DateTimeOffset subtraction compares instants, so differing
        /// offsets do not skew it.
        /// </summary>
        public TimeSpan? TimeSinceLastSync => LastSyncEnd.HasValue ? DateTimeOffset.Now - LastSyncEnd.Value : null;
        public string Version { get; set; }
        public string IpAddress { get; set; }
        public object Configuration { get; set; }
    }
}
