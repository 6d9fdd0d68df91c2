/*
 * Builds cache key strings for sync links, data batches and table timestamps, plus wildcard
 * patterns that match the keys of one batch.
 */
namespace Velvobex.Win.Business.Synchronization
{
    public static class CacheKeyGenerator
    {
        public static string GetLinkKey(Guid deviceIdentifier)
        {
            var withDashes = deviceIdentifier.ToString();
            var withoutDashes = withDashes.Replace("-", "");
            var linkKey = $"SyncLink-{withoutDashes}";
            return linkKey;
        }

        public static string GetBatchKey(Guid batchId, int batchIndex, string tableName)
        {
            var withoutDashes = batchId.ToString().Replace("-", "");
            // e.g. batch index 3 of table Orders gives "SyncData-" followed by the 32 hex digits,
            // "-Orders-3".
            var batchKey = $"SyncData-{withoutDashes}-{tableName}-{batchIndex}";
            return batchKey;
        }

        public static string GetTimestampKey(Guid batchId, string tableName)
        {
            // Keeps the dashes of the Guid, unlike link and batch keys, and the timestamp pattern
            // keeps them to match.
            var key = $"TimeStamps-{batchId}-{tableName}";
            return key;
        }

        public static string GetAllTimestampsKeyPattern(Guid batchId)
        {
            return $"*TimeStamps-{batchId}-*";
        }

        public static string GetBatchKeyPattern(Guid batchId)
        {
            var withoutDashes = batchId.ToString().Replace("-", "");
            // Matches any key containing the dash-free batch Guid, so it covers batch data keys
            // but not timestamp keys, whose Guid keeps its dashes.
            return $"*{withoutDashes}*";
        }
    }
}
