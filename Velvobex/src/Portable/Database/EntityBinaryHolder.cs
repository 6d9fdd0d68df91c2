/*
 * Holds a reference to binary data that lives either in a temporary blob store under a GUID string
 * key or in a named column of an entity row identified by its key value. Writes go through an
 * IBlobRepository resolved from the service provider and are stored under the temp key. Reads use
 * that temp key when one is set, and otherwise use the table, column and id. Blobs shorter than
 * the cache limit are kept in memory after a write or entity read and served from there on later
 * reads. While a temp key is set, Id, TableName and ColumnName report the temp-blob table and its
 * Value column. ResetTempStorage clears the temp blob and can then point the holder at an entity
 * column.
 */
using Velvobex.Portable.Serialization;
using Velvobex.Portal.SyncEngine.Interfaces.Repository;
using Serilog;
using System;
using System.Data;
using System.IO;
using System.Text;
using Microsoft.Extensions.DependencyInjection;

namespace Velvobex.Portable.Database
{
    public class EntityBinaryHolder : IBoisHoldValue
    {
        private static ILogger log = Log.Logger;

        /// <summary>
        /// Blobs strictly shorter than this limit are copied into _smallBlobCache; the column
        /// constructor sets it to 0 when noCaching is passed, so nothing is ever cached.
        /// </summary>
        private readonly int _cachedSize = SmallBlobSize;
        private IServiceProvider _serviceProvider;
        public const string BinaryHolderTableName = "velvobex_BinaryHolderEx";
        /// <summary>
        /// EntityStub turns row strings that start with this marker, followed by a length, into
        /// holders that point at the table's Raw column.
        /// </summary>
        public const string BlobMarker = "*****BLOB*****";
        public const int SmallBlobSize = 20000;
        private byte[] _smallBlobCache;

        /// <summary>
        /// The entity-column reference (id, tableName, columnName) is used only when tempKey is
        /// null or whitespace.
        /// </summary>
        private object id;
        private string tableName;
        private string columnName;
        private string tempKey;
        /// <summary>
        /// True only after SetColumn stored a reference to a table other than the temp-blob table;
        /// GetLength needs it before it asks for an entity blob length.
        /// </summary>
        private bool columnSet;
        /// <summary>
        /// A length supplied at construction; GetLength returns it without calling the repository.
        /// </summary>
        private long? _length;

        /// <summary>
        /// UTF-16 bytes of the marker: 14 characters give 28 bytes.
        /// </summary>
        public static Byte[] BlobMarkerBytes = Encoding.Unicode.GetBytes(BlobMarker);

        public object Id
        {
            get
            {
                // The temp key takes precedence, matching the table and column the other two
                // properties report.
                return tempKey ?? id;
            }
        }

        public string TableName
        {
            get
            {
                if (tempKey != null)
                    return BinaryHolderTableName;
                else
                    return tableName;
            }
        }

        public string ColumnName
        {
            get
            {
                if (tempKey != null)
                    return "Value";
                else
                    return columnName;
            }
        }

        /// <summary>
        /// A Stream input is stored as a temp blob, and an EntityBinaryHolder input shares that
        /// holder's temp key; any other input leaves the holder empty.
        /// </summary>
        public EntityBinaryHolder(object input)
        {
            var stream = input as Stream;
            if (stream != null)
                SetBinary(null, stream);

            var ebh = input as EntityBinaryHolder;
            if (ebh != null) SetBinary(ebh);
        }

        public EntityBinaryHolder(IDbConnection connection, byte[] blob)
        {
            SetBinary(connection, blob);
        }

        public EntityBinaryHolder(Stream stream)
            : this(null, stream)
        {
        }

        public EntityBinaryHolder(IDbConnection connection, Stream stream)
        {
            // A stream that already knows its entity location is recorded as a column reference
            // instead of copying its bytes.
            if (stream is IEntityBinaryStream)
            {
                var entityStream = (IEntityBinaryStream)stream;
                SetColumn(entityStream.PrimaryKeyValue, entityStream.TableName, entityStream.ColumnName);
            }
            else
            {
                SetBinary(connection, stream);
            }
        }

        public EntityBinaryHolder(IServiceProvider serviceProvider, object id, string tableName, string columnName, long? length = null, bool noCaching = false)
        {
            _serviceProvider = serviceProvider;
            SetColumn(id, tableName, columnName);
            _length = length;
            if (noCaching)
                _cachedSize = 0;
        }

        private void SetColumn(object id, string tableName, string columnName)
        {
            // Targeting the temp-blob table itself means the id is a temp key, so it is stored
            // through ToString and later reads use the temporary-blob calls.
            if (tableName == BinaryHolderTableName)
            {
                this.id = null;
                this.tableName = null;
                this.columnName = null;
                this.tempKey = id.ToString();
                this.columnSet = false;
            }
            else
            {
                this.id = id;
                this.tableName = tableName;
                this.columnName = columnName;
                this.tempKey = null;
                this.columnSet = true;
            }
        }

