/*
 * Describes one synchronized table: its name, columns, sync direction and SQL filter fragments.
 * Setting TableName also derives the "Raw" and "_CT" companion names, which IsTableForName matches
 * alongside the base name. The column helpers stamp each new SyncSchemaColumn with the current
 * TableName, so TableName should be set before columns are added. The key, change-tracking and
 * lookup members all scan the Columns list. ConvertColumnValue builds bracketed SQL column
 * expressions, substituting a configured converter expression where one exists.
 */
using Velvobex.Portable.Serialization;
using System.Collections.Generic;
using System.Linq;

namespace Velvobex.Portable.Synchronization
{
    public class SyncSchemaTable
    {
        /// <summary>
        /// Null means TombstoneSyncFilter falls back to SyncFilter.
        /// </summary>
        private string _tombstoneSyncFilter;

        private string tableName;
        private string friendlyTableName;


        private string rawTableName;
        private string ctTableName;

        /// <summary>
        /// Maps a column name to the SQL expression that replaces it in select lists.
        /// </summary>
        private Dictionary<string, string> _columnValueConverters;

        public SyncSchemaTable()
        {
            Columns = new List<SyncSchemaColumn>();
        }

        public System.Guid? TableId { get; set; }
        
        public bool IsRenamed { get; set; }
        public string OriginalTableName { get; set; }

        /// <summary>
        /// For example, "Pump" gives "PumpRaw" and "Pump_CT"; null gives "Raw" and "_CT".
        /// </summary>
        public string TableName
        {
            get { return tableName; }
            set
            {
                tableName = value;
                rawTableName = value + "Raw";
                ctTableName = value + "_CT";
            }
        }

        public string Name { get; set; }

        public string Description { get; set; }

        public string KeyFormat { get; set; }

        public bool IsCustomerTable { get; set; }

        public List<SyncSchemaColumn> Columns { get; set; }

        public SyncDirection SyncDirection { get; set; }

        public string SyncFilter { get; set; }

        [BoisMember(false)]
        public string SyncTimestampQuery { get; set; }

        [BoisMember("V2")]
        public string SyncTempFilter { get; set; }

        [BoisMember("V4")]
        public bool EnableAudit { get; set; }

        [BoisMember(false)]
        public string TombstoneSyncFilter
        {
            // Returns SyncFilter until a tombstone-specific filter is assigned.
            get { return _tombstoneSyncFilter?? this.SyncFilter; }
            set { _tombstoneSyncFilter = value; }
        }

        [BoisMember(false)]
        public List<KeyValuePair<string, string>> ColumnValueConverters
        {
            // Each get returns a new list, so editing it does not change the table. The setter's
            // ToDictionary throws ArgumentException on duplicate column names.
            get { return _columnValueConverters?.ToList(); }
            set { _columnValueConverters = value?.ToDictionary(v => v.Key, v => v.Value); }
        }

        /// <summary>
        /// ("Pump", "Name") with no converter gives "[Pump].[Name]". With converter "UPPER(x)" it
        /// gives "UPPER(x) as [Name]", and the tableName argument is not used.
        /// </summary>
        public string ConvertColumnValue(string tableName, string columnName)
        {
            if (_columnValueConverters == null || !_columnValueConverters.ContainsKey(columnName))
                return "[" + tableName + "].[" + columnName + "]";
            return _columnValueConverters[columnName] + " as [" + columnName + "]";
        }

        [BoisMember(false)]
        public string AdditionalSyncSelectColumns { get; set; }

        [BoisMember(false)]
        public string AdditionalTombstoneSyncSelectColumns { get; set; }

        [BoisMember(false)]
        public string AdditionalSyncFilterJoins { get; set; }

        [BoisMember(false)]
        public string AdditionalTombstoneSyncFilterJoins { get; set; }

        public bool ChangeTrackingEnabled
        {
            // Change tracking is detected only by the presence of a "__UpdateTimestamp" column.
            get { return Columns.Any(s => s.ColumnName == "__UpdateTimestamp"); }
        }

        public List<SyncSchemaColumn> PrimaryKeyColumns
        {
            get
            {
                // Each call builds a new list in Columns order.
                return Columns.Where(s => s.IsPrimaryKey).ToList();
            }
        }

        public List<SyncSchemaColumn> NonPrimaryKeyColumns
        {
            get
            {
                return Columns.Where(s => !s.IsPrimaryKey).ToList();
            }
        }

        public bool HasColumn(string columnName)
        {
            return Columns.Any(c => c.ColumnName == columnName);
        }

        public SyncSchemaColumn GetColumn(string columnName)
        {
            // Returns null when no column matches, and throws InvalidOperationException if two
            // columns share the name.
            return Columns.SingleOrDefault(c => c.ColumnName == columnName);
        }

