/*
 * Describes the synchronized schema and the conversion of values for it. SyncSchema holds the list
 * of SyncSchemaTable entries, finds one by name and splits them into system and customer tables by
 * IsCustomerTable. SyncSchemaColumn maps its SQL type name in DataType to a DbType, a CLR type and
 * a value conversion. It also derives flags such as primary key, parent, timestamp and read-only
 * from its metadata. CastValue converts a value to the column's type, and AssertValue only checks
 * that a value could be read as that type.
 */
using SyncSchemaTable = Velvobex.Portable.Synchronization.SyncSchemaTable;
using Velvobex.Portable.Serialization;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;

namespace Velvobex.Portal.ServiceModel.Synchronization
{

    [DataContract(Namespace = "")]
    public class SyncSchema
    {
        /// <summary>
        /// Starts with an empty list so that lookups, filters and RemoveSystemTables work on a
        /// fresh instance.
        /// </summary>
        public SyncSchema()
        {
            Tables = new List<SyncSchemaTable>();
        }

        [DataMember(EmitDefaultValue = false)]
        public bool IsAuthorized { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public List<SyncSchemaTable> Tables { get; set; }

        /// <summary>
        /// IsTableForName decides what counts as a match. It returns null when nothing matches and
        /// throws InvalidOperationException when more than one table matches.
        /// </summary>
        public SyncSchemaTable GetTable(string tableName)
        {
            return Tables.SingleOrDefault(t => t.IsTableForName(tableName));
        }

        /// <summary>
        /// Yields system tables first, then customer tables. Union also drops duplicates by the
        /// element type's equality, so a table listed twice appears once.
        /// </summary>
        public IEnumerable<SyncSchemaTable> GetAllTables()
        {
            return Tables.Where(t => t.IsCustomerTable == false).Union(Tables.Where(t => t.IsCustomerTable));
        }

        public IEnumerable<SyncSchemaTable> GetCustomerTables()
        {
            return Tables.Where(t => t.IsCustomerTable);
        }

        public IEnumerable<SyncSchemaTable> GetSystemTables()
        {
            return Tables.Where(t => t.IsCustomerTable == false);
        }

        /// <summary>
        /// Shorthand for GetTable, with the same null result and the same exception on duplicates.
        /// </summary>
        public SyncSchemaTable this[string tableName]
        {
            get
            {
                return GetTable(tableName);
            }
        }

        /// <summary>
        /// Removes from Tables in place, leaving only customer tables, so anyone holding this list
        /// sees the change.
        /// </summary>
        public void RemoveSystemTables()
        {
            Tables.RemoveAll(p => p.IsCustomerTable == false);
        }
    }

