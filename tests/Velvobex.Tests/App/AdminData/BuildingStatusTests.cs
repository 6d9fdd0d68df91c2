using Bunit;
using Velvobex.Portal.Blazor.Modals.Administration.Settings;

namespace Velvobex.Tests.App.AdminData;

/// <summary>Buildings: the status filter, Active and Maintenance at first.</summary>
public class BuildingStatusTests : AdminModalContext
{
    [Fact]
    public async Task A_decommissioned_building_is_listed_only_under_its_status()
    {
        await Open<BuildingsModal>();
        See("Library");
        Assert.DoesNotContain("Workshop", Host.Markup);

        Click("Decommissioned");

        See("Workshop");
    }
}
