/*
 * Declares binary storage over a database connection supplied by the caller: temporary blobs
 * addressed by a string key, and blobs held in a named column of an entity row found by id and
 * table name; each kind can be read as bytes, as a stream, or as a length.
 */
using System.Data;
using System.IO;
 
 
namespace Velvobex.Portal.SyncEngine.Interfaces.Repository
{
    public interface IBlobRepository
    {
        byte[] GetTemporaryBlob(IDbConnection entityConnection, string key);
        
        Stream GetTemporaryBlobStream(IDbConnection entityConnection, string key);
        
        /// <summary>
        /// Writes under the same key that the temporary getters and ClearTemporaryBlob use.
        /// </summary>
        void SetTemporaryBlob(IDbConnection entityConnection, string key, byte[] value);
        
        void SetTemporaryBlob(IDbConnection entityConnection, string key, Stream value);
        
        byte[] GetEntityBlob(IDbConnection entityConnection, object id, string tableName, string columnName);
        
        Stream GetEntityBlobStream(IDbConnection entityConnection, object id, string tableName, string columnName);
        
        long GetTemporaryBlobLength(IDbConnection entityConnection, string key);
        
        long GetEntityBlobLength(IDbConnection entityConnection, object id, string tableName, string columnName);

        byte[] GetBlob(IDbConnection entityConnection, string key);
        
        void ClearTemporaryBlob(IDbConnection entityConnection, string key);
    }
}
