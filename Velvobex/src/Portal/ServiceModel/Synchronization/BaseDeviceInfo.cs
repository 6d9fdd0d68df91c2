/*
 * Describes a device keyed by DeviceId, with its name, identifier, client type, version,
 * configuration and IP address. IsVelvobexDevice, IsAuthorised and AutoLoginUserId carry [Ignore],
 * so ServiceStack's OrmLite does not map them to columns.
 */
using Velvobex.Portable.Serialization;
using Velvobex.Portal.ServiceModel.Types.Device;
using ServiceStack.DataAnnotations;
using System;

namespace Velvobex.Portal.ServiceModel.Synchronization
{
    public class BaseDeviceInfo
    {
        [PrimaryKey]
        public Guid DeviceId { get; set; }

        public string Name { get; set; }
        public Guid Identifier { get; set; }
        public SyncDeviceType ClientType { get; set; }
        public string Version { get; set; }
        public string Configuration { get; set; }

        [BoisMember(false)]
        [Ignore]
        public bool IsVelvobexDevice { get; set; } 

        public string IpAddress { get; set; }
        
        [BoisMember(false)]
        [Ignore]
        public bool IsAuthorised { get; set; }

        [BoisMember(false)]
        [Ignore]
        public Guid? AutoLoginUserId { get; set; }

    }
}
