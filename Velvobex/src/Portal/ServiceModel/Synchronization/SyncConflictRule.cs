/*
 * Picks which side wins a sync conflict: server or client.
 */
namespace Velvobex.Portal.ServiceModel.Synchronization
{
    public enum SyncConflictRule
    {
        Unknown = 0,
        ServerWins = 1,
        ClientWins = 2
    }
    
}
