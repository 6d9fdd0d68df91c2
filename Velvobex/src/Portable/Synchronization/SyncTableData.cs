/*
 * Carries a table's insert, update and delete version numbers as a data contract; members at
 * default values, such as a null name or zero versions, are left out of serialized output.
 */
using System.Runtime.Serialization;

namespace Velvobex.Portable.Synchronization
{
    [DataContract(Namespace = "")]
    public class SyncTableData
    {
        [DataMember(EmitDefaultValue = false)]
        public string TableName { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public long InsertVersion { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public long UpdateVersion { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public long DeleteVersion { get; set; }

        public override string ToString()
        {
            // Formats, for example, as "Pump I(3) U(5) D(0)".
            return string.Format("{0} I({1}) U({2}) D({3})", TableName, InsertVersion, UpdateVersion, DeleteVersion);
        }
    }
}
