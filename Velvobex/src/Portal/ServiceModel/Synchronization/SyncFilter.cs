/*
 * Builds a tree of filter conditions. Each node holds one column, operator and value condition, a
 * group operator and a list of child nodes. AddOr and AddAnd append a new child tagged with that
 * group operator and return it, so the caller can set its condition or nest further groups under
 * it.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Velvobex.Portal.ServiceModel.Synchronization;

[DataContract(Namespace = "")]
public class SyncFilter
{
    /// <summary>
    /// Starts with an empty child list so that AddOr and AddAnd can append without a null check.
    /// </summary>
    public SyncFilter()
    {
        Filters = new List<SyncFilter>();
    }

    [DataMember(EmitDefaultValue = false)]
    public string ColumnName { get; set; }

    [DataMember(EmitDefaultValue = false)]
    public SyncFilterOperator Operator { get; set; }

    [DataMember(EmitDefaultValue = false)]
    public string Value { get; set; }

    [DataMember(EmitDefaultValue = false)]
    public List<SyncFilter> Filters { get; set; }

    [DataMember(EmitDefaultValue = false)]
    public SyncFilterGroupOperator GroupOperator { get; set; }

    public SyncFilter AddOr()
    {
        SyncFilter filter = new SyncFilter();
        filter.GroupOperator = SyncFilterGroupOperator.Or;
        Filters.Add(filter);
        return filter;
    }

    public SyncFilter AddAnd()
    {
        SyncFilter filter = new SyncFilter();
        filter.GroupOperator = SyncFilterGroupOperator.And;
        Filters.Add(filter);
        return filter;
    }

    /// <summary>
    /// Overwrites this node's single condition instead of appending one, so calling it twice keeps
    /// only the last column, operator and value.
    /// </summary>
    public void AddFilter(string columnName, SyncFilterOperator op, string value)
    {
        ColumnName = columnName;
        Operator = op;
        Value = value;
    }
}
