/*
 * Classifies sync conflicts; values after Unknown are implicit, so None is 1.
 */
namespace Velvobex.Portal.ServiceModel.Synchronization
{
    public enum DataConflictType
    {
        Unknown = 0,
        None,
        ClientUpdateServerUpdate,
        ClientUpdateServerDelete,
        ClientDeleteServerUpdate,
    }
    
}
