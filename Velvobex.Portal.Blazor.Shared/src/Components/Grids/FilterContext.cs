/*
 * Caches one FilterColumnContext per column name for a QueryGrid and forwards their refresh
 * requests to the grid's UpdateFilter. Between BeginInitialize and EndInitialize refreshes are
 * dropped, so columns can be seeded with initial values without querying the grid once per change.
 */
using System.Runtime.CompilerServices;

namespace Velvobex.Portal.Blazor.Shared.Components.Grids;

public class FilterContext<TModel>
{
    public QueryGrid<TModel> QueryGrid { get; }

    private bool _initializing;
    private Dictionary<string,FilterColumnContext<TModel>> _contexts = new ();

    public FilterContext(QueryGrid<TModel> queryGrid)
    {
        QueryGrid = queryGrid;
    }

    public void BeginInitialize()
    {
        _initializing = true;
    }

    public void EndInitialize()
    {
        _initializing = false;
    }

    /// <summary>
    /// Creates a column context on first lookup, so any name is accepted and repeat lookups return
    /// the same instance.
    /// </summary>
    public FilterColumnContext<TModel> this[string name]
    {
        get
        {
            if (!_contexts.ContainsKey(name))
            {
                _contexts.Add(name, new FilterColumnContext<TModel>(this, name));
            }

            return _contexts[name];
        }
    }

    internal Dictionary<string, FilterColumnContext<TModel>> Contexts => _contexts;

    public async Task Clear(bool refresh = false)
    {
        _contexts.Clear();
        if (refresh)
        {
            await Refresh();
        }
    }

    public async Task Refresh()
    {
        if (_initializing)
        {
            return;
        }
        await QueryGrid.UpdateFilter();
    }
}
