/*
 * Enums used by the sync contracts: comparison operators for filters, And/Or grouping of filters,
 * a device's sync state and the kind of data conflict. Both filter enums start at 1, so a default
 * of 0 matches no operator.
 */
using Velvobex.Portable.Database;
using Velvobex.Portable.Models;
using ServiceStack;

namespace Velvobex.Portable.Synchronization
{
    // DATA SYNC CONTRACTS

    #region Sync Schema contracts

    public enum SyncFilterOperator
    {
        Equal = 1,
        GreaterThan = 2,
        LessThan = 3,
        GreaterThanEqual = 4,
        LessThanEqual = 5,
        NotEqual = 6,
        Is = 7,
        Like = 8,
    }

    public enum SyncFilterGroupOperator
    {
        And = 1,
        Or = 2
    }

    #endregion

    public enum SyncState
    {
        Unknown = 0,
        Healthy = 10,
        QueuedForSync = 20,
        Syncing = 30,
        Critical = 50,
    }
    #region Sequence synchronisation contracts
    /// <summary>
    /// Each conflict type names the client's action first and the server's second; None (1) is
    /// distinct from Unknown (0), the default.
    /// </summary>
    public enum DataConflictType
    {
        Unknown = 0, None = 1,
        ClientUpdateServerUpdate = 2,
        ClientUpdateServerDelete = 3,
        ClientDeleteServerUpdate = 4
    }

    #endregion
}
