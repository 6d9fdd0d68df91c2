/*
 * Describes where an entity's binary content is stored: table, column and primary key.
 */
namespace Velvobex.Portable.Database
{
    public interface IEntityBinaryStream
    {
        string TableName { get; }
        string ColumnName { get; }
        string PrimaryKey { get; }
        object PrimaryKeyValue { get; }
    }
}
