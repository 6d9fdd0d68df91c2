/*
 * Keeps a row's column values in a dictionary keyed by name, together with a table name that has
 * any "Raw" suffix removed. The schema constructor builds it from a row dictionary and replaces
 * blob-marker strings with EntityBinaryHolder references into the table's Raw counterpart, keyed
 * by the row's primary key value. SetValue skips writes that would not change the stored value;
 * for other writes it stores the value under _syncRoot and then calls the overridable
 * OnPropertyChanged hook. GetEstimatedSize adds up rough byte counts over all stored values.
 * BeginInitialize, EndInitialize and Reset are empty virtual hooks.
 */
using Velvobex.Portable.Serialization;
using Velvobex.Portable.Synchronization;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Velvobex.Portable.Database
{
    public class EntityStub
    {
        private IServiceProvider _provider;
        [BoisMember(true)]
        protected Dictionary<string, object> _values = new Dictionary<string, object>();
        protected readonly object _syncRoot = new object();

        /// <summary>
        /// RawTableName keeps the name exactly as given, while TableName holds the name with "Raw"
        /// stripped.
        /// </summary>
        public string RawTableName { get; set; } 
        public string TableName { get; set; }

        public EntityStub() : this(null) { }

        public EntityStub(string tableName)
        {
            RawTableName = tableName;
            SetTableName(tableName);
        }

        public EntityStub(IServiceProvider provider, SyncSchemaTable table, IDictionary<string, object> rows)
            : this(table.TableName)
        {
            _provider = provider;
            foreach (var kvp in rows)
            {
                var value = kvp.Value;
                var stringValue = value as string;
                if (stringValue != null && stringValue.StartsWith(EntityBinaryHolder.BlobMarker, StringComparison.Ordinal))
                {
                    // Uses "Id" when the schema has no column list; otherwise it uses the first
                    // column flagged as primary key or named Id. If no column matches, the name is
                    // null and the marker string is stored unchanged.
                    var primaryColumnName = table.Columns == null
                                                ? "Id"
                                                : table.Columns.FirstOrDefault(c => c.IsPrimaryKey || c.ColumnName == "Id")
                                                    ?.ColumnName;

                    if (value != null && primaryColumnName != null && value is string)
                    {
                        long length;
                        long? size = null;
                        // The text after the marker is parsed as the length: "*****BLOB*****5120"
                        // gives 5120. If the suffix does not parse, the size stays null and
                        // GetLength asks the repository.
                        if (long.TryParse(stringValue.Substring(EntityBinaryHolder.BlobMarker.Length), out length))
                            size = length;

                        // The holder points at the Raw table, so "Pump" becomes "PumpRaw", under
                        // the column's own name; noCaching keeps these blobs out of memory.
                        var rawTableName = table.TableName + "Raw";
                        value = new EntityBinaryHolder(provider, rows[primaryColumnName], rawTableName, kvp.Key, size, noCaching: true);
                    }
                }

                SetValue(kvp.Key, value);
            }
        }

        /// <summary>
        /// Strips a trailing "Raw": "PumpRaw" gives "Pump" and "Raw" alone gives "". Null or
        /// whitespace names are kept as given.
        /// </summary>
        public void SetTableName(string tableName)
        {
            TableName = tableName;
            if (!string.IsNullOrWhiteSpace(tableName))
                TableName = tableName.EndsWith("Raw") ? tableName.Substring(0, tableName.Length - 3) : tableName;
        }

        [BoisMember(false)]
        public virtual object this[string propertyName]
        {
            get { return GetValue(propertyName); }
            set { SetValue(propertyName, value); }
        }
        
        /// <summary>
        /// Counts each key at 1 byte per character, plus 1 for a null value, the byte length for
        /// arrays and holders, and 2 bytes per character of ToString otherwise. For example, key
        /// "Name" with value "Pump" gives 4 + 8 = 12.
        /// </summary>
        public long GetEstimatedSize()
        {
            long size = 0;
            foreach (var prop in this.GetProperties())
            {
                size += prop.Length; //Approx size as 1 byte per char

                var value = GetValue(prop);
                if (value == null)
                    size += 1;
                else if (value is byte[] || value is EntityBinaryHolder)
                {
                    // A holder's length may come from the repository, called with a null
                    // connection.
                    if (value is EntityBinaryHolder)
                        size += ((EntityBinaryHolder)value).GetLength(null);
                    else
                    {
                        var data = (byte[])value;
                        size += Convert.ToInt64(data.Length);
                    }
                }
                else
                    size += value.ToString().Length * 2; //Approx size as 2 bytes per char
            }

            return size;
        }

        public IEnumerable<string> GetProperties()
        {
            return _values.Keys;
        }

        protected object GetValue(string name)
        {
            object value;
            if (this._values.TryGetValue(name, out value))
                return value;
            return null;
        }

        protected void SetValue(string name, object value)
        {
            SetValue(name, value, true);
        }
        
        protected void SetValue(string name, object value, bool raisePropertyChanged)
        {
            var oldValue = GetValue(name);
            // DBNull is matched by type name and stored as null.
            if (value != null && value.GetType().Name == "DBNull")
                value = null;
            if (_values.ContainsKey(name))
            {
                // An existing key is left alone when both values are null, the same reference, or
                // non-holder values with equal ToString. For example, int 5 does not replace
                // string "5". Holders count as equal only by reference.
                if ((oldValue == null && value == null) 
                    || (oldValue == value)
                    || (oldValue != null 
                        && value != null
                        && oldValue.ToString() == value.ToString()
                        && !(oldValue is EntityBinaryHolder) 
                        && !(value is EntityBinaryHolder)))
                    return;
            }

            lock (_syncRoot)
            {
                if (!_values.ContainsKey(name))
                    _values.Add(name, value);
                else
                {
                    // A second check under the lock uses object.Equals, so it catches values that
                    // became equal after the unlocked test.
                    if (object.Equals(_values[name], value))
                        return;

                    _values[name] = value;
                }
            }
            // The hook runs outside the lock and receives the value read before the write. A new
            // key with a null value still raises it, with null as the old value.
            if (raisePropertyChanged)
                OnPropertyChanged(name, oldValue, value);
        }

        protected virtual void OnPropertyChanged(string propertyName, object oldValue, object newValue) { }

        public virtual void BeginInitialize()
        {
        }

        public virtual void EndInitialize()
        {
        }

        public virtual void Reset()
        {
        }

        public bool HasValue(string columnName)
        {
            return _values.ContainsKey(columnName);
        }

        public virtual void RemoveValue(string columnName)
        {
            // Removal does not call OnPropertyChanged.
            if (HasValue(columnName))
                _values.Remove(columnName);
        }
    }
}
