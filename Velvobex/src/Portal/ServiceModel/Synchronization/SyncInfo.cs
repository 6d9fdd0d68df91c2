/*
 * Describes who is syncing and which batch: a batch id with the batch count, the device's
 * identifier, type, name, version and flags, an optional user id and a table name.
 */
using Velvobex.Portal.Database.Models;
using Velvobex.Portal.ServiceModel.Domain.Device.Models;
using System;

namespace Velvobex.Portal.ServiceModel.Synchronization
{
    public class SyncInfo
    {
        public Guid BatchId { get; set; }
        public int NumberOfBatches { get; set; }
        public Guid DeviceIdentifier { get; set; }
        public Guid? UserId { get; set; }
        public SyncDeviceType DeviceType { get; set; }
        public string DeviceName { get; set; }
        public string DeviceVersion { get; set; }
        public string TableName { get; set; }
        public DeviceFlags DeviceFlags { get; set; }
    

    }
}
