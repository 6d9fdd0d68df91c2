using Bunit;
using Velvobex.Portal.Blazor.Modals.Administration.Settings;

namespace Velvobex.Tests.App.AdminData;

/// <summary>Buildings: the status filter, Active and Maintenance at first.</summary>
public class BuildingStatusTests : AdminModalContext
{
    [Fact]
    public async Task The_seeded_buildings_are_listed_at_first_and_a_decommissioned_one_only_under_its_status()
    {
        await Open<BuildingsModal>();
        See("Library");
        See("Riverside House");
        See("Harbour Point");
        Assert.DoesNotContain("Workshop", Host.Markup);

        Click("Decommissioned");

        See("Workshop");
    }
}
