/*
 * Caches header column contexts by name for a QueryGrid and turns their sort orders into a
 * comma-separated sort expression, where a leading minus marks descending.
 */
using System.Text;

namespace Velvobex.Portal.Blazor.Shared.Components.Grids;

public class HeaderContext<TModel>
{
    public QueryGrid<TModel> QueryGrid { get; }
    private Dictionary<string,HeaderColumnContext<TModel>> _contexts = new ();

    public HeaderContext(QueryGrid<TModel> queryGrid)
    {
        QueryGrid = queryGrid;
    }

    public HeaderColumnContext<TModel> this[string name]
    {
        get
        {
            if (!_contexts.ContainsKey(name))
            {
                _contexts.Add(name, new HeaderColumnContext<TModel>(this, name));
            }

            return _contexts[name];
        }
    }

    internal Dictionary<string, HeaderColumnContext<TModel>> Contexts => _contexts;
    
    /// <summary>
    /// Visits columns in the dictionary's enumeration order and skips unsorted ones. For example,
    /// Date descending then Name ascending gives "-Date,Name", and no sorted column gives an empty
    /// string.
    /// </summary>
    internal string GetSortExpression()
    {
        StringBuilder sb = new StringBuilder();

        foreach (var context in _contexts.Values)
        {
            if (context.SortOrder.HasValue)
            {
                if (!context.SortOrder.Value)
                {
                    sb.Append("-");
                }

                sb.Append(context.Name);
                sb.Append(",");
            }
        }

        if (sb.Length > 0)
        {
            sb = sb.Remove(sb.Length - 1, 1); // remove last comma
        }

        return sb.ToString();
    }

    /// <summary>
    /// Drops all column contexts, so the next indexer lookup creates fresh unsorted ones.
    /// </summary>
    public void Clear()
    {
        _contexts.Clear();
    }
}
