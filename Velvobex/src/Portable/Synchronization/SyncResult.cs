/*
 * Tallies sync changes per schema table and exposes totals summed over all tables. The increment
 * methods go through the private GetChangesForTable, which adds a zeroed SyncChanges for a table
 * not seen before while holding a lock on the dictionary. The totals and the public lookup by name
 * read the dictionary without taking that lock. The file also defines plain per-table status and
 * reset-state records, and an empty SyncResult contract.
 */
using System.Runtime.Serialization;

namespace Velvobex.Portable.Synchronization;

[DataContract(Namespace = "")]
public class SyncChangesResult
{
    private Dictionary<SyncSchemaTable, SyncChanges> tables = new Dictionary<SyncSchemaTable, SyncChanges>();
    public bool IsAuthorized { get; set; }
    public int Changes => tables.Sum(v => v.Value.Changes);
    public int Updated => tables.Sum(v => v.Value.Updated);
    public int Inserted => tables.Sum(v => v.Value.Inserted);
    public int Deleted => tables.Sum(v => v.Value.Deleted);

    public void IncrementChanges(SyncSchemaTable table, int count)
    {
        GetChangesForTable(table).Changes += count;
    }

    public void IncrementInserted(SyncSchemaTable table)
    {
        GetChangesForTable(table).Inserted++;
    }

    public void IncrementUpdated(SyncSchemaTable table)
    {
        GetChangesForTable(table).Updated++;
    }

    public void IncrementDeleted(SyncSchemaTable table)
    {
        GetChangesForTable(table).Deleted++;
    }

    public SyncChanges GetChangesForTable(string tableName)
    {
        // Matches on TableName alone; gives null when no table has that name and throws
        // InvalidOperationException if more than one does.
        return tables.Where(k => k.Key.TableName == tableName).Select(k => k.Value).SingleOrDefault()!;
    }

    private SyncChanges GetChangesForTable(SyncSchemaTable table)
    {
        lock (tables)
        {
            // Lookup and insert sit in one locked block so two callers cannot both add the same
            // table, which would make Add throw on the duplicate key.
            if (tables.ContainsKey(table))
            {
                return tables[table];
            }

            tables.Add(table, new SyncChanges());
            return tables[table];
        }
    }

    public override string ToString()
    {
        return string.Format("[SyncChangesResult: IsAuthorized={0}, Changes={1}, Updated={2}, Inserted={3}, Deleted={4}]", IsAuthorized,
            Changes, Updated, Inserted, Deleted);
    }
}

[DataContract(Namespace = "")]
public class SyncTableStatus
{
    public string? TableName { get; set; }
    public long Updated { get; set; }
    public long Inserted { get; set; }
    public long Deleted { get; set; }
}

[DataContract(Namespace = "")]
public class SyncResetState
{
    public string? TableName { get; set; }
    public bool ResetUserData { get; set; }
    public bool ResetGroupData { get; set; }
    public long Timestamp { get; set; }
    public bool Skip { get; set; }

    public override string ToString()
        => $"{TableName}: Reset User: {ResetUserData}, Reset Group: {ResetGroupData}, Timestamp: {Timestamp}, Skip: {Skip}";
}

public class SyncChanges
{
    public int Changes { get; set; }
    public int Updated { get; set; }
    public int Inserted { get; set; }
    public int Deleted { get; set; }
    /// <summary>
    /// Sum of the three operation counters only; Changes is fed separately through IncrementChanges
    /// and is not part of it.
    /// </summary>
    public int TotalOperations => Updated + Inserted + Deleted;
}

[DataContract(Namespace = "")]
public class SyncResult
{
    public SyncResult() { }
}
