/*
 * Sync state for one device: its Guid and two arrays of per-table records, the first with a change
 * count and insert, delete and update versions, the second with last sync begin and end times.
 */
namespace Velvobex.Portable.Synchronization;

public class SyncDeviceInfo
{
    public Guid DeviceIdentifier { get; set; }
    public SyncDeviceTableInfo[]? TableInfo { get; set; }
    public SyncDeviceTableInfoV2[]? TableInfoV2 { get; set; }
}

public class SyncDeviceTableInfo
{
    public string? TableName { get; set; }
    public int Changes { get; set; }
    public long InsertVersion { get; set; }
    public long DeleteVersion { get; set; }
    public long UpdateVersion { get; set; }

    /// <summary>
    /// Shows only the name and change count, e.g. "Orders: Changes: 3".
    /// </summary>
    public override string ToString()
    {
        return string.Format("{0}: Changes: {1}", TableName, Changes);
    }
}

public class SyncDeviceTableInfoV2
{
    public string? TableName { get; set; }
    public DateTimeOffset? LastSyncBegin { get; set; }
    public DateTimeOffset? LastSyncEnd { get; set; }
}
