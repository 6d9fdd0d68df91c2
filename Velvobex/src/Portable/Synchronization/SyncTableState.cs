/*
 * Maps a row of velvobex_TableState, keyed by table name, recording that table's sync state and a
 * first-sync flag.
 */
using ServiceStack.DataAnnotations;

namespace Velvobex.Portable.Synchronization
{
    [Alias("velvobex_TableState")]
    public class SyncTableState
    {
        [PrimaryKey]
        public string TableName { get; set; }

        public SyncState State { get; set; }

        public bool IsFirstSync { get; set; }
        
        public override string ToString()
        {
            return string.Format("{0}: {1}, IsFirstSync: {2}", this.TableName, this.State, this.IsFirstSync);
        }
    }  
}