    [DataContract(Namespace ="")]
    public class SyncSchemaColumn
    {
        [DataMember(EmitDefaultValue = false)]
        public string TableName { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string ColumnName { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string DataType { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public int? MaxLength { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public int? Precision { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public int? Scale { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public int? PrimaryKeyOrdinal { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string Description { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string DefaultValue { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string InternalDataType { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public bool IsDefaultValueExpression { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public SyncConflictRule ConflictRule { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public bool IsCustomerColumn { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public bool IsNullable { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public bool IsIndexed { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public Guid? ReferenceTableId { get; set; }

        [DataMember(EmitDefaultValue = false)]
        [BoisMember(new string[] { "V2" })]
        public bool IsCustom { get; set; }

        [DataMember(EmitDefaultValue = false)]
        [BoisMember(new string[] { "V2" })]
        public ColumnRelationship Relationship { get; set; }

        [DataMember(EmitDefaultValue = false)]
        [BoisMember(new string[] { "V3" })]
        public bool IsComputed { get; set; }

        [DataMember(EmitDefaultValue = false)]
        [BoisMember(new string[] { "V3" })]
        public string ComputedExpression { get; set; }


        /// <summary>
        /// Any set ordinal, including 0, makes the column a primary key.
        /// </summary>
        public bool IsPrimaryKey => PrimaryKeyOrdinal.HasValue;

        /// <summary>
        /// The column is a parent only when Relationship is Parent and one of two cases holds: the
        /// internal type is "ONE" in any letter case with a reference table set, or the column is a
        /// dynamic one. Because &amp;&amp; binds tighter than ||, IsDynamicOne alone is enough
        /// inside the parentheses.
        /// </summary>
        public bool IsParent => Relationship == ColumnRelationship.Parent && (InternalDataType?.ToUpper() == "ONE" && ReferenceTableId.HasValue || IsDynamicOne);

        /// <summary>
        /// Treats binary(8) the same as timestamp, matching the bigint branches in CastValue,
        /// DbType and ClrType.
        /// </summary>
        public bool IsTimeStamp => DataType == "timestamp" ||
            (DataType == "binary" && MaxLength == 8);

        [BoisMember(new string[] { "V5" })]
        public bool AuditOnCreation { get; set; }

        /// <summary>
        /// Because of IsTimeStamp, every binary(8) column is read-only as well.
        /// </summary>
        public bool IsReadOnly => IsTimeStamp || IsComputed;
        /// <summary>
        /// This comparison is case-sensitive, unlike the "ONE" check in IsParent.
        /// </summary>
        public bool IsDynamicOne => InternalDataType == "DynamicOne" || InternalDataType == "DynamicOneText";
        public bool IsDocument => InternalDataType == "Document";
        
        /// <summary>
        /// Converts an incoming value to the column's type. Null stays null, and text types always
        /// get ToString. A conversion that throws returns null, and types not listed come back
        /// unchanged.
        /// </summary>
        public object CastValue(object value)
        {
            if (value == null) return null;

            if (DataType == "nvarchar" || DataType == "char" || DataType == "ntext")
            {
                return value.ToString();
            }

            // Runs after the text check, so an empty string stays empty for nvarchar but becomes
            // null for an int column.
            if (value is string && string.IsNullOrWhiteSpace((string)value)) return null;
   

            try
            {
                if (DataType == "decimal")
                {
                    return Convert.ToDecimal(value);
                }

                if (DataType == "int")
                {
                    return Convert.ToInt32(value);
                }

                if (DataType == "bit")
                {
                    return Convert.ToBoolean(value);
                }

                if (DataType == "bigint" ||
                    DataType == "timestamp" ||
                    (DataType == "binary" && MaxLength == 8))
                {
                    if (value is byte[] bytes)
                    {
                        // Reverses the bytes before BitConverter reads them, so on a little-endian
                        // machine the big-endian bytes 00 00 00 00 00 00 01 00 give 256. With
                        // fewer than 8 bytes BitConverter throws, and the catch turns that into
                        // null.
                        return BitConverter.ToInt64(bytes.Reverse().ToArray(), 0);
                    }
                    else
                    {
                        return Convert.ToInt64(value);
                    }
                }

                if (DataType == "uniqueidentifier")
                {
                    // Any text that is not a Guid throws FormatException, and the catch turns that
                    // into null.
                    return Guid.Parse(value.ToString());
                }

                if (DataType == "datetime")
                {
                    // Reads the value as a tick count from DateTime.MinValue, so 864000000000
                    // ticks, one day, gives the next day. The resulting Kind is Unspecified.
                    return new DateTime(1, 1, 1).AddTicks(Convert.ToInt64(value)); ;
                }

                if (DataType == "datetimeoffset")
                {
                    // Tries the round-trip "O" format first, where AssumeLocal matters only when
                    // the text has no offset. Any other text falls back to DateTimeOffset.Parse
                    // with the current culture.
                    if (DateTimeOffset.TryParseExact(value.ToString(), "O", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out var dt))
                    {
                        return dt;
                    }
                    return DateTimeOffset.Parse(value.ToString());
                }

                // Binary values pass through untouched, with no byte conversion.
                if (DataType == "image" || DataType == "varbinary")
                {
                    return value;
                }
            }
            catch (Exception ex)
            {
                // Overflow, bad format and invalid casts in any branch above all yield null
                // instead of an exception.
                return null;
            }

            // Reached for sql_variant and for any DataType not matched above.
            return value;
        }

        /// <summary>
        /// Prints, for example, "Name nvarchar(50)". A null MaxLength shows empty parentheses.
        /// </summary>
        public override string ToString()
        {
            return $"{ColumnName} {DataType}({MaxLength})";
        }

        /// <summary>
        /// Uses the same type groups as CastValue. sql_variant and unknown names fall back to
        /// String.
        /// </summary>
        public System.Data.DbType DbType
        {
            get
            {
                if (DataType == "nvarchar" || DataType == "char" || DataType == "ntext")
                {
                    return System.Data.DbType.String;
                }
                else if (DataType == "decimal")
                {
                    return System.Data.DbType.Decimal;

                }
                else if (DataType == "int")
                {
                    return System.Data.DbType.Int32;

                }
                else if (DataType == "bit")
                {
                    return System.Data.DbType.Boolean;

                }
                else if (DataType == "bigint" ||
                    DataType == "timestamp" ||
                    (DataType == "binary" && MaxLength == 8))
                {
                    return System.Data.DbType.Int64;

                }
                else if (DataType == "uniqueidentifier")
                {
                    return System.Data.DbType.Guid;

                }
                else if (DataType == "datetime")
                {
                    return System.Data.DbType.DateTime;

                }
                else if (DataType == "datetimeoffset")
                {
                    return System.Data.DbType.DateTimeOffset;

                }
                else if (DataType == "image" || DataType == "varbinary")
                {
                    return System.Data.DbType.Binary;

                }

                return System.Data.DbType.String;
            }
        }

        /// <summary>
        /// Mirrors DbType, except that sql_variant maps to object. Unknown names default to string.
        /// AssertValue picks its checks from this value.
        /// </summary>
        public Type ClrType
        {
            get
            {
                if (DataType == "nvarchar" || DataType == "char" || DataType == "ntext")
                {
                    return typeof(string);
                }
                else if (DataType == "decimal")
                {
                    return typeof(decimal);

                }
                else if (DataType == "int")
                {
                    return typeof(int);

                }
                else if (DataType == "bit")
                {
                    return typeof(bool);

                }
                else if (DataType == "bigint" ||
                    DataType == "timestamp" ||
                    (DataType == "binary" && MaxLength == 8))
                {
                    return typeof(long);

                }
                else if (DataType == "uniqueidentifier")
                {
                    return typeof(Guid);

                }
                else if (DataType == "datetime")
                {
                    return typeof(DateTime);

                }
                else if (DataType == "sql_variant")
                {
                    return typeof(object);

                }
                else if (DataType == "datetimeoffset")
                {
                    return typeof(DateTimeOffset);

                }
                else if (DataType == "image" || DataType == "varbinary")
                {
                    return typeof(byte[]);

                }

                return typeof(string);
            }
        }


        /// <summary>
        /// Returns the same column so that setup calls can be chained.
        /// </summary>
        public SyncSchemaColumn Indexed(bool isIndexed)
        {
            this.IsIndexed = isIndexed;
            return this;
        }

        /// <summary>
        /// Throws InvalidOperationException when a non-null value cannot be read as the column's
        /// CLR type. It checks only and never converts. A value already of that type passes at
        /// once; otherwise its string form must parse. For bool, any long, int, short or byte
        /// passes, so 5 is accepted, while the text "1" fails because bool.TryParse takes only true
        /// or false in any letter case.
        /// </summary>
        public void AssertValue(object value)
        {
            if (value == null) return;

            if (ClrType == typeof(bool) &&
                (!(value is bool) && !(value is long) && !(value is int) && !(value is short) && !(value is byte)) &&
                !bool.TryParse(value.ToString(), out var __r1))
            {
                throw new InvalidOperationException($"Column {ColumnName} is boolean but value '{value.ToString()}' cannot be converted to bool.");
            }

            // decimal.TryParse uses the current culture, so that culture's separators decide which
            // text passes.
            if (ClrType == typeof(decimal) &&
                (!(value is decimal)) &&
                !decimal.TryParse(value.ToString(), out var __r2))
            {
                throw new InvalidOperationException($"Column {ColumnName} is decimal but value '{value.ToString()}' cannot be converted to decimal.");
            }

            // Other numeric types are judged by their text: a long 3 passes, while a long
            // 3000000000 fails the int range.
            if (ClrType == typeof(int) &&
               (!(value is int)) &&
               !int.TryParse(value.ToString(), out var __r3))
            {
                throw new InvalidOperationException($"Column {ColumnName} is int but value '{value.ToString()}' cannot be converted to int.");
            }

            if (ClrType == typeof(long) &&
               (!(value is long)) &&
               !long.TryParse(value.ToString(), out var __r4))
            {
                throw new InvalidOperationException($"Column {ColumnName} is long but value '{value.ToString()}' cannot be converted to long.");
            }

            if (ClrType == typeof(Guid) &&
               (!(value is Guid)) &&
               !Guid.TryParse(value.ToString(), out var __r5))
            {
                throw new InvalidOperationException($"Column {ColumnName} is Guid but value '{value.ToString()}' cannot be converted to Guid.");
            }


            // The length rule applies only to string values, and a null, zero or negative
            // MaxLength skips it. For example, MaxLength 10 with a 12-character string throws.
            if (value is string && (ClrType == typeof(string)) && MaxLength > 0 && ((string)value).Length > MaxLength)
            {
                throw new InvalidOperationException($"Column {ColumnName} has exceeded string length of {MaxLength}, length {((string)value).Length}.");
            }
        }
    }    
}
