using Bunit;
using Velvobex.Portal.Blazor.Modals.Administration.Settings;

namespace Velvobex.Tests.App.AdminData;

/// <summary>
/// Locations: the area, building and level filters narrow the list, each picker offering what the one
/// before allows; each location with the names of its area, building and level, found by them.
/// </summary>
public class LocationsTests : AdminModalContext
{
    private void Pick(string name) =>
        Host.WaitForAssertion(() => Host.FindAll(".dropdown-menu button").Single(b => b.TextContent.Trim() == name).Click(), Wait);

    [Fact]
    public async Task The_area_building_and_level_filters_narrow_the_locations()
    {
        await Open<LocationsModal>();
        See("Paint shop");

        Pick("North campus");
        Host.WaitForAssertion(() => Assert.DoesNotContain("Paint shop", Host.Markup), Wait);
        Host.WaitForAssertion(() => Assert.DoesNotContain(Host.FindAll(".dropdown-menu button"), b => b.TextContent.Trim() == "Workshop"), Wait);
        Pick("Library");
        Pick("1 | First floor");

        Host.WaitForAssertion(() => Assert.DoesNotContain("Reading room", Host.Markup), Wait);
        See("Archive");
    }

    [Fact]
    public async Task A_location_is_listed_with_its_area_building_and_level_and_found_by_its_building()
    {
        await Open<LocationsModal>();
        See("Paint shop");

        Host.WaitForAssertion(() => Host.Find("input[placeholder='Type to filter...']").Input("Library"), Wait);

        Host.WaitForAssertion(() => Assert.DoesNotContain("Paint shop", Host.Markup), Wait);
        var archive = Host.FindAll("tbody tr").Single(r => r.TextContent.Contains("Archive")).TextContent;
        Assert.All(new[] { "North campus", "Library", "1 | First floor" }, name => Assert.Contains(name, archive));
    }
}
