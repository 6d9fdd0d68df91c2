/*
 * Checks which buildings the list shows before and after the Decommissioned status is picked, and
 * that an area posted under a fixed id with a new name shows up in the building list and is found
 * by its search.
 */
using Bunit;
using Velvobex.Portal.Blazor.Modals.Administration.Settings;
using Velvobex.Portal.ServiceModel.Domain.Location.Commands;

namespace Velvobex.Tests.App.AdminData;

/// <summary>Buildings: the status filter, Active and Maintenance at first; each building's area by its present name.</summary>
public class BuildingStatusTests : AdminModalContext
{
    [Fact]
    public async Task The_seeded_buildings_are_listed_at_first_and_a_decommissioned_one_only_under_its_status()
    {
        await Open<BuildingsModal>();
        See("Library");
        See("Riverside House");
        See("Harbour Point");
        // Workshop is absent at first and appears only after Decommissioned is clicked.
        Assert.DoesNotContain("Workshop", Host.Markup);

        Click("Decommissioned");

        See("Workshop");
    }

    [Fact]
    public async Task A_building_shows_its_area_s_present_name_and_is_found_by_it()
    {
        await Open<BuildingsModal>();
        await Client.PostAsync(new CreateUpdateArea { Id = "18a0a000-0000-4000-8000-000000000001", Code = "N", Name = "North quad" });
        See("Harbour Point");

        Search("North quad");

        // Harbour Point must drop out, while exactly one row, the one holding North quad, remains.
        Host.WaitForAssertion(() => Assert.DoesNotContain("Harbour Point", Host.Markup), Wait);
        Assert.Contains("North quad", Assert.Single(Host.FindAll("tbody tr")).TextContent);
    }
}
