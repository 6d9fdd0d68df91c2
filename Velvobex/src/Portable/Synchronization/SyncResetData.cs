/*
 * Data contract naming one table to reset; ToString gives the bare table name, or an empty string
 * when it is null.
 */
using System.Runtime.Serialization;

namespace Velvobex.Portable.Synchronization;

[DataContract(Namespace = "")]
public class SyncResetData
{
    [DataMember(EmitDefaultValue = false)]
    public string? TableName { get; set; }

    public override string ToString()
    {
        return string.Format("{0}", TableName);
    }
}
