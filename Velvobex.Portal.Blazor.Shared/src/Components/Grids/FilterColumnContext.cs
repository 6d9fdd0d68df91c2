/*
 * Holds one grid column's filter state in two forms: a text or date-range string in Filter, and a
 * list of toggled values in Filters. The parent FilterContext creates and caches each column.
 * Changes reach the grid through that context's Refresh, which asks the QueryGrid to update its
 * filter. Dates are encoded into the same Filter string, so setting a date overwrites any text
 * filter.
 */
namespace Velvobex.Portal.Blazor.Shared.Components.Grids;

public class FilterColumnContext<TModel>
{
    /// <summary>
    /// Backing value for Filter. The date setters and Clear write it directly, so they change it
    /// without the setter's refresh.
    /// </summary>
    private string _filter;
    private DateTimeOffset? _startDate;
    private DateTimeOffset? _endDate;

    public FilterColumnContext(FilterContext<TModel> headerContext, string name)
    {
        FilterContext = headerContext;
        Filters = new List<string>();
        Name = name;
    }
    
    public FilterContext<TModel> FilterContext { get; }
    public List<string> Filters { get; }

    public string Name { get; set; }
    
    public DateTimeOffset? StartDate
    {
        get => _startDate;
        set
        {
            _startDate = value;
            SetDateFilter();
        }
    }
    
    public DateTimeOffset? EndDate
    {
        get => _endDate;
        set
        {
            _endDate = value;
            SetDateFilter();
        }
    }
    
    public string Filter
    {
        get => _filter;
        set
        {
            if (_filter == value)
            {
                return;
            }

            _filter = value;
            // The refresh task is discarded rather than awaited, so the setter returns before the
            // grid has updated.
            _ = FilterContext.Refresh();
        }
    }

    /// <summary>
    /// Rebuilds _filter from the dates as ISO 8601 round-trip strings joined by a comma, without
    /// refreshing. With only a start date the result is a single value; with neither it is an empty
    /// string.
    /// </summary>
    private void SetDateFilter()
    {
        var list = new List<string>();
        if (StartDate.HasValue)
        {
            list.Add(StartDate.Value.ToString("O"));
        }

        if (EndDate.HasValue)
        {
            list.Add(EndDate.Value.ToString("O"));
        }

        _filter = string.Join(',', list);
    }
    
    public async Task FilterDates(DateTimeOffset startDate, DateTimeOffset endDate, bool refresh = true)
    {
        StartDate = startDate;
        EndDate = endDate;
        if (refresh)
        {
            await FilterContext.Refresh(); 
        }
    }

    public async Task FilterDates(bool refresh = true)
    {
        // A half-set range counts as no range, so the text filter is cleared instead.
        if (StartDate == null || EndDate == null)
        {
            await Clear(refresh);
            return;
        }
        await FilterDates(StartDate.Value, EndDate.Value, refresh);
    }

    public bool HasFilter()
    {
        return !string.IsNullOrWhiteSpace(Filter);
    }

    public bool HasFilters()
    {
        return Filters.Any();
    }

    public bool HasToggleFilter(string filter)
    {
        return Filters.Contains(filter);
    }
    
    public async Task ToggleFilter(string filter, bool refresh = true)
    {
        if (Filters.Contains(filter))
        {
            Filters.Remove(filter);
        }
        else
        {
            Filters.Add(filter);
        }

        if (refresh)
        {
            await FilterContext.Refresh();
        }
    }

    public async Task RemoveFilters(bool refresh = true)
    {
        Filters.Clear();
        if (refresh)
        {
            await FilterContext.Refresh();
        }
    }

    public async Task Clear(bool refresh = true)
    {
        _filter = null;
        if (refresh)
        {
            await FilterContext.Refresh();
        }
    }
}
