/*
 * Describes the synced database schema: SyncSchema holds the table list and splits customer tables
 * from system tables, while SyncSchemaColumn describes one column. A column maps its SQL type name
 * to a DbType, a CLR type, a conversion of incoming values and a validation, and CastValue, DbType
 * and ClrType test DataType with nearly the same chain of string comparisons, so a new SQL type
 * must be added to each. Unknown type names fall back to string in DbType and ClrType and pass
 * through unchanged in CastValue.
 */
using System.Data;
using System.Globalization;
using System.Runtime.Serialization;
using Velvobex.Portable.Models;
using Velvobex.Portable.Serialization;

namespace Velvobex.Portable.Synchronization;

[DataContract(Namespace = "")]
public class SyncSchema
{
    public SyncSchema()
    {
        // Starts with an empty list so a new schema can be filled and queried straight away.
        Tables = new List<SyncSchemaTable>();
    }

    [DataMember(EmitDefaultValue = false)]
    public bool IsAuthorized { get; set; }

    [DataMember(EmitDefaultValue = false)]
    public List<SyncSchemaTable> Tables { get; set; }

    public SyncSchemaTable GetTable(string tableName)
    {
        // Asks each table through IsTableForName; gives null when none matches and throws if more
        // than one does.
        return Tables.SingleOrDefault(t => t.IsTableForName(tableName))!;
    }

    public IEnumerable<SyncSchemaTable> GetAllTables()
    {
        // Lists system tables before customer tables; Union also drops repeated entries, so a
        // table listed twice appears once.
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

    public SyncSchemaTable this[string tableName] => GetTable(tableName);

    public void RemoveSystemTables()
    {
        // Changes Tables in place, leaving only customer tables.
        Tables.RemoveAll(p => p.IsCustomerTable == false);
    }
}

[DataContract(Namespace = "")]
public class SyncSchemaColumn
{
    [DataMember(EmitDefaultValue = false)]
    public string? TableName { get; set; }

    [DataMember(EmitDefaultValue = false)]
    public string? ColumnName { get; set; }

    [DataMember(EmitDefaultValue = false)]
    public string? DataType { get; set; }

    [DataMember(EmitDefaultValue = false)]
    public int? MaxLength { get; set; }

    [DataMember(EmitDefaultValue = false)]
    public int? Precision { get; set; }

    [DataMember(EmitDefaultValue = false)]
    public int? Scale { get; set; }

    [DataMember(EmitDefaultValue = false)]
    public int? PrimaryKeyOrdinal { get; set; }

    [DataMember(EmitDefaultValue = false)]
    public string? Description { get; set; }

    [DataMember(EmitDefaultValue = false)]
    public string? DefaultValue { get; set; }

    [DataMember(EmitDefaultValue = false)]
    public string? InternalDataType { get; set; }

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
    
    [BoisMember("V2")]
    [DataMember(EmitDefaultValue = false)]
    public bool IsCustom { get; set; }
    
    [BoisMember("V2")]
    [DataMember(EmitDefaultValue = false)]
    public ColumnRelationship Relationship { get; set; }

    [BoisMember("V3")]
    [DataMember(EmitDefaultValue = false)]
    public bool IsComputed { get; set; }

    [BoisMember("V3")]
    [DataMember(EmitDefaultValue = false)]
    public string? ComputedExpression { get; set; }

    /// <summary>
    /// Any ordinal value, zero included, marks the column as part of the primary key.
    /// </summary>
    public bool IsPrimaryKey => PrimaryKeyOrdinal.HasValue;
    

    /// <summary>
    /// True only for a Parent relationship that is either a "ONE" reference with a target table,
    /// matched case-insensitively through ToUpper, or a dynamic one, whose names must match
    /// exactly.
    /// </summary>
    public bool IsParent
    {
        get
        {
            if (Relationship == ColumnRelationship.Parent)
            {
                if (InternalDataType?.ToUpper() == "ONE" && ReferenceTableId != null)
                {
                    return true;
                }

                return IsDynamicOne;
            }

            return false;
        }
    }