        /// <summary>
        /// Looks up the cache first, then the temp blob, then the entity column; only entity reads
        /// fill the cache here. For example, a 19999-byte blob is cached, but a 20000-byte blob is
        /// not.
        /// </summary>
        public byte[] GetBinary(IDbConnection connection)
        {
            if (_smallBlobCache != null)
                return _smallBlobCache;

            // Only the service-provider constructor assigns _serviceProvider, and every repository
            // call here depends on it.
            var blobRepo = _serviceProvider.GetService<IBlobRepository>();
            if (!string.IsNullOrWhiteSpace(tempKey))
                return blobRepo.GetTemporaryBlob(connection, tempKey);

            byte[] blob = blobRepo.GetEntityBlob(connection, id, tableName, columnName);
            log.Verbose("Blob loaded with length of {0} and temp key {1}.", blob == null ? "null" : blob.Length.ToString(), tempKey ?? "null");
            if (blob != null && blob.Length < _cachedSize)
                _smallBlobCache = blob;

            return blob;
        }

        /// <summary>
        /// Works like GetBinary but returns a stream; a cached blob is served as a fresh
        /// MemoryStream on each call.
        /// </summary>
        public Stream GetBinaryStream(IDbConnection connection)
        {
            if (_smallBlobCache != null)
                return new MemoryStream(_smallBlobCache);

            var blobRepo = _serviceProvider.GetService<IBlobRepository>();
            if (!string.IsNullOrWhiteSpace(tempKey))
                return blobRepo.GetTemporaryBlobStream(connection, tempKey);

            var stream = blobRepo.GetEntityBlobStream(connection, id, tableName, columnName);
            log.Verbose("Blob loaded with length of {0} and temp key {1}.", stream == null ? "null" : stream.CanSeek ? stream.Length.ToString() : "unknown", tempKey ?? "null");
            // A short seekable stream is copied into the cache and then rewound to 0, so the
            // caller still reads it from the start.
            if (stream != null && stream.CanSeek && stream.Length < _cachedSize)
            {
                using (var memStream = new MemoryStream())
                {
                    stream.CopyTo(memStream);
                    _smallBlobCache = memStream.ToArray();
                    stream.Position = 0;
                }
            }

            return stream;
        }

        /// <summary>
        /// An existing temp key is reused, so setting data again overwrites the same temp blob
        /// instead of creating another one.
        /// </summary>
        public void SetBinary(IDbConnection connection, Byte[] binary)
        {
            if (string.IsNullOrWhiteSpace(tempKey))
                tempKey = Guid.NewGuid().ToString();
            log.Verbose("Temp key is {0} for blob of length {1}", tempKey, binary.Length);
            
            _serviceProvider.GetService<IBlobRepository>()
                .SetTemporaryBlob(connection, tempKey, binary);
            
            log.Verbose("Setting blob {0}.", binary == null ? "null" : binary.Length.ToString());
            // The caller's array is cached as it is, without a copy, so later changes to that
            // array also show in the cached data.
            if (binary != null && binary.Length < _cachedSize)
                _smallBlobCache = binary;
        }

        public void SetBinary(IDbConnection connection, Stream stream)
        {
            if (stream is IEntityBinaryStream)
            {
                var entityStream = (IEntityBinaryStream)stream;
                SetColumn(entityStream.PrimaryKeyValue, entityStream.TableName, entityStream.ColumnName);
                return;
            }

            if (string.IsNullOrWhiteSpace(tempKey))
                tempKey = Guid.NewGuid().ToString();

            // The repository reads the stream first; the cache copy then reads from position 0 and
            // restores the position the stream had after that write.
            _serviceProvider.GetService<IBlobRepository>().SetTemporaryBlob(connection, tempKey, stream);
            if (stream != null && stream.CanSeek && stream.Length < _cachedSize)
            {
                using (var memStream = new MemoryStream())
                {
                    var pos = stream.Position;
                    stream.Position = 0;
                    stream.CopyTo(memStream);
                    _smallBlobCache = memStream.ToArray();
                    stream.Position = pos;
                }
            }
        }

        /// <summary>
        /// Only the temp key is shared; this holder's column reference, length and cache stay as
        /// they were.
        /// </summary>
        public void SetBinary(EntityBinaryHolder binaryHolder)
        {
            tempKey = binaryHolder.tempKey;
        }

        public void ResetTempStorage(IDbConnection connection)
        {
            if (tempKey != null)
                _serviceProvider.GetService<IBlobRepository>()
                    .ClearTemporaryBlob(connection, tempKey);

            // After the reset, Id, TableName and ColumnName fall back to the column fields.
            tempKey = null;
        }

        public void ResetTempStorage(IDbConnection connection, object id, string tableName, string columnName)
        {
            // Clears the temp blob before switching to the column, so the new reference is not
            // shadowed by the old temp key.
            ResetTempStorage(connection);
            SetColumn(id, tableName, columnName);
        }

        /// <summary>
        /// Looks up the supplied length first, then the temp blob length, then the entity column
        /// length; it returns 0 when none of them is set.
        /// </summary>
        public long GetLength(IDbConnection connection)
        {
            if (_length != null)
                return _length.Value;

            var blobRepo = _serviceProvider.GetService<IBlobRepository>();
            if (!string.IsNullOrWhiteSpace(tempKey))
                return blobRepo.GetTemporaryBlobLength(connection, tempKey);

            if (columnSet)
                return blobRepo.GetEntityBlobLength(connection, id, tableName, columnName);

            return 0;
        }

        /// <summary>
        /// Provides the value for IBoisHoldValue as a stream read with a null connection.
        /// </summary>
        public object GetValue()
        {
            return GetBinaryStream(null);
        }
    }
}
