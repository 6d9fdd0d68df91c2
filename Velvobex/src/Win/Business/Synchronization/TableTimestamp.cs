/*
 * Holds a table's delete, insert and update timestamps as long values.
 */
namespace Velvobex.Win.Business.Synchronization
{
    public class TableTimestamp
    {
        public string? TableName { get; set; }
        public long DeleteTimestamp { get; set; }
        public long InsertTimestamp { get; set; }
        public long UpdateTimestamp { get; set; }
    }
}
