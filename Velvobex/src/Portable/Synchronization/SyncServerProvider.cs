/*
 * Defines combinable device flags and the server-side contract for authorising a sync, fetching
 * its schema and options, preparing changes, moving table batches, provisioning devices and
 * subscribing them to push notifications.
 */
using System;
using Velvobex.Portable.Models;
using ServiceStack;

namespace Velvobex.Portable.Synchronization
{
    /// <summary>
    /// The bits combine: ForceAllSync (3) equals ForceSystemSync (1) | ForceCustomerSync (2), so
    /// HasFlag(ForceSystemSync) is also true for ForceAllSync; None is implicitly 0.
    /// </summary>
    [Flags]
    public enum DeviceFlags
    {
        None,
        ForceSystemSync = 1,
        ForceCustomerSync = 2,
        ForceAllSync = 3,
        TransferDatabase = 4,
        KillDatabase = 8,
        KillConfirmed = 16,
    }

    public interface IServerSyncProvider
    {
        // sync handshake methods...
        bool IsAuthorized(SyncInfo syncInfo);
        SyncOptions GetDeviceFlags(SyncDeviceInfo syncInfo);
        SyncSchema GetSchema(SyncInfo syncInfo);

        SyncResponse[] PrepareSync(SyncData[] data);
        SyncResponse PrepareSyncV2(SyncData data);

        SyncResponse[] PrepareTempSync(SyncTempData[] data);
        void ProcessChangesFromClient(SyncInfo syncInfo);

        /// <summary>
        /// A batch is addressed by sync identifier, table name and batch index; StoreBatch accepts
        /// a null content length.
        /// </summary>
        SyncBatch GetBatch(Guid identifier, string tableName, int batchIndex);
        void StoreBatch(SyncBatch batch, long? contentLength);

        string Provision(string reference, Velvobex.Portal.ServiceModel.Synchronization.BaseDeviceInfo deviceInfo);
        SyncOptions Started(SyncInfo syncInfo, string ipAddress);
        void Finished(SyncInfo syncInfo);

        SyncTableStatus[] GetTableState(SyncData[] data);

        SyncResetState[] GetResetState(SyncReset data);
        void ClearDeviceFlags(SyncDeviceFlags flags);
        void SubscribeForPushNotifications(Guid deviceIdentifier, string token, string[] tables);
    }
}
