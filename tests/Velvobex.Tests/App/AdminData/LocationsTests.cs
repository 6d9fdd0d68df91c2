using Bunit;
using Velvobex.Portal.Blazor.Modals.Administration.Settings;

namespace Velvobex.Tests.App.AdminData;

/// <summary>Locations: the area, building and level filters narrow the list, each picker offering what the one before allows.</summary>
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
}
