/*
 * Tallies sync changes per schema table and reports totals over all of them. SyncChangesResult
 * maps each table to a SyncChanges counter set. Each Increment method fetches or creates that
 * table's entry through the locked private lookup and then raises one counter. The total
 * properties add that counter over every entry. SyncTableStatus, SyncResetState and SyncChanges
 * are plain value holders, and SyncResult has no members.
 */
using SyncSchemaTable = Velvobex.Portable.Synchronization.SyncSchemaTable;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Velvobex.Portal.ServiceModel.Synchronization
{
    [DataContract(Namespace = "")]
    public class SyncChangesResult
    {
        /// <summary>
        /// Entries are only ever added here, never removed, so the totals grow over the life of the
        /// object.
        /// </summary>
        private Dictionary<SyncSchemaTable, SyncChanges> tables = new Dictionary<SyncSchemaTable, SyncChanges>();

        public bool IsAuthorized { get; set; }

        /// <summary>
        /// Each total is recomputed on every read by summing over all tables, and it is 0 when no
        /// table has been touched.
        /// </summary>
        public int Changes => tables.Sum(v => v.Value.Changes);
        public int Updated => tables.Sum(v => v.Value.Updated);
        public int Inserted => tables.Sum(v => v.Value.Inserted);
        public int Deleted => tables.Sum(v => v.Value.Deleted);

        public void IncrementChanges(SyncSchemaTable table, int count)
        {
           // Adds count, which may be any int including a negative one, to the table's running
           // Changes. The first lookup creates a zeroed entry if the table is new.
           GetChangesForTable(table).Changes = GetChangesForTable(table).Changes + count;
        }

        public void IncrementInserted(SyncSchemaTable table)
        {
            GetChangesForTable(table).Inserted = GetChangesForTable(table).Inserted + 1;
        }

        public void IncrementUpdated(SyncSchemaTable table)
        {
          GetChangesForTable(table).Updated = GetChangesForTable(table).Updated + 1;
        }

        public void IncrementDeleted(SyncSchemaTable table)
        {
            GetChangesForTable(table).Deleted = GetChangesForTable(table).Deleted + 1;
        }

        /// <summary>
        /// Matches on TableName instead of on the key object. It returns null when no table
        /// matches, and throws InvalidOperationException when two keys share the name. Unlike the
        /// private overload, it never creates an entry.
        /// </summary>
        public SyncChanges GetChangesForTable(string tableName)
        {
            return tables.Where(k => k.Key.TableName == tableName).Select(k => k.Value).SingleOrDefault();    
            }

        /// <summary>
        /// Returns the existing counters for the table, or inserts and returns a fresh zeroed
        /// SyncChanges. The lock on the dictionary makes the check and the add one step, so
        /// concurrent first calls for the same table share one entry.
        /// </summary>
        SyncChanges GetChangesForTable(SyncSchemaTable table)
        {
            lock (tables)
            {
                if (tables.ContainsKey(table))
                {
                    return tables[table];
                }
                else
                {
                    tables.Add(table, new SyncChanges());
                    return tables[table];
                }
            }
        }

        public override string ToString()
        {
            return $"[SyncChangesResult: IsAuthorized={IsAuthorized}, Changes={Changes}, Updated={Updated}, Inserted={Inserted}, Deleted={Deleted}]";
        }
    }

    [DataContract(Namespace = "")]
    public class SyncTableStatus
    {
        public string TableName { get; set; }
        public long Updated { get; set; }
        public long Inserted { get; set; }
        public long Deleted { get; set; }
    }

    [DataContract(Namespace = "")]
    public class SyncResetState
    {
        public string TableName { get; set; }
        public bool ResetUserData { get; set; }
        public bool ResetGroupData { get; set; }
        public bool Skip { get; set; }
        public long Timestamp { get; set; }

        public override string ToString()
        {
            return $"{TableName}: Reset User: {ResetUserData}, Reset Group: {ResetGroupData}, Timestamp: {Timestamp}, Skip: {Skip}";
        }
    }

    /// <summary>
    /// TotalOperations adds Updated, Inserted and Deleted but not Changes. For example, 2 updates,
    /// 3 inserts and 1 delete with Changes at 10 give 6.
    /// </summary>
    public class SyncChanges
    {
        public int Changes { get; set; }
        public int Updated { get; set; }

        public int Inserted { get; set; }

        public int Deleted { get; set; }

        public int TotalOperations { get { return Updated + Inserted + Deleted; }
        }
    }

    [DataContract(Namespace = "")]
    public class SyncResult
    {

    }
}
