/*
 * Renders a query grid for picture types with paging, a sort and a default filter, then checks the
 * query string of the requests the recording handler captured for that endpoint. WaitForQuery
 * polls the shared request list under its lock until the n-th matching request appears or five
 * seconds pass. Setting a column filter has to send a second query that still carries the default
 * filter.
 */
using System.Collections.Specialized;
using System.Web;
using Bunit;
using Velvobex.Portal.Blazor.Shared.Components.Grids;
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Models;
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Queries;

namespace Velvobex.Tests.Shared;

public class QueryGridTests : SharedLibraryContext
{
    private const string QueryPath = "/api/WorkOrder/GetPictureTypes";

    [Fact]
    public void The_grid_sends_its_paging_sort_and_filters_with_the_query()
    {
        var grid = Render<QueryGrid<PictureTypeModel>>(p => p
            .Add(g => g.Query, new GetPictureTypes())
            .Add(g => g.AutoLoad, true)
            .Add(g => g.DefaultPageSize, 25)
            .Add(g => g.DefaultSort, "-Name")
            .Add(g => g.DefaultFilter, "Category=Site"));

        var first = WaitForQuery(1);
        // First page: skip 0 and take equal to the page size of 25.
        Assert.Equal("0", first["skip"]);
        Assert.Equal("25", first["take"]);
        Assert.Equal("Total", first["include"]);
        Assert.Equal("-Name", first["orderBy"]);
        Assert.Equal("Site", first["Category"]);

        // The filter is set through the renderer's dispatcher, and the test expects the grid to
        // send a new query in response.
        grid.InvokeAsync(() => grid.Instance.FilterContext["NameContains"].Filter = "roof");

        var filtered = WaitForQuery(2);
        Assert.Equal("roof", filtered["NameContains"]);
        Assert.Equal("Site", filtered["Category"]);
    }

    /// <summary>The query string of the grid's n-th query, once it has been sent.</summary>
    private NameValueCollection WaitForQuery(int n)
    {
        var deadline = DateTime.UtcNow.AddSeconds(5);
        while (true)
        {
            // Locks the same list the handler locks while adding, since requests can arrive on
            // another thread.
            lock (Requests)
            {
                var queries = Requests.Where(r => r.RequestUri!.AbsolutePath == QueryPath).ToList();
                if (queries.Count >= n)
                    return HttpUtility.ParseQueryString(queries[n - 1].RequestUri!.Query);
            }
            // Fails with a message naming the query once the deadline has passed.
            Assert.True(DateTime.UtcNow < deadline, $"query {n} was not sent");
            Thread.Sleep(20);
        }
    }
}
