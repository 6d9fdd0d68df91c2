/*
 * Tracks one header column's sort direction and its class string, cycles them when the header is
 * clicked, then asks the grid to refresh.
 */
namespace Velvobex.Portal.Blazor.Shared.Components.Grids;

public class HeaderColumnContext<TModel>
{
    public HeaderColumnContext(HeaderContext<TModel> headerContext, string name)
    {
        HeaderContext = headerContext;
        Name = name;
        Class = "sorting";
    }

    public HeaderContext<TModel> HeaderContext { get; }

    public string Name { get; set; }
    public string Class { get; set; }
    public bool? SortOrder { get; set; }


    /// <summary>
    /// Resets every other column to unsorted first, then cycles this one: none to ascending (true),
    /// ascending to descending (false), descending back to none.
    /// </summary>
    public async Task OnClick()
    {
        foreach (var context in HeaderContext.Contexts.Values)
        {
            if (context != this)
            {
                context.SortOrder = null;
                context.Class = "sorting";
            }
        }

        if (SortOrder == null)
        {
            SortOrder = true;
            Class = "sorting_asc";
        }
        else if (SortOrder.Value)
        {
            SortOrder = false;
            Class = "sorting_desc";
        }
        else
        {
            SortOrder = null;
            Class = "sorting";
        }
        
        await HeaderContext.QueryGrid.Refresh();
    }
}
