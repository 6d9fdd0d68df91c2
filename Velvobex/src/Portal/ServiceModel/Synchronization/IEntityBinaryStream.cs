namespace Velvobex.Portal.ServiceModel.Synchronization;

/// <summary>
/// Generic interface for mapping entities to binary streams
/// </summary>
public interface IEntityBinaryStream
{
    /// <summary>
    /// Name of the table being handled (include schema)
    /// </summary>
    string TableName { get; }
    /// <summary>
    /// Names the column that holds the binary data.
    /// </summary>
    string ColumnName { get; }
    string PrimaryKey { get; }
    object PrimaryKeyValue { get; }
}
