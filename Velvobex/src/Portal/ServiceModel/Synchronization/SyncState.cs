/*
 * Ranks sync health; values step by 10, with Critical at 50.
 */
namespace Velvobex.Portal.ServiceModel.Synchronization
{
    public enum SyncState
    {
        Unknown = 0,
        Healthy = 10,
        QueuedForSync = 20,
        Syncing = 30,
        Critical = 50
    }
    
}