        public string FriendlyTableName
        {
            get
            {
                // Computed once and kept in friendlyTableName; later reads return the stored text.
                if (friendlyTableName != null)
                    return friendlyTableName;

                // Known names are matched case-insensitively against fixed display names, so
                // "LookUp" gives "Lookups".
                switch ((TableName ?? string.Empty).ToLowerInvariant())
                {
                    case "look-up":
                    case "lookup":
                        friendlyTableName = "Lookups";
                        break;
                    case "subsystem":
                        friendlyTableName = "Subsystems";
                        break;
                    case "projectsubsystemtype":
                        friendlyTableName = "Project Subsystem Types";
                        break;
                    case "subsystemtype":
                        friendlyTableName = "Subsystem Types";
                        break;
                    case "hierarchy":
                        friendlyTableName = "Hierarchies";
                        break;
                    case "imagesstore":
                        friendlyTableName = "Images";
                        break;
                    case "stockissued":
                        friendlyTableName = "Stock Issues";
                        break;
                    default:
                        if (string.IsNullOrWhiteSpace(TableName))
                            friendlyTableName = "No Name";
                        else
                        {
                            this.friendlyTableName = TableName;
                            if (this.friendlyTableName.StartsWith("velvobex_"))
                                this.friendlyTableName = this.friendlyTableName.Substring(8);
                            var sb = new System.Text.StringBuilder();

                            // Puts a space before each uppercase letter after the first and
                            // appends "s", so "StockItem" gives "Stock Items".
                            foreach (var ch in this.friendlyTableName)
                            {
                                if (char.IsUpper(ch) && sb.Length > 0)
                                    sb.Append(' ');

                                sb.Append(ch);
                            }

                            this.friendlyTableName = sb.Append("s").ToString();
                        }
                        break;
                }

                return friendlyTableName;
            }
        }

        public SyncSchemaColumn this[string columnName]
        {
            get
            {
                return GetColumn(columnName);
            }
        }

        public override string ToString()
        {
            return TableName;
        }

        /// <summary>
        /// Inserts a uniqueidentifier key column defaulting to newid() at position 0, with key
        /// ordinal 1 and not nullable.
        /// </summary>
        public SyncSchemaColumn AddPrimaryKey(string columnName)
        {
            var column = new SyncSchemaColumn()
                             {
                                 ColumnName = columnName, 
                                 DataType = "uniqueidentifier", 
                                 DefaultValue = "newid()", 
                                 MaxLength = null,
                                 Precision = null, 
                                 Scale = null, 
                                 PrimaryKeyOrdinal = 1, 
                                 IsNullable = false,
					             TableName = TableName,
                             };

            Columns.Insert(0, column);

            return column;
        }

        /// <summary>
        /// The AddColumn overloads differ only in whether they set MaxLength and DefaultValue; all
        /// of them append to the end of Columns.
        /// </summary>
        public SyncSchemaColumn AddColumn(string columnName, string dataType, int length, bool isNullable)
        {
            var column = new SyncSchemaColumn()
            {
                ColumnName = columnName,
                DataType = dataType,
                MaxLength = length,
                Precision = null,
                Scale = null,
                IsNullable = isNullable,
                TableName = TableName
            };

            Columns.Add(column);

            return column;
        }

        public SyncSchemaColumn AddColumn(string columnName, string dataType, string defaultExpression, bool isNullable)
        {
            var column = new SyncSchemaColumn()
            {
                ColumnName = columnName,
                DataType = dataType,
                DefaultValue = defaultExpression,
                Precision = null,
                Scale = null,
                IsNullable = isNullable,
                TableName = TableName
            };

            Columns.Add(column);

            return column;
        }

        public SyncSchemaColumn AddColumn(string columnName, string dataType, bool isNullable)
        {
            var column = new SyncSchemaColumn
                             {
                                 ColumnName = columnName,
                                 DataType = dataType,
                                 Precision = null,
                                 Scale = null,
                                 IsNullable = isNullable,
                                 TableName = TableName
                             };

            Columns.Add(column);

            return column;
        }

        /// <summary>
        /// The column is typed sql_variant and marked computed with the given expression.
        /// </summary>
        public SyncSchemaColumn AddComputedColumn(string columnName, string expression)
        {
            var column = new SyncSchemaColumn
            {
                ColumnName = columnName,
                DataType = "sql_variant",
                Precision = null,
                Scale = null,
                IsNullable = false,
                IsComputed = true,
                ComputedExpression = expression,
                TableName = TableName
            };

            // A computed column with the same name is not added again, but the new, unadded column
            // object is still returned.
            if (!Columns.Any(c => c.IsComputed && c.ColumnName == columnName))
            {
                Columns.Add(column);
            }

            return column;
        }

        public SyncSchemaColumn AddColumn(string columnName, string dataType, int length, string defaultExpression, bool isNullable)
        {
            var column = new SyncSchemaColumn()
            {
                ColumnName = columnName,
                DataType = dataType,
                DefaultValue = defaultExpression,
                MaxLength = length,
                Precision = null,
                Scale = null,
                IsNullable = isNullable,
                TableName = TableName
            };

            Columns.Add(column);

            return column;
        }

        public bool IsTableForName(string tableName)
        {
            // Accepts the base name or either derived name, compared case-sensitively; "PumpRaw"
            // matches a table named "Pump".
            return TableName == tableName || rawTableName == tableName || ctTableName == tableName;
        }
    }
}
