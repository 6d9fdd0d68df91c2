/*
 * Opens the devices administration entry signed in, drives its rows, row menus, tabs and filters
 * inside the dialog host, and compares what is shown with the device read back from the server.
 * Markers collects map markers by the svg title text of each marker, and the tracking dialog and
 * the location tab both use it. Every wait allows ten seconds because the grid, dialogs and map
 * load asynchronously.
 */
using Bunit;
using Velvobex.Portal.Blazor.Modals.Administration.Security;
using Velvobex.Portal.Blazor.Modals.Device;
using Velvobex.Portal.Blazor.Shared.Components.Inputs;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Domain.Device.Models;
using Velvobex.Portal.ServiceModel.Domain.Device.Queries;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Tests.App.Security;

/// <summary>Administration / Devices: the device actions, the assigned user, the tracking dialog and the map of last positions.</summary>
public class DevicesTests : AssignmentContext
{
    private const string Tablet = "18a00000-0000-4000-8000-000000000001";

    /// <summary>
    /// Unwraps the singleton's Item so tests compare the stored device's fields directly.
    /// </summary>
    private async Task<DeviceModel> Device(string id) => (await Client.GetAsync<QuerySingleton<DeviceModel>>(new GetDeviceById { Id = id })).Item;

    /// <summary>The markers of the map in the component, by their tooltips.</summary>
    private static List<string> Markers(IRenderedComponent<Microsoft.AspNetCore.Components.IComponent> map) =>
        map.FindAll("svg g title").Select(t => t.TextContent).ToList();

    [Fact]
    public async Task A_device_action_sets_the_device_s_state_shown_in_the_list()
    {
        await Open<DevicesModal>();
        await Shows("Site tablet");

        // The selectable row is the row of cells.
        await Act(() => Host.FindAll("tr").First(r => r.TextContent.Contains("Site tablet")).MouseDownAsync(new()));
        await Click("Force System Sync", "button.dropdown-item");

        await Host.WaitForAssertionAsync(() => Assert.NotNull(Host.FindAll("tr").First(r => r.TextContent.Contains("Site tablet")).QuerySelector(".fa-sync")), TimeSpan.FromSeconds(10));
        // Checked after the row shows the sync icon; Equal means the stored flags are exactly
        // ForceSystemSync and no other flag.
        Assert.Equal(DeviceFlags.ForceSystemSync, (await Device(Tablet)).Flags);
    }

    [Fact]
    public async Task The_user_picked_in_the_device_dialog_becomes_its_assigned_user()
    {
        await Open<DevicesModal>();
        await Shows("Van phone");

        await RowAction("Van phone", "Edit");
        // Waits for the device dialog and its user picker inside any dialog, since FindComponent
        // throws while they are not rendered.
        await Host.WaitForAssertionAsync(() => Assert.NotEmpty(Host.FindComponents<DeviceModal>().SelectMany(d => d.FindComponents<DynamicSelect<UserModel>>())), TimeSpan.FromSeconds(10));
        var picker = Host.FindComponent<DeviceModal>().FindComponent<DynamicSelect<UserModel>>();
        // Selects the user by invoking the picker's OnSelectedItemChanged callback with the item,
        // inside the renderer's dispatcher.
        await picker.InvokeAsync(() => picker.Instance.OnSelectedItemChanged.InvokeAsync(picker.Instance.Items.First(u => u.FullName == "Ada Admin")));
        await Click("Save", "button.btn-success");

        await Host.WaitForAssertionAsync(() => Assert.Contains("Ada Admin", Host.FindAll("tr").First(r => r.TextContent.Contains("Van phone")).TextContent), TimeSpan.FromSeconds(10));
        // The assigned user is stored as the edited device's AutoLoginUserId.
        Assert.Equal(Guid.Parse("5a1e0c3e-0000-4000-8000-000000000001"), (await Device("18a00000-0000-4000-8000-000000000002")).AutoLoginUserId);
    }

    [Fact]
    public async Task Track_shows_the_device_s_path_narrowed_to_the_dates_picked_or_preset()
    {
        await Open<DevicesModal>();
        await Shows("Site tablet");

        await RowAction("Site tablet", "Track");
        // Three markers are expected for the range the dialog opens with.
        await Host.WaitForAssertionAsync(() => Assert.Equal(3, Markers(Host.FindComponent<DeviceTrackingModal>()).Count), TimeSpan.FromSeconds(10));
        var dates = Host.FindComponent<DeviceTrackingModal>().FindComponent<InputDateRange>();
        // The fourth argument of the date range's JavaScript creation holds the preset ranges,
        // which must include "2 Days Ago".
        Assert.Contains(JSInterop.Invocations["VelvobexInputDateRange.Create"], i => ((string)i.Arguments[3]).Contains("2 Days Ago"));
        var format = dates.Instance.Options.Format;
        // Dates are formatted with the component's own Format so OnDateChange reads them; the
        // range is 2 May 2024 from 00:00 to 23:59, which leaves a single marker.
        await dates.InvokeAsync(() => dates.Instance.OnDateChange(new DateTime(2024, 5, 2).ToString(format), new DateTime(2024, 5, 2, 23, 59, 0).ToString(format)));

        await Host.WaitForAssertionAsync(() => Assert.Contains("Speed: 12", Assert.Single(Markers(Host.FindComponent<DeviceTrackingModal>()))), TimeSpan.FromSeconds(10));
    }

    [Fact]
    public async Task The_location_tab_marks_each_device_at_its_last_position()
    {
        await Open<DevicesModal>();
        await Shows("Site tablet");

        // The Devices tab, clicked before the map was ever shown, has no map to clear.
        await Click("Devices", "a.nav-link");
        // Location is opened after Devices, so the markers come from the map's first display.
        await Click("Location", "a.nav-link");

        await Host.WaitForAssertionAsync(() => Assert.Equal(3, Markers(Host.FindComponent<DevicesModal>()).Count), TimeSpan.FromSeconds(10));
        // The tooltip ends with the device's name followed by its user's name.
        Assert.Contains(Markers(Host.FindComponent<DevicesModal>()), m => m.EndsWith("Site tablet Wes Client"));
    }

    [Fact]
    public async Task The_status_and_role_filters_narrow_the_list()
    {
        await Open<DevicesModal>();
        await Shows("Site tablet");
        // Spare tablet is hidden under the filters the list starts with.
        await Hides("Spare tablet");

        await Click("Unauthorised");
        await Shows("Spare tablet");
        await Hides("Site tablet");
        // The second Unauthorised click comes before User Manager, so the last two waits see the
        // role filter after it.
        await Click("Unauthorised");
        await Click("User Manager");

        await Shows("Van phone");
        await Hides("Site tablet");
    }
}
