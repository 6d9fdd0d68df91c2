/*
 * Extends SyncData with a filter tree. Each SyncFilter node holds one column condition set by
 * AddFilter plus a list of child nodes. AddOr and AddAnd append a new child marked with that group
 * operator and return it, so a caller builds nested conditions by calling AddFilter on the
 * returned child.
 */
using System.Runtime.Serialization;

namespace Velvobex.Portable.Synchronization;

[DataContract(Namespace = "")]
public class SyncTempData : SyncData
{
    [DataMember(EmitDefaultValue = false)]
    public SyncFilter? Filters { get; set; }
}

[DataContract(Namespace = "")]
public class SyncFilter
{
    public SyncFilter()
    {
        Filters = new List<SyncFilter>();
    }

    [DataMember(EmitDefaultValue = false)]
    public string? ColumnName { get; set; }

    [DataMember(EmitDefaultValue = false)]
    public SyncFilterOperator Operator { get; set; }

    [DataMember(EmitDefaultValue = false)]
    public string? Value { get; set; }

    [DataMember(EmitDefaultValue = false)]
    public List<SyncFilter>? Filters { get; set; }

    [DataMember(EmitDefaultValue = false)]
    public SyncFilterGroupOperator GroupOperator { get; set; }

    public SyncFilter AddOr()
    {
        var filter = new SyncFilter();
        filter.GroupOperator = SyncFilterGroupOperator.Or;
        Filters!.Add(filter);
        return filter;
    }

    public SyncFilter AddAnd()
    {
        var filter = new SyncFilter();
        filter.GroupOperator = SyncFilterGroupOperator.And;
        Filters!.Add(filter);
        return filter;
    }

    public void AddFilter(string columnName, SyncFilterOperator op, string value)
    {
        // Overwrites any condition already on this node, so each node holds at most one.
        ColumnName = columnName;
        Operator = op;
        Value = value;
    }
}
