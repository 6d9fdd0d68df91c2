/*
 * Drives the Locations admin entry through Open, which signs in and puts a fresh Modal into Host,
 * and checks both the markup and what the server returns through Client. Switch clicks a column
 * switch in the grid's gear menu, then polls Layout until it changes. Layout reads the
 * customisation stored under "QueryGrid-" plus the query type's full name, so each grid's layout
 * is read and written under its own key.
 */
using Bunit;
using ServiceStack;
using Velvobex.Portal.Blazor.Modals.Administration.Security;
using Velvobex.Portal.Blazor.Modals.Administration.Settings;
using Velvobex.Portal.Blazor.Shared.Components.Grids;
using Velvobex.Portal.Blazor.Shared.Components.Inputs;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Queries;
using Velvobex.Portal.ServiceModel.Domain.Location.Queries;
using Velvobex.Portal.ServiceModel.Domain.LookUps.Commands;
using Velvobex.Portal.ServiceModel.Domain.LookUps.Models;
using Velvobex.Portal.ServiceModel.Domain.Navigation.Commands;
using Velvobex.Portal.ServiceModel.Domain.Navigation.Queries;

namespace Velvobex.Tests.App.AdminData;

/// <summary>
/// Locations: the area, building and level filters narrow the list, each picker offering what the one
/// before allows; each location with the names of its area, building and level, found by them; its
/// grid's column layout, kept for its own; the department and risk pickers' own look-ups.
/// </summary>
public class LocationsTests : AdminModalContext
{
    /// <summary>
    /// Single on the exact trimmed text keeps failing, and is retried for up to Wait, while no such
    /// button shows or more than one does.
    /// </summary>
    private void Pick(string name) =>
        Host.WaitForAssertion(() => Host.FindAll(".dropdown-menu button").Single(b => b.TextContent.Trim() == name).Click(), Wait);

    [Fact]
    public async Task The_area_building_and_level_filters_narrow_the_locations()
    {
        await Open<LocationsModal>();
        See("Paint shop");

        // Waiting until Workshop leaves the menu shows that the building list has reloaded for the
        // area, so the next pick lands on the new list.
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

        // Library is a building name, so Archive can match only through its building.
        Search("Library");

        Host.WaitForAssertion(() => Assert.DoesNotContain("Paint shop", Host.Markup), Wait);
        var archive = Host.FindAll("tbody tr").Single(r => r.TextContent.Contains("Archive")).TextContent;
        Assert.All(new[] { "North campus", "Library", "1 | First floor" }, name => Assert.Contains(name, archive));
    }

    /// <summary>Flips the switch of the grid's column in its gear menu, and waits until the server holds the layout the grid saved.</summary>
    private async Task Switch(Type query, string column)
    {
        // The layout read before the click lets the loop tell when the grid's save has reached the
        // server; if the stored layout never changes, the loop fails after 100 tries at 100 ms.
        var before = await Layout(query);
        Host.FindAll(".dropdown-menu form").Single(f => f.Children.Last().TextContent.Trim() == column).QuerySelector(".bootstrap-switch-label")!.Click();
        for (var tries = 0; await Layout(query) == before; tries++)
        {
            Assert.True(tries < 100, $"The server never held the layout with {column} switched.");
            await Task.Delay(100);
        }
    }

    /// <summary>
    /// With nothing stored yet this gives null, so a first save still counts as a change.
    /// </summary>
    private async Task<string> Layout(Type query) =>
        (await Client.GetAsync(new GetUserCustomisation { Key = "QueryGrid-" + query.FullName })).Item?.Customisation;

    private string[] Headers() => Host.FindAll("thead th").Select(h => h.TextContent.Trim()).ToArray();

    [Fact]
    public async Task Columns_switched_off_one_after_another_all_stay_off_after_a_search()
    {
        await Open<LocationsModal>();
        See("Paint shop");
        // Each Switch waits for its own save, so the second starts from a layout that already
        // holds the first.
        foreach (var column in new[] { "Area", "Building" })
            await Switch(typeof(GetLocations), column);

        // Each refresh applies the layout the server holds again.
        Search("Library");
        Host.WaitForAssertion(() => Assert.DoesNotContain("Paint shop", Host.Markup), Wait);
        // Settle waits until the markup stays the same for three checks 150 ms apart, so the
        // background renders are over before the headers are read.
        Host.Settle();

        // [..5] takes the first five headers and throws if fewer show.
        Assert.Equal(new[] { "Edit", "Room Number", "Name", "Location Type", "Level" }, Headers()[..5]);
    }

    [Fact]
    public async Task A_saved_column_order_is_the_order_shown()
    {
        await Open<LocationsModal>();
        See("Paint shop");
        // The layout names the field RoomNumber while the header reads Room Number; Name is put
        // first, against the order the previous test expects.
        var layout = new QueryGridCustomisation { Columns = new() { new() { Column = "Name", Visible = true }, new() { Column = "RoomNumber", Visible = true } } };
        // Posted straight to the server, so only the refresh from the search below can bring it to
        // the screen.
        await Client.PostAsync(new CreateUserCustomisationCommand { Key = "QueryGrid-" + typeof(GetLocations).FullName, Customisation = layout.ToJson() });

        Search("Library");
        Host.WaitForAssertion(() => Assert.DoesNotContain("Paint shop", Host.Markup), Wait);
        Host.Settle();

        Assert.Equal(new[] { "Name", "Room Number" }, Headers().Where(h => h is "Name" or "Room Number"));
    }

    [Fact]
    public async Task A_column_hidden_in_another_grid_leaves_the_locations_grid_as_it_was()
    {
        // The second Open below signs in again and replaces Host with a new Modal.
        await Open<DataGroupsModal>();
        See("North region");
        await Switch(typeof(GetDataGroups), "Name");

        await Open<LocationsModal>();
        See("Paint shop");
        Host.Settle();

        // Name must still show, because each grid reads only its own key.
        Assert.Contains("Name", Headers());
    }

    [Fact]
    public async Task The_department_and_risk_pickers_each_offer_only_their_own_look_ups()
    {
        await Open<LocationsModal>();
        // Added after the list opens but before the dialog, so the dialog's own load must fetch
        // it.
        await Client.PostAsync(new CreateUpdateLookUp { Id = Guid.NewGuid().ToString(), Code = "EST", Key = "EST", Name = "Estates", PrimaryFilter = "Department" });
        Click("Add location");

        // ToDictionary throws if two pickers share a field name.
        var offered = Dialog<LocationModal>().FindComponents<DynamicSelect<LookUpModel>>().ToDictionary(p => p.Instance.FieldName, p => p.Instance.Items.Select(l => l.Name).ToList());

        Assert.Contains("Estates", offered["DepartmentId"]);
        Assert.DoesNotContain("High risk", offered["DepartmentId"]);
        Assert.Contains("High risk", offered["RiskId"]);
        Assert.DoesNotContain("Estates", offered["RiskId"]);
    }
}
