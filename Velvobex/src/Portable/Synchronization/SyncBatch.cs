/*
 * Holds one batch of entity stubs for a sync, identified by a batch Guid and its index within the
 * set, with an optional table name and size.
 */
using Velvobex.Portable.Database;

namespace Velvobex.Portable.Synchronization;

public class SyncBatch
{
    public Guid Identifier { get; set; }
    public int BatchIndex { get; set; }
    public string? TableName { get; set; }
    public EntityStub[]? Entities { get; set; }
    public long Size { get; set; }

    public SyncBatch() { }

    public SyncBatch(Guid identifier, int batchIndex, EntityStub[] entities)
    {
        Identifier = identifier;
        BatchIndex = batchIndex;
        Entities = entities;
    }
}