    /// <summary>
    /// An 8-byte binary column counts as a timestamp, e.g. binary with MaxLength 8 does but binary
    /// with MaxLength 16 does not.
    /// </summary>
    public bool IsTimeStamp => DataType == "timestamp" || (DataType == "binary" && MaxLength == 8);

    [BoisMember("V5")]
    public bool AuditOnCreation { get; set; }

    public bool IsReadOnly => IsTimeStamp || IsComputed;
    public bool IsDynamicOne => InternalDataType == "DynamicOne" || InternalDataType == "DynamicOneText";
    public bool IsDocument => InternalDataType == "Document";

    /// <summary>
    /// Converts a raw value into the form its DataType needs. Text types are turned into strings
    /// before the blank check, so an empty string stays empty for nvarchar but becomes null for any
    /// other type. A failed conversion in the typed branches returns null instead of throwing, and
    /// image or varbinary values come back as given.
    /// </summary>
    public object? CastValue(object value)
    {
        if (value == null)
        {
            return null;
        }

        if (DataType == "nvarchar" || DataType == "char" || DataType == "ntext")
        {
            return value.ToString();
        }

        // A blank or whitespace-only string means no value for non-text columns, e.g. "  " for an
        // int column gives null.
        if (value is string && string.IsNullOrWhiteSpace((string)value))
        {
            return null;
        }
        else
        {
            try
            {
                if (DataType == "decimal")
                {
                    return Convert.ToDecimal(value);
                }
                else if (DataType == "int")
                {
                    return Convert.ToInt32(value);
                }
                else if (DataType == "bit")
                {
                    return Convert.ToBoolean(value);
                }
                else if (DataType == "bigint" || DataType == "timestamp" || (DataType == "binary" && MaxLength == 8))
                {
                    // Byte arrays are read big-endian by reversing them first; on a little-endian
                    // machine {0,0,0,0,0,0,0,1} gives 1, and an array shorter than 8 bytes throws
                    // into the catch and yields null.
                    if (value is byte[])
                        return BitConverter.ToInt64(((byte[])value).Reverse().ToArray(), 0);
                    else
                        return Convert.ToInt64(value);
                }
                else if (DataType == "uniqueidentifier")
                {
                    // Parses the string form, so both a Guid and a Guid string work; text that is
                    // not a Guid ends in the catch and gives null.
                    return Guid.Parse(value.ToString()!);
                }
                else if (DataType == "datetime")
                {
                    // Treats the value as a tick count from the start of year 1, e.g. 864000000000
                    // ticks is exactly one day later.
                    return new DateTime(1, 1, 1).AddTicks(Convert.ToInt64(value));
                }
                else if (DataType == "datetimeoffset")
                {
                    DateTimeOffset result;
                    // Tries the round-trip "O" format with the invariant culture first, taking a
                    // missing offset as local time, then a general parse in the current culture,
                    // whose failure lands in the catch.
                    if (DateTimeOffset.TryParseExact(value.ToString(), "O",
                        (IFormatProvider)CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out result))
                        return (DateTimeOffset?)result;
                    return DateTimeOffset.Parse(value.ToString()!);
                }
                else if (DataType == "image" || DataType == "varbinary")
                    return value;
            }
            catch (Exception)
            {
                return null;
            }
        }

        // Reached by types outside the chain, such as sql_variant, an unknown name or a null
        // DataType, which keep the value unchanged.
        return value;
    }

    public override string ToString()
    {
        return string.Format("{0} {1}({2})", ColumnName, DataType, MaxLength);
    }

    /// <summary>
    /// Maps DataType to a DbType; sql_variant and unknown names fall to String here, whereas
    /// ClrType gives object for sql_variant.
    /// </summary>
    public DbType DbType
    {
        get
        {
            if (DataType == "nvarchar" || DataType == "char" || DataType == "ntext")
                return DbType.String;
            else if (DataType == "decimal")
                return DbType.Decimal;
            else if (DataType == "int")
                return DbType.Int32;
            else if (DataType == "bit")
                return DbType.Boolean;
            else if (DataType == "bigint" || DataType == "timestamp" || (DataType == "binary" && MaxLength == 8))
                return DbType.Int64;
            else if (DataType == "uniqueidentifier")
                return DbType.Guid;
            else if (DataType == "datetime")
                return DbType.DateTime;
            else if (DataType == "datetimeoffset")
                return DbType.DateTimeOffset;
            else if (DataType == "image" || DataType == "varbinary")
                return DbType.Binary;

            return DbType.String;
        }
    }

