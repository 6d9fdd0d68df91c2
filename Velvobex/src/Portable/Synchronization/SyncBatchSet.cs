/*
 * Groups the batches of one sync run with record counters and a timestamp; HasData is false when
 * Batches is null or empty.
 */
namespace Velvobex.Portable.Synchronization;

public class SyncBatchSet
{
    public bool HasData()
    {
        return Batches != null && Batches.Length > 0;
    }

    public SyncBatch[]? Batches { get; set; }
    public int ChangeTrackingRecordsConsumed { get; set; }
    public int DataRecordsTransmitted { get; set; }
    public long BatchTimestamp { get; set; }
}
