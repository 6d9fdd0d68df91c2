/*
 * Holds saved grid layout settings: a list of column entries, each naming a column, whether it is
 * visible, and an optional size.
 */
#nullable enable

using System.Collections.Generic;

namespace Velvobex.Portal.Blazor.Shared.Components.Grids;

public class QueryGridCustomisation
{
    public QueryGridCustomisation()
    {
        Columns = new List<QueryGridColumnCustomisation>();
    }
    
    public List<QueryGridColumnCustomisation> Columns { get; set; }
}

public class QueryGridColumnCustomisation
{
    public string Column { get; set; }
    public bool Visible { get; set; }
    public int? Size { get; set; }
}