    public Type ClrType
    {
        get
        {
            if (DataType == "nvarchar" || DataType == "char" || DataType == "ntext")
                return typeof(string);
            else if (DataType == "decimal")
                return typeof(decimal);
            else if (DataType == "int")
                return typeof(int);
            else if (DataType == "bit")
                return typeof(bool);
            else if (DataType == "bigint" || DataType == "timestamp" || (DataType == "binary" && MaxLength == 8))
                return typeof(long);
            else if (DataType == "uniqueidentifier")
                return typeof(Guid);
            else if (DataType == "datetime")
                return typeof(DateTime);
            else if (DataType == "sql_variant")
                return typeof(object);
            else if (DataType == "datetimeoffset")
                return typeof(DateTimeOffset);
            else if (DataType == "image" || DataType == "varbinary")
                return typeof(byte[]);

            return typeof(string);
        }
    }

    /// <summary>
    /// Sets IsIndexed and returns the same column so calls can be chained while a schema is built.
    /// </summary>
    public SyncSchemaColumn Indexed(bool isIndexed)
    {
        IsIndexed = isIndexed;
        return this;
    }

    /// <summary>
    /// Throws InvalidOperationException when a non-null value cannot fit the column's CLR type, or
    /// when a string is longer than a positive MaxLength; DateTime, DateTimeOffset and binary
    /// columns are not checked. A value passes by its runtime type or by parsing its string form.
    /// </summary>
    public void AssertValue(object value)
    {
        if (value == null)
        {
            return;
        }

        bool boolValue;
        // Any long, short, int or byte passes for a bool column whatever its value, as does text
        // such as "true" or "False"; "yes" fails.
        if (ClrType == typeof(bool) && !(value is bool || value is long || value is short || value is int || value is byte || Boolean.TryParse(value.ToString(), out boolValue)))
        {
            throw new InvalidOperationException(string.Format("Column {0} is boolean but value '{1}' cannot be converted to bool.", ColumnName, value.ToString()));
        }

        decimal decimalValue;
        if (ClrType == typeof(decimal) && !(value is decimal || decimal.TryParse(value.ToString(), out decimalValue)))
        {
            throw new InvalidOperationException(string.Format("Column {0} is decimal but value '{1}' cannot be converted to decimal.", ColumnName, value.ToString()));
        }

        int intValue;
        // A value that is not an int still passes when its text parses, e.g. 42L passes but
        // 3000000000L fails.
        if (ClrType == typeof(int) && !(value is int || Int32.TryParse(value.ToString(), out intValue)))
        {
            throw new InvalidOperationException(string.Format("Column {0} is int but value '{1}' cannot be converted to int.", ColumnName, value.ToString()));
        }

        long longValue;
        if (ClrType == typeof(long) && !(value is long || Int64.TryParse(value.ToString(), out longValue)))
        {
            throw new InvalidOperationException(string.Format("Column {0} is long but value '{1}' cannot be converted to long.", ColumnName, value.ToString()));
        }

        Guid guidValue;
        if (ClrType == typeof(Guid) && !(value is Guid || Guid.TryParse(value.ToString(), out guidValue)))
        {
            throw new InvalidOperationException(string.Format("Column {0} is Guid but value '{1}' cannot be converted to Guid.", ColumnName, value.ToString()));
        }

        // The length check applies only to string values; a null, zero or negative MaxLength turns
        // it off, while MaxLength 10 rejects an 11-character string.
        if (value is string && ClrType == typeof(string))
        {
            if (MaxLength > 0)
            {
                if (((string)value).Length > MaxLength)
                {
                    throw new InvalidOperationException(string.Format("Column {0} has exceeded string length of {1}, length {2}.", ColumnName, MaxLength,
                        ((string)value).Length));
                }
            }
        }
    }
}
