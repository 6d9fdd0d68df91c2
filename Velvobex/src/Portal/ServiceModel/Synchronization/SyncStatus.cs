/*
 * Holds device-level sync status: a device's flag set, plus per-table information in two shapes.
 * One shape has a change count and insert, update and delete versions. The other has optional
 * start and end times of the last sync.
 */
using Velvobex.Portal.ServiceModel.Domain.Device.Models;
using ServiceStack;
using System;
namespace Velvobex.Portal.ServiceModel.Synchronization
{
    public class SyncDeviceFlags
    {
        public Guid DeviceIdentifier { get; set; }
        public DeviceFlags Flags { get; set; }
    }

    public class SyncDeviceInfo
    {
        public Guid DeviceIdentifier { get; set; }
        public SyncDeviceTableInfo[] TableInfo { get; set; }
        public SyncDeviceTableInfoV2[] TableInfoV2 { get; set; }

    }

    public class SyncDeviceTableInfo
    {
        public string TableName { get; set; }
        public int Changes { get; set; }
        public long InsertVersion { get; set; }
        public long DeleteVersion { get; set; }
        public long UpdateVersion { get; set; }

        /// <summary>
        /// Shows only the table name and the change count, not the versions.
        /// </summary>
        public override string ToString()
        {
            return $"{TableName}: Changes: {Changes}";
        }
    }

    public class SyncDeviceTableInfoV2
    {
        public string TableName { get; set; }
        public DateTimeOffset? LastSyncBegin { get; set; }

        public DateTimeOffset? LastSyncEnd { get; set; }
    }

}
