/*
 * Shows the devices known to the portal in two tabs: a grid or card list of devices, and a map of
 * where devices were last seen. OnInitialized turns the StatusFilters parameter into status filter
 * buttons and builds preset date ranges. OnParametersSetAsync then loads users, roles and the
 * signed-in user's authentication state, and the render fragments read that state. The authorised
 * and tracking switches change the row in place and then post one command for that device. Bulk
 * actions in the Device Actions menu run one per-device command over every selected row through
 * DeviceMultiFunction and then refresh the grid. The map is only added to the render tree after
 * LoadDeviceLocations sets _mapSelected, so every map call depends on that method having run once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using FisSst.BlazorMaps;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Velvobex.Portal.Blazor.Modals.Device;
using Velvobex.Portal.Blazor.Shared.Components.Administration;
using Velvobex.Portal.Blazor.Shared.Components.Buttons;
using Velvobex.Portal.Blazor.Shared.Components.Displays;
using Velvobex.Portal.Blazor.Shared.Components.Grids;
using Velvobex.Portal.Blazor.Shared.Components.Grids.Columns;
using Velvobex.Portal.Blazor.Shared.Components.Inputs;
using Velvobex.Portal.Blazor.Shared.Components.Menus;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Command;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;
using Velvobex.Portal.Blazor.Shared.Components.Notification.Interfaces;
using Velvobex.Portal.Blazor.Shared.Components.Modals;
using Velvobex.Portal.Blazor.Shared.Extensions;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Queries;
using Velvobex.Portal.ServiceModel.Domain.Authorisation.Models;
using Velvobex.Portal.ServiceModel.Domain.Authorisation.Queries;
using Velvobex.Portal.ServiceModel.Domain.Device.Commands;
using Velvobex.Portal.ServiceModel.Domain.Device.Models;
using Velvobex.Portal.ServiceModel.Domain.Device.Queries;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;

namespace Velvobex.Portal.Blazor.Modals.Administration.Security
{
    /// <summary>
    /// The four role names given here are repeated in the Authorize attribute below and again in
    /// the role check in DeviceFilters that decides whether the Device Actions menu is shown.
    /// </summary>
    [AdministrationModal("Devices",
        "Administration",
        "hdd",
        ModalSize.ExtraLarge,
        true,
        new[] { "GodMode", "KingMode", "Device Manager", "Administrator" },
        true,
        false,
        HasSaveButton = false,
        RequireAuthentication = true)]
    [Authorize(Roles = "GodMode,KingMode,Device Manager,Administrator")]
    [ModelsModal(typeof(DevicesModel),
        "/Settings/Devices")]
    public class DevicesModal: AdministrationComponent
    {
        // A comma-separated list of DeviceStatus names. It is parsed once in OnInitialized, so
        // changing it after the component is created does not change the filter buttons. Its order
        // matters because DeviceFilters renders the buttons last to first.
        [Parameter] 
        public string StatusFilters { get; set; } = "Unauthorised,Authorised";
        
        // Set by the component reference capture in RenderDevicesTab, so it is null until the grid
        // has rendered. DeviceMultiFunction checks for null. SetGridFilters and
        // OnClickDeviceStatusFilter run only from grid events, so the grid already exists when
        // they use it.
        private QueryGrid<DevicesModel> _devicesGrid;
        // Captured from the MapView in RenderLocationTab. That component only exists once
        // _mapSelected is true, which is why ClearMap uses a null-conditional call.
        private MapView _map;
        // The user chosen in the Location tab's selector. RenderLocationTab replaces it on every
        // render with the matching instance from _users, or with a placeholder whose Id is
        // Guid.Empty.
        private UserModel _selectedUser = new UserModel();
        // Filled by GetUsers in OnParametersSetAsync. While it is null, RenderLocationTab leaves
        // out the user selector.
        private List<UserModel> _users;
        // Null until OnParametersSetAsync has loaded it. DeviceFilters checks for null before it
        // reads roles, and RenderDeviceActions reads it without a check because it is only
        // reachable through the menu that check guards.
        private AuthenticationState _authenticationState;
        // Statuses parsed from StatusFilters. The field is readonly, so OnInitialized fills the
        // list in place rather than replacing it.
        private readonly List<DeviceStatus> _statusFilters = new List<DeviceStatus>();
        // Starts as an empty QueryList and is replaced by the GetRoles response. The role dropdown
        // in DeviceFilters binds to its Results.
        private QueryList<RoleModel> _roles = new QueryList<RoleModel>();
        // Collects the name of each role returned by GetRoles. Each call of OnParametersSetAsync
        // appends to it without clearing it first.
        private List<string> _roleFilters = new List<string>();
        // Set to true the first time LoadDeviceLocations runs and never set back to false, so the
        // MapView stays in the render tree from then on.
        private bool _mapSelected = false;
        // The date range picker captured in DeviceFilters. SetGridFilters clears it when the grid
        // resets its filters.
        private InputDateRange _datesFilter;

        // Passed to the InputDateRange in DeviceFilters. Its preset Ranges are added in
        // OnInitialized.
        private InputDateRangeOptions queryDateRangePickerOptions = new InputDateRangeOptions();
        // Runs once per component instance. It parses the status filters and adds three preset
        // date ranges, and both of these must be in place before the first render of DeviceFilters
        // reads them.
        protected override void OnInitialized()
        {
            // A null or blank parameter leaves _statusFilters empty, so no status buttons are
            // rendered.
            if (!string.IsNullOrWhiteSpace(StatusFilters))
            {
                var statuses = StatusFilters.Split(',');
                foreach (var status in statuses)
                {
                    // Names that do not parse as a DeviceStatus are skipped without any message.
                    // For "Unauthorised,Bogus", only Unauthorised is added.
                    if (Enum.TryParse(status, out DeviceStatus filter))
                    {
                        _statusFilters.Add(filter);
                    }
                }
            }

            // month is the first day of the current month. For example, if today is day 17 of
            // month M, month is day 1 of M.
            var today = DateTime.Today;
            var month = new DateTime(today.Year, today.Month, 1);
            // This Month runs from the first of this month to the first of next month.
            queryDateRangePickerOptions.Ranges.Add(new DateRange("This Month", month, month.AddMonths(1)));
            // Last Month runs from the first of the previous month to today minus (Day - 1) days,
            // which is the first of this month. On day 17 that is 16 days back, which gives day 1.
            queryDateRangePickerOptions.Ranges.Add(new DateRange("Last Month", month.AddMonths(-1), DateTime.Today.AddDays(-DateTime.Today.Day+1)));
            // Going back month.DayOfYear - 1 days from the first of the month lands on the first
            // day of the year. For example, a month starting on day 60 of the year goes back 59
            // days to day 1. Adding 12 months then gives the first day of next year as the end of
            // the range.
            queryDateRangePickerOptions.Ranges.Add(new DateRange("This Year", month.AddDays(-month.DayOfYear + 1), month.AddDays(-month.DayOfYear + 1).AddMonths(12)));
        }
        // Runs on every parameter set, not only the first, so users, roles and the authentication
        // state are fetched again each time the parent passes parameters.
        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();

            // The user list is fetched before the spinner is shown, and only the roles and
            // authentication state load inside ExecuteWithSpinner.
            var usersResponse = await Client.GetAsync(new GetUsers());
            _users = usersResponse.Results;

            await ExecuteWithSpinner(async () =>
            {
                _authenticationState = await AuthenticationStateProvider.GetAuthenticationStateAsync();

                _roles = await Client.GetAsync(new GetRoles());

                // Appends role names to _roleFilters. If this runs more than once, the names are
                // added again.
                foreach (var roleModel in _roles.Results)
                {
                    _roleFilters.Add(roleModel.Name);
                }
            });
        }

        // Renders two tabs inside a TabContainer. Selecting Devices clears the map markers, and
        // selecting Location loads every device's location with no user filter. Sequence numbers
        // are fixed per call site so Blazor's diff can match frames between renders.
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TabContainer>(0);
            builder.AddAttribute(1, "CssClass", "h-100");
            builder.AddAttribute(2, "Tabs", (RenderFragment)(tabs =>
            {
                tabs.OpenComponent<Tab>(0);
                tabs.AddAttribute(1, "Title", (string)T["DevicesTabLabel|Devices"]);
                tabs.AddAttribute(2, "OnTabSelected", EventCallback.Factory.Create(this, ClearMap));
                tabs.AddAttribute(3, "ChildContent", (RenderFragment)RenderDevicesTab);
                tabs.CloseComponent();

                tabs.OpenComponent<Tab>(4);
                tabs.AddAttribute(5, "Title", (string)T["LocationTabLabel|Location"]);
                // The lambda calls LoadDeviceLocations with its default argument of null, so the
                // map shows devices for all users whatever the selector currently shows.
                tabs.AddAttribute(6, "OnTabSelected", EventCallback.Factory.Create(this, () => LoadDeviceLocations()));
                tabs.AddAttribute(7, "ChildContent", (RenderFragment)RenderLocationTab);
                tabs.CloseComponent();
            }));
            builder.CloseComponent();
        }

        // Handed to the grid as its ResetFilters callback. It toggles the Authorised status filter
        // on the "DeviceStatus" entry and then clears the date picker. It relies on _datesFilter
        // having been captured, which happens when the filter bar renders.
        private async Task SetGridFilters()
        {
            await _devicesGrid.FilterContext["DeviceStatus"].ToggleFilter(DeviceStatus.Authorised.ToString(), true);
            await _datesFilter.Clear();
        }

        // The map is null until the Location tab has been opened once. In that case this returns a
        // completed task and does nothing.
        private Task ClearMap()
        {
            return _map?.Clear() ?? Task.CompletedTask;
        }

        // Fetches device positions, optionally for one user, and redraws all markers. Setting
        // _mapSelected first makes the next render include the MapView.
        private async Task LoadDeviceLocations(string selectedUserId = null)
        {
            _mapSelected = true;

            // Yields for a short delay. Because the method is an event handler, Blazor re-renders
            // once the handler yields, and that render adds the MapView and captures _map. Without
            // the delay, the first _map.Clear() would run while _map is still null.
            await Task.Delay(1);

            await ExecuteWithSpinner(async () =>
            {
                // A null SelectedUserId asks for every device. OnUserSelected passes a user's Id
                // to limit the results.
                var mapMarkers = await Client.GetAsync(new GetDevicesTracking() { SelectedUserId = selectedUserId });

                // Clears existing markers before adding new ones, so a user-filtered load does not
                // leave markers from the previous load on the map.
                await _map.Clear();

                foreach (var gp in mapMarkers.Results)
                {
                    // Empty when there is no Device or no LastSyncEnd. Otherwise it uses the "g"
                    // format, the current culture's short date plus short time.
                    var date = gp.Device?.LastSyncEnd == null ? string.Empty : $"{gp.Device.LastSyncEnd:g}";
                    // The tooltip falls back to the raw DeviceIdentifier when the tracking record
                    // has no Device attached.
                    var name = gp.Device != null ? gp.Device.Name : gp.DeviceIdentifier;
                    // The default user is used first, then the last logged-in user, then the
                    // literal "User Not Found".
                    var user = gp.DefaultUser != null ? gp.DefaultUser.FullName :
                        gp.LastLoggedUser != null ? gp.LastLoggedUser.FullName : "User Not Found";  

                    // Adding Markers
                    await _map.AddMarker(gp.DeviceIdentifier, new LatLng(gp.Latitude, gp.Longitude),
                        new MarkerOptions()
                        {
                            IconRef = await _map.GetDefaultIcon()
                        });

                    // Looks the marker up by the same DeviceIdentifier key that AddMarker was
                    // given, so the tooltip is attached to the marker just added.
                    var marker = _map.GetMarker(gp.DeviceIdentifier);
                    
                    await _map.AddTooltip(marker, $"{date} {name} {user}");
                }
            });
        }

        // Opens the tracking modal for one device, identified by its identifier string rather than
        // its Id.
        private Task OnTrackDevice(DeviceModel device)
        {
            return ShowModal<DeviceTrackingModal>(new { DeviceIdentifier = device.IdentifierString });
        }

        // Used as the grid's DefaultAction with DevicesModel rows. That method group conversion
        // means a DevicesModel can be passed where a DeviceModel is expected. The grid is only
        // refreshed when the edit modal was not cancelled.
        private async Task OnEditDevice(DeviceModel device)
        {
            var result = await ShowModal<DeviceModal>(new { Id = device.Id });

            if (!result.Cancelled)
            {
                await _devicesGrid.Refresh();
            }
        }

        // Asks for confirmation before posting DeleteDevice for one device. This is the per-row
        // path; the bulk Delete in the Device Actions menu calls DeleteDevice without
        // confirmation.
        private async Task OnDeleteDevice(DeviceModel device)
        {
            var response = await Modal.Show<ConfirmModal>("Confirm Device Deletion", new
            {
                Title = (string)T["DeleteDeviceWarning|Are you sure you want delete this device?"],
                Message = (string)T["DeleteDeviceWarningMessage|This will be permanently deleted and cannot be recovered"],
                UseStandardModal = true
            }).Result;

            // Data is unboxed to bool, so this relies on ConfirmModal returning a bool whenever it
            // is not cancelled.
            if (response.Cancelled == false && (bool)response.Data == true)
            {
                try
                {
                    await Client.PostAsync(new DeleteDevice { Id = device.Id });
                }
                catch (WebServiceException ex)
                {
                    NotificationService.ShowNotification(NotificationType.Error, ex.Message, 2500);
                }

                // The refresh runs even when the delete failed, so the grid always reflects the
                // server's current list after a confirmed attempt.
                await _devicesGrid.Refresh();
            }
        }

        // Flips IsAuthorised on the row and re-renders before the server call, so the switch moves
        // at once. true posts AuthorizeDevice with IsVelvobex left at its default, and false posts
        // BanDevice.
        private async Task OnAuthorisedChanged(DeviceModel device, bool isAuthorised)
        {
            device.IsAuthorised = isAuthorised;
            StateHasChanged();

            try
            {
                if (isAuthorised)
                {
                    await Client.PostAsync(new AuthorizeDevice { Id = device.Id});
                }
                else
                {
                    await Client.PostAsync(new BanDevice { Id = device.Id});
                }
            }
            catch (WebServiceException ex)
            {
                // On a WebServiceException the row is set back to its previous value and
                // re-rendered, so the switch again matches the server. Other exception types are
                // not caught here.
                NotificationService.ShowNotification(NotificationType.Error, ex.Message, 2500);
                device.IsAuthorised = !isAuthorised;
                StateHasChanged();
            }
        }

        // Sets TrackDevice on the row and re-renders at once, then posts EnableTracking or
        // DisableTracking through TrackingEnabled or TrackingDisabled. Those two methods report
        // their own WebServiceExceptions.
        private async Task OnTrackingChanged(DeviceModel device, bool trackDevice)
        {
            device.TrackDevice = trackDevice;
            StateHasChanged();

            try
            {
                if (trackDevice)
                {
                    await TrackingEnabled(device);
                }
                else
                {
                    await TrackingDisabled(device);
                }
            }
            catch (WebServiceException ex)
            {
                NotificationService.ShowNotification(NotificationType.Error, ex.Message, 2500);
                device.TrackDevice = !trackDevice;
                StateHasChanged();
            }
        }

        // Raised by MapView with the key the marker was added under in LoadDeviceLocations, which
        // is the device identifier string.
        private Task OnMarkerSelected(string deviceIdentifier)
        {
            return ShowModal<DeviceTrackingModal>(new { DeviceIdentifier = deviceIdentifier });
        }

        // Stores the chosen user so RenderLocationTab keeps showing it, then reloads the map
        // filtered to that user's Id.
        private async Task OnUserSelected(UserModel userModel)
        {
            _selectedUser = userModel;
            await LoadDeviceLocations(userModel.Id);
        }

        // Replaces the selection with a new UserModel. When no user in _users has the same Id,
        // RenderLocationTab shows the "Select User..." placeholder. The map is then reloaded for
        // all users.
        private async Task ClearFilters()
        {
            _selectedUser = new UserModel();

            await LoadDeviceLocations();
        }

        // Each per-device command helper below posts one command for device.Id. It catches only
        // WebServiceException, writes it to the console and shows a notification with a prefixed
        // message, so a failure never stops a bulk run in DeviceMultiFunction. The switch handlers
        // call these helpers too.
        private async Task TrackingEnabled(DeviceModel device)
        {
            try
            {
                await Client.PostAsync(new EnableTracking { Id = device.Id });
            }
            catch (WebServiceException ex)
            {
                Console.WriteLine(ex);
                NotificationService.ShowNotification(NotificationType.Error, "Failed to enable tracking. " + ex.Message, 2500);
            }
        }

        // Counterpart of TrackingEnabled. It is used by the tracking switch and by the bulk
        // Disable Tracking action.
        private async Task TrackingDisabled(DeviceModel device)
        {
            try
            {
                await Client.PostAsync(new DisableTracking { Id = device.Id });
            }
            catch (WebServiceException ex)
            {
                Console.WriteLine(ex);
                NotificationService.ShowNotification(NotificationType.Error, "Failed to disable tracking. " + ex.Message, 2500);
            }
        }

        // Bulk action and the first half of ResetDevice.
        private async Task ForceSystemSync(DeviceModel device)
        {
            try
            {
                await Client.PostAsync(new ForceSystemSync { Id = device.Id });
            }
            catch (WebServiceException ex)
            {
                Console.WriteLine(ex);
                NotificationService.ShowNotification(NotificationType.Error, "Failed to force system sync. " + ex.Message, 2500);
            }
        }

        // Posts CancelSystemSync. It is offered next to Force System Sync in the Device Actions
        // menu.
        private async Task CancelSystemSync(DeviceModel device)
        {
            try
            {
                await Client.PostAsync(new CancelSystemSync { Id = device.Id });
            }
            catch (WebServiceException ex)
            {
                Console.WriteLine(ex);
                NotificationService.ShowNotification(NotificationType.Error, "Failed to cancel system sync. " + ex.Message, 2500);
            }
        }

        // Bulk action and the second half of ResetDevice.
        private async Task ForceDataSync(DeviceModel device)
        {
            try
            {
                await Client.PostAsync(new ForceDataSync { Id = device.Id });
            }
            catch (WebServiceException ex)
            {
                Console.WriteLine(ex);
                NotificationService.ShowNotification(NotificationType.Error, "Failed to force data sync. " + ex.Message, 2500);
            }
        }

        // Posts CancelDataSync. It is offered next to Force Data Sync in the Device Actions menu.
        private async Task CancelDataSync(DeviceModel device)
        {
            try
            {
                await Client.PostAsync(new CancelDataSync { Id = device.Id });
            }
            catch (WebServiceException ex)
            {
                Console.WriteLine(ex);
                NotificationService.ShowNotification(NotificationType.Error, "Failed to cancel data sync. " + ex.Message, 2500);
            }
        }

        // The bulk-delete path. Unlike OnDeleteDevice it asks for no confirmation and does not
        // refresh the grid itself, because DeviceMultiFunction refreshes the grid after the whole
        // run.
        private async Task DeleteDevice(DeviceModel device)
        {
            try
            {
                await Client.PostAsync(new DeleteDevice { Id = device.Id });
            }
            catch (WebServiceException ex)
            {
                Console.WriteLine(ex);
                NotificationService.ShowNotification(NotificationType.Error, "Failed to delete device. " + ex.Message, 2500);
            }
        }

        // Runs the two syncs one after the other. Because each helper handles its own failure, a
        // failed system sync still goes on to request the data sync.
        private async Task ResetDevice(DeviceModel device)
        {
            await ForceSystemSync(device);
            await ForceDataSync(device);
        }

        // Authorises with IsVelvobex set to true. RenderDeviceActions only offers this to GodMode
        // users.
        private async Task AuthoriseVelvobexDevice(DeviceModel device)
        {
            try
            {
                await Client.PostAsync(new AuthorizeDevice { Id = device.Id, IsVelvobex = true });
            }
            catch (WebServiceException ex)
            {
                Console.WriteLine(ex);
                NotificationService.ShowNotification(NotificationType.Error, "Failed to authroise. " + ex.Message, 2500);
            }
        }

        // Authorises with IsVelvobex set to false. The menu labels it "Authorise as Client" for
        // GodMode users and "Authorise" for everyone else.
        private async Task AuthoriseClientDevice(DeviceModel device)
        {
            try
            {
                await Client.PostAsync(new AuthorizeDevice { Id = device.Id, IsVelvobex = false });
            }
            catch (WebServiceException ex)
            {
                Console.WriteLine(ex);
                NotificationService.ShowNotification(NotificationType.Error, "Failed to authroise. " + ex.Message, 2500);
            }
        }

        // Bulk counterpart of turning the authorised switch off. It posts BanDevice for each
        // selected row.
        private async Task BanDevice(DeviceModel device)
        {
            try
            {
                await Client.PostAsync(new BanDevice { Id = device.Id });
            }
            catch (WebServiceException ex)
            {
                Console.WriteLine(ex);
                NotificationService.ShowNotification(NotificationType.Error, "Failed to ban. " + ex.Message, 2500);
            }
        }

        // Devices whose ClientType is exactly Gateway are skipped without any notification. This
        // is an equality test, unlike the bit test in ClientTypeIcons, so a value that combines
        // Gateway with other bits is still sent KillDatabase.
        private async Task KillDatabase(DeviceModel device)
        {
            if (device.ClientType == DeviceClientType.Gateway)
            {
                return;
            }

            try
            {
                await Client.PostAsync(new KillDatabase { Id = device.Id });
            }
            catch (WebServiceException ex)
            {
                Console.WriteLine(ex);
                NotificationService.ShowNotification(NotificationType.Error, "Failed to kill database. " + ex.Message, 2500);
            }
        }

        // Posts CancelKillDatabase. Unlike KillDatabase, it is sent for every device type.
        private async Task CancelKillDatabase(DeviceModel device)
        {
            try
            {
                await Client.PostAsync(new CancelKillDatabase { Id = device.Id });
            }
            catch (WebServiceException ex)
            {
                Console.WriteLine(ex);
                NotificationService.ShowNotification(NotificationType.Error, "Failed to cancel kill database. " + ex.Message, 2500);
            }
        }

        // Applies one per-device command to every row selected in the grid. It does nothing when
        // the grid is not yet captured or multi-row selection is off. Commands are awaited one at
        // a time inside the spinner, and the grid is refreshed afterwards even when no rows were
        // selected.
        private async Task DeviceMultiFunction(Func<DeviceModel, Task> function)
        {
            if (_devicesGrid == null || _devicesGrid.MultiRowSelection == false)
            {
                return;
            }

            await ExecuteWithSpinner(async () =>
            {
                var devices = _devicesGrid.GetSelectedModels();

                foreach (var device in devices)
                {
                    await function(device);
                }
            });

            await _devicesGrid.Refresh();
        }

        // Keeps Authorised and Unauthorised from being active together. Before toggling the
        // clicked status, it toggles the other one if HasToggleFilter reports it. For example,
        // with Unauthorised active, clicking Authorised first toggles Unauthorised and then
        // toggles Authorised. Other statuses are toggled without this check.
        private async Task OnClickDeviceStatusFilter(DeviceStatus filter)
        {
            if (filter == DeviceStatus.Authorised)
            {
                if (_devicesGrid.FilterContext["DeviceStatus"].HasToggleFilter(DeviceStatus.Unauthorised.ToString()))
                {
                    await _devicesGrid.FilterContext["DeviceStatus"].ToggleFilter(DeviceStatus.Unauthorised.ToString(), true);
                }
            }

            if (filter == DeviceStatus.Unauthorised)
            {
                if (_devicesGrid.FilterContext["DeviceStatus"].HasToggleFilter(DeviceStatus.Authorised.ToString()))
                {
                    await _devicesGrid.FilterContext["DeviceStatus"].ToggleFilter(DeviceStatus.Authorised.ToString(), true);
                }
            }

            await _devicesGrid.FilterContext["DeviceStatus"].ToggleFilter(filter.ToString(), true);
        }

        // Renders the device grid. It queries GetDevices 100 rows per page, sorted by
        // TimeSinceLastSync, with multi-row selection turned on for the bulk actions. IsInstance
        // treats two rows as the same device when their Ids are equal.
        private void RenderDevicesTab(RenderTreeBuilder builder)
        {
            builder.OpenComponent<QueryGrid<DevicesModel>>(0);
            builder.AddAttribute(1, "Query", typeof(GetDevices));
            builder.AddAttribute(2, "ResetFilters", EventCallback.Factory.Create<QueryGrid<DevicesModel>>(this, SetGridFilters));
            builder.AddAttribute(3, "DefaultPageSize", 100);
            builder.AddAttribute(4, "MultiRowSelection", true);
            builder.AddAttribute(5, "IsInstance", new Func<DevicesModel, DevicesModel, bool>((first, second) => first.Id == second.Id));
            builder.AddAttribute(6, "DefaultSort", "TimeSinceLastSync");
            builder.AddAttribute(7, "DefaultGridView", true);
            builder.AddAttribute(8, "DefaultAction", EventCallback.Factory.Create<DevicesModel>(this, OnEditDevice));
            builder.AddAttribute(9, "Columns", (RenderFragment)RenderColumns);
            builder.AddAttribute(10, "Filter", (RenderFragment<FilterContext<DevicesModel>>)DeviceFilters);
            builder.AddAttribute(11, "NoRows", (RenderFragment)(noRows =>
            {
                noRows.OpenElement(0, "td");
                noRows.AddAttribute(1, "class", "d-inline-block col-12");
                noRows.AddContent(2, (string)T["Global_NoDataFoundMessage|No Data Found"]);
                noRows.CloseElement();
            }));
            // The card view gets an empty header.
            builder.AddAttribute(12, "CardHeader", (RenderFragment<HeaderContext<DevicesModel>>)(context => header => { }));
            builder.AddAttribute(13, "Card", (RenderFragment<DevicesModel>)DeviceCard);
            // Captures the grid into _devicesGrid, which the filter handlers, refreshes and bulk
            // actions all use.
            builder.AddComponentReferenceCapture(14, component => _devicesGrid = (QueryGrid<DevicesModel>)component);
            builder.CloseComponent();
        }

        // Declares the grid columns. The authorised and tracking columns render live switches,
        // each wrapped by InEditForm in an EditForm whose model is the row, so every switch gets
        // an EditContext of its own.
        private void RenderColumns(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MenuColumn<DevicesModel>>(0);
            builder.AddAttribute(1, "Name", (string)T["GlobalButtonEdit|Edit"]);
            builder.AddAttribute(2, "Size", 1);
            builder.AddAttribute(3, "Menu", (RenderFragment<DevicesModel>)DeviceMenu);
            builder.CloseComponent();

            builder.OpenComponent<CustomColumn<DevicesModel, bool>>(4);
            builder.AddAttribute(5, "Property", (Expression<Func<DevicesModel, bool>>)(device => device.IsAuthorised));
            builder.AddAttribute(6, "Size", 2);
            builder.AddAttribute(7, "Name", (string)T["AuthorisedFieldLabel|Authorised"]);
            // The grid passes user-check and user-slash icons, while DeviceCard passes check and
            // ban icons to the same switch.
            builder.AddAttribute(8, "Custom", (RenderFragment<DevicesModel>)(device => InEditForm(device, AuthorisedSwitch(device, "fas fa-user-check", "fas fa-user-slash"))));
            builder.CloseComponent();

            builder.OpenComponent<CustomColumn<DevicesModel, DeviceClientType>>(9);
            builder.AddAttribute(10, "Property", (Expression<Func<DevicesModel, DeviceClientType>>)(device => device.ClientType));
            builder.AddAttribute(11, "Size", 2);
            builder.AddAttribute(12, "Custom", (RenderFragment<DevicesModel>)(device => ClientTypeIcons(device, null)));
            builder.CloseComponent();

            builder.OpenComponent<CustomColumn<DevicesModel, bool>>(13);
            builder.AddAttribute(14, "Property", (Expression<Func<DevicesModel, bool>>)(device => device.TrackDevice));
            builder.AddAttribute(15, "Size", 2);
            builder.AddAttribute(16, "Custom", (RenderFragment<DevicesModel>)(device => InEditForm(device, TrackingSwitch(device))));
            builder.CloseComponent();

            builder.OpenComponent<CustomColumn<DevicesModel, DeviceFlags>>(17);
            builder.AddAttribute(18, "Property", (Expression<Func<DevicesModel, DeviceFlags>>)(device => device.Flags));
            builder.AddAttribute(19, "Size", 2);
            builder.AddAttribute(20, "Custom", (RenderFragment<DevicesModel>)(device => FlagIcons(device, null)));
            builder.CloseComponent();

            builder.OpenComponent<PropertyColumn<DevicesModel, string>>(21);
            builder.AddAttribute(22, "Property", (Expression<Func<DevicesModel, string>>)(device => device.IdentifierString));
            builder.AddAttribute(23, "Size", 4);
            builder.AddAttribute(24, "Name", (string)T["DeviceIdentifierFieldLabel|Identifier"]);
            builder.CloseComponent();

            builder.OpenComponent<PropertyColumn<DevicesModel, string>>(25);
            builder.AddAttribute(26, "Property", (Expression<Func<DevicesModel, string>>)(device => device.Name));
            builder.AddAttribute(27, "Size", 2);
            builder.CloseComponent();

            builder.OpenComponent<PropertyColumn<DevicesModel, string>>(28);
            builder.AddAttribute(29, "Property", (Expression<Func<DevicesModel, string>>)(device => device.LastLoginUserName));
            builder.AddAttribute(30, "Size", 3);
            builder.AddAttribute(31, "Name", (string)T["LastLoggedUserFieldLabel|Last Logged User"]);
            builder.CloseComponent();

            builder.OpenComponent<PropertyColumn<DevicesModel, string>>(32);
            builder.AddAttribute(33, "Property", (Expression<Func<DevicesModel, string>>)(device => device.AutoLoginUserName));
            builder.AddAttribute(34, "Size", 3);
            builder.AddAttribute(35, "Name", (string)T["AssignedUserFieldLabel|Assigned User"]);
            builder.CloseComponent();

            builder.OpenComponent<CustomColumn<DevicesModel, DateTimeOffset?>>(36);
            builder.AddAttribute(37, "Property", (Expression<Func<DevicesModel, DateTimeOffset?>>)(device => device.LastSyncBegin));
            builder.AddAttribute(38, "Size", 4);
            // The DateTime part of a DateTimeOffset is its clock time without the offset. The cell
            // therefore shows the stored time, not a conversion to the browser's local time, and
            // it is empty when there is no value.
            builder.AddAttribute(39, "Custom", (RenderFragment<DevicesModel>)(device => cell =>
            {
                if (device.LastSyncBegin.HasValue)
                {
                    cell.OpenElement(0, "span");
                    cell.AddContent(1, device.LastSyncBegin.Value.DateTime.ToString("dd/MM/yyyy HH:mm"));
                    cell.CloseElement();
                }
            }));
            builder.CloseComponent();

            builder.OpenComponent<CustomColumn<DevicesModel, DateTimeOffset?>>(40);
            builder.AddAttribute(41, "Property", (Expression<Func<DevicesModel, DateTimeOffset?>>)(device => device.LastSyncEnd));
            builder.AddAttribute(42, "Size", 4);
            builder.AddAttribute(43, "Custom", (RenderFragment<DevicesModel>)(device => cell =>
            {
                if (device.LastSyncEnd.HasValue)
                {
                    cell.OpenElement(0, "span");
                    cell.AddContent(1, device.LastSyncEnd.Value.DateTime.ToString("dd/MM/yyyy HH:mm"));
                    cell.CloseElement();
                }
            }));
            builder.CloseComponent();

            builder.OpenComponent<CustomColumn<DevicesModel, TimeSpan?>>(44);
            builder.AddAttribute(45, "Property", (Expression<Func<DevicesModel, TimeSpan?>>)(device => device.TimeSinceLastSync));
            builder.AddAttribute(46, "Size", 4);
            builder.AddAttribute(47, "InitialVisible", true);
            builder.AddAttribute(48, "Name", (string)T["TimeSinceLastSyncFieldLabel|Time Since Last Sync"]);
            builder.AddAttribute(49, "Custom", (RenderFragment<DevicesModel>)(device => cell =>
            {
                // Shown only when both TimeSinceLastSync and LastSyncEnd have values. Seconds are
                // dropped. For example, 1 day, 3 hours, 25 minutes and 40 seconds becomes "1d 3h
                // 25m".
                if (device.TimeSinceLastSync.HasValue && device.LastSyncEnd.HasValue)
                {
                    var elapsed = device.TimeSinceLastSync.Value;
                    cell.OpenElement(0, "span");
                    cell.AddContent(1, $"{elapsed.Days}d {elapsed.Hours}h {elapsed.Minutes}m");
                    cell.CloseElement();
                }
            }));
            builder.CloseComponent();

            builder.OpenComponent<PropertyColumn<DevicesModel, string>>(50);
            builder.AddAttribute(51, "Property", (Expression<Func<DevicesModel, string>>)(device => device.Version));
            builder.AddAttribute(52, "Size", 2);
            builder.CloseComponent();

            builder.OpenComponent<PropertyColumn<DevicesModel, string>>(53);
            builder.AddAttribute(54, "Property", (Expression<Func<DevicesModel, string>>)(device => device.IpAddress));
            builder.AddAttribute(55, "Size", 2);
            builder.AddAttribute(56, "InitialVisible", false);
            builder.CloseComponent();
        }

        // Builds the grid's filter bar: free-text search, last-sync date range, role dropdown,
        // status toggle buttons, and the Device Actions menu for the allowed roles.
        private RenderFragment DeviceFilters(FilterContext<DevicesModel> filter) => builder =>
        {
            // One text box writes to the filter entry keyed by this whole comma-joined list of
            // Contains fields, so the same text applies to name, both user names, identifier, IP
            // address and version.
            var searchKey = "NameContains,LastLoginUserNameContains,AutoLoginUserNameContains,IdentifierStringContains,IpAddressContains,VersionContains";

            builder.OpenElement(0, "ul");
            builder.AddAttribute(1, "class", "navbar-nav w-100");

            builder.OpenElement(2, "li");
            builder.AddAttribute(3, "class", "nav-item mr-3 mt-1");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "form-check form-check-inline form-check-light mb-0 form-group-feedback form-group-feedback-left ");
            builder.OpenElement(6, "input");
            builder.AddAttribute(7, "type", "search");
            builder.AddAttribute(8, "class", "form-control wmin-xl-200");
            builder.AddAttribute(9, "placeholder", (string)T["Global_SearchFilterLabel|Type to filter..."]);
            builder.AddAttribute(10, "value", BindConverter.FormatValue(filter[searchKey].Filter));
            // Binds on oninput rather than onchange, so the filter updates on every keystroke.
            builder.AddAttribute(11, "oninput", EventCallback.Factory.CreateBinder(this, value => filter[searchKey].Filter = value, filter[searchKey].Filter));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.AddMarkupContent(12, "<div class=\"form-control-feedback\"><i class=\"far fa-search text-muted font-size-base\"></i></div>");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(13, "li");
            builder.AddAttribute(14, "class", "nav-item m-1 w-auto");
            builder.OpenComponent<EditForm>(15);
            builder.AddAttribute(16, "Model", this);
            // An EditForm whose model is the component itself hosts the date picker, because the
            // picker takes StartDateExpression and EndDateExpression values bound to the filter
            // entry.
            builder.AddAttribute(17, "ChildContent", (RenderFragment<EditContext>)(context => dates =>
            {
                dates.OpenComponent<InputDateRange>(0);
                dates.AddAttribute(1, "TValue", "DateTime?");
                dates.AddAttribute(2, "Options", queryDateRangePickerOptions);
                dates.AddAttribute(3, "IsButton", true);
                // Once the picker reports new dates, FilterDates applies the range already written
                // to the "LastSyncEndBetween" entry by the StartDate and EndDate callbacks.
                dates.AddAttribute(4, "DatesChanged", EventCallback.Factory.Create(this, (object _) => filter["LastSyncEndBetween"].FilterDates(true)));
                dates.AddAttribute(5, "StartDate", filter["LastSyncEndBetween"].StartDate);
                dates.AddAttribute(6, "StartDateChanged", EventCallback.Factory.Create<DateTimeOffset?>(this, value => filter["LastSyncEndBetween"].StartDate = value));
                dates.AddAttribute(7, "StartDateExpression", (Expression<Func<DateTimeOffset?>>)(() => filter["LastSyncEndBetween"].StartDate));
                dates.AddAttribute(8, "EndDate", filter["LastSyncEndBetween"].EndDate);
                dates.AddAttribute(9, "EndDateChanged", EventCallback.Factory.Create<DateTimeOffset?>(this, value => filter["LastSyncEndBetween"].EndDate = value));
                dates.AddAttribute(10, "EndDateExpression", (Expression<Func<DateTimeOffset?>>)(() => filter["LastSyncEndBetween"].EndDate));
                // Captures the picker so SetGridFilters can clear it when the grid resets.
                dates.AddComponentReferenceCapture(11, component => _datesFilter = (InputDateRange)component);
                dates.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(18, "li");
            builder.AddAttribute(19, "class", "nav-item m-1 w-auto");
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "d-none d-md-flex justify-content-between align-items-center d-md-none");
            builder.OpenComponent<FilterButtonDropdownMenu>(22);
            builder.AddAttribute(23, "Colour", "primary");
            builder.AddAttribute(24, "Title", (string)T["RoleFilterButtonLabel|Role"]);
            builder.AddAttribute(25, "KeepOpen", true);
            // The dropdown button is shown as active whenever any role filter is set, and each
            // role button toggles that role's Id in the "RoleFilter" entry.
            builder.AddAttribute(26, "Class", filter["RoleFilter"].HasFilters() ? "active" : "");
            builder.AddAttribute(27, "ChildContent", (RenderFragment)(roles =>
            {
                roles.OpenComponent<FilterButtonDropdownItems<RoleModel>>(0);
                roles.AddAttribute(1, "Items", _roles.Results);
                roles.AddAttribute(2, "CustomStyle", "min-width: 300px;");
                // The comparison ignores case because both sides are upper-cased, so "adm" matches
                // "Administrator". Roles with blank names never match any search text.
                roles.AddAttribute(3, "SearchFilter", new Func<RoleModel, string, bool>((role, text) => !string.IsNullOrWhiteSpace(role.Name) && role.Name.ToUpper().Contains(text.ToUpper())));
                roles.AddAttribute(4, "Item", (RenderFragment<RoleModel>)(role => item =>
                {
                    item.OpenComponent<FilterButton>(0);
                    item.AddAttribute(1, "Class", "mr-2 py-0 text-left");
                    item.AddAttribute(2, "Colour", "primary");
                    item.AddAttribute(3, "CustomClass", filter["RoleFilter"].HasToggleFilter(role.Id) ? "active" : "");
                    item.AddAttribute(4, "OnClick", EventCallback.Factory.Create(this, () => filter["RoleFilter"].ToggleFilter(role.Id, true)));
                    // The translation key is built from the role name, in the same "Key|Text" form
                    // used by the fixed labels.
                    item.AddAttribute(5, "ChildContent", (RenderFragment)(label => label.AddContent(0, (string)T["Role" + role.Name + "|" + role.Name])));
                    item.CloseComponent();
                }));
                roles.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(28, "li");
            builder.AddAttribute(29, "class", "d-none d-md-flex justify-content-between align-items-center d-md-none");
            // Iterates from the last status to the first, so the default "Unauthorised,Authorised"
            // renders the Authorised button first. status is declared inside the loop, so each
            // OnClick lambda captures its own value.
            for (var index = _statusFilters.Count; index > 0; index--)
            {
                var status = _statusFilters[index - 1];
                builder.OpenElement(30, "div");
                builder.AddAttribute(31, "class", "nav-item m-1");
                builder.OpenElement(32, "div");
                builder.AddAttribute(33, "class", "form-check form-check-inline form-check-light");
                builder.OpenComponent<FilterButton>(34);
                builder.AddAttribute(35, "Colour", GetHtmlColor<DeviceStatus>(status));
                builder.AddAttribute(36, "CustomClass", filter["DeviceStatus"].HasToggleFilter(status.ToString()) ? "active" : "");
                builder.AddAttribute(37, "OnClick", EventCallback.Factory.Create(this, () => OnClickDeviceStatusFilter(status)));
                builder.AddAttribute(38, "ChildContent", (RenderFragment)(label => label.AddContent(0, (string)T["DeviceStatus" + status.ToDescription() + "|" + status.ToDescription()])));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenElement(39, "li");
            builder.AddAttribute(40, "class", "navbar-nav m-1 w-auto ml-auto");
            // The menu is shown only after the authentication state has loaded and the user holds
            // one of the four roles. RenderDeviceActions relies on both conditions.
            if (_authenticationState != null)
            {
                var user = _authenticationState.User;
                if (user.IsInRole("GodMode") || user.IsInRole("KingMode") || user.IsInRole("Administrator") || user.IsInRole("Device Manager"))
                {
                    builder.OpenComponent<ButtonDropdownMenu>(41);
                    builder.AddAttribute(42, "Title", (string)T["DeviceActionsButtonLabel|Device Actions"]);
                    builder.AddAttribute(43, "ChildContent", (RenderFragment)RenderDeviceActions);
                    builder.CloseComponent();
                }
            }
            builder.CloseElement();

            builder.CloseElement();
        };

        // Fills the Device Actions dropdown. Every entry runs its command over the selected rows
        // through AddDeviceAction. Sequence numbers step by 10 because each entry uses its number
        // through +5. GodMode users also get the Velvobex authorisation and a different label for
        // client authorisation.
        private void RenderDeviceActions(RenderTreeBuilder builder)
        {
            const string divider = "<div class=\"dropdown-divider\"></div>";
            var isGodMode = _authenticationState.User.IsInRole("GodMode");

            AddDeviceAction(builder, 0, DeleteDevice, "trash", null, "danger", (string)T["DeleteOptionLabel|Delete"]);
            AddDeviceAction(builder, 10, ResetDevice, "sync", "fad", "purple", (string)T["ResetDeviceOptionLabel|Reset Device"]);
            builder.AddMarkupContent(20, divider);
            AddDeviceAction(builder, 30, ForceSystemSync, "sync", null, "success", (string)T["ForceSystemSyncOptionLabel|Force System Sync"]);
            AddDeviceAction(builder, 40, CancelSystemSync, "times-circle", null, "danger", (string)T["CancelSystemSyncOptionLabel|Cancel System Sync"]);
            builder.AddMarkupContent(50, divider);
            AddDeviceAction(builder, 60, ForceDataSync, "sync", null, "success", (string)T["ForceDataSyncOptionLabel|Force Data Sync"]);
            AddDeviceAction(builder, 70, CancelDataSync, "times-circle", null, "danger", (string)T["CancelDataSyncOptionLabel|Cancel Data Sync"]);
            builder.AddMarkupContent(80, divider);
            AddDeviceAction(builder, 90, KillDatabase, "skull", null, "success", (string)T["KillDatabaseOptionLabel|Kill Database"]);
            AddDeviceAction(builder, 100, CancelKillDatabase, "times-circle", null, "danger", (string)T["CancelKillDatabaseOptionLabel|Cancel Kill Database"]);
            builder.AddMarkupContent(110, divider);
            AddDeviceAction(builder, 120, AuthoriseClientDevice, "check-circle", null, "success",
                isGodMode ? (string)T["AuthorizeAsClientOptionLabel|Authorise as Client"] : (string)T["AuthorizeOptionLabel|Authorise"]);
            if (isGodMode)
            {
                AddDeviceAction(builder, 130, AuthoriseVelvobexDevice, "shield-check", null, "purple", (string)T["AuthorizeAsVelvobexOptionLabel|Authorise as Velvobex"]);
            }
            AddDeviceAction(builder, 140, BanDevice, "ban", null, "danger", (string)T["BanOptionLabel|Ban"]);
            builder.AddMarkupContent(150, divider);
            AddDeviceAction(builder, 160, TrackingEnabled, "map-marker", null, "success", (string)T["EnableTrackingOptionLabel|Enable Tracking"]);
            AddDeviceAction(builder, 170, TrackingDisabled, "map-marker-times", null, "danger", (string)T["DisableTrackingOptionLabel|Disable Tracking"]);
        }

        // Adds one dropdown item using sequence through sequence+5. The +3 slot is skipped when
        // there is no icon prefix, which Blazor allows because sequence numbers only need to keep
        // their order. The click runs function through DeviceMultiFunction, not on a single row.
        private void AddDeviceAction(RenderTreeBuilder builder, int sequence, Func<DeviceModel, Task> function, string icon, string iconPrefix, string colour, string label)
        {
            builder.OpenComponent<ButtonDropdownItem>(sequence);
            builder.AddAttribute(sequence + 1, "OnClick", EventCallback.Factory.Create(this, () => DeviceMultiFunction(function)));
            builder.AddAttribute(sequence + 2, "Icon", icon);
            if (iconPrefix != null)
            {
                builder.AddAttribute(sequence + 3, "IconPrefix", iconPrefix);
            }
            builder.AddAttribute(sequence + 4, "IconColour", colour);
            builder.AddAttribute(sequence + 5, "ChildContent", (RenderFragment)(content => content.AddContent(0, label)));
            builder.CloseComponent();
        }

        // Renders one device as a card. A click anywhere on the card opens the edit modal. The
        // authorised and tracking switches sit in an EditForm whose model is the component and
        // reuse the same handlers as the grid columns.
        private RenderFragment DeviceCard(DevicesModel device) => builder =>
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-sm-12 col-md-6 col-xl-4");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "card card-body cursor-default-pointer");
            builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnEditDevice(device)));

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "d-flex row");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "col-10");
            builder.OpenElement(9, "h6");
            builder.AddAttribute(10, "class", "text-truncate");
            builder.AddAttribute(11, "title", device.Name);
            builder.AddContent(12, device.Name);
            builder.CloseElement();
            builder.OpenElement(13, "strong");
            builder.AddAttribute(14, "class", "text-truncate");
            builder.AddAttribute(15, "title", device.Identifier);
            builder.AddContent(16, device.Identifier);
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "col-2");
            builder.AddAttribute(19, "style", "text-align: end;");
            // The same three-item menu as the grid's Edit column.
            builder.AddContent(20, DeviceMenu(device));
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(21, "<hr class=\"mt-1 mb-1\">");

            builder.OpenElement(22, "span");
            builder.AddAttribute(23, "class", "text-muted text-truncate");
            builder.AddAttribute(24, "title", device.LastLoginUserName);
            builder.AddContent(25, "Last Logged User: ");
            builder.AddContent(26, device.LastLoginUserName);
            builder.CloseElement();
            builder.OpenElement(27, "span");
            builder.AddAttribute(28, "class", "text-muted text-truncate");
            builder.AddAttribute(29, "title", device.AutoLoginUserName);
            builder.AddContent(30, "Assigned User: ");
            builder.AddContent(31, device.AutoLoginUserName);
            builder.CloseElement();

            builder.OpenComponent<EditForm>(32);
            builder.AddAttribute(33, "Model", this);
            builder.AddAttribute(34, "class", "mt-1");
            builder.AddAttribute(35, "ChildContent", (RenderFragment<EditContext>)(context => form =>
            {
                form.OpenElement(0, "div");
                form.AddAttribute(1, "class", "row d-flex");
                form.AddContent(2, AuthorisedSwitch(device, "fas fa-check", "fas fa-ban"));
                form.AddMarkupContent(3, "<span class=\"text-muted\">Is Authorised: </span>");
                form.CloseElement();

                form.OpenElement(4, "div");
                form.AddAttribute(5, "class", "row d-flex");
                form.AddContent(6, TrackingSwitch(device));
                form.OpenElement(7, "span");
                form.AddAttribute(8, "class", "text-muted");
                form.AddContent(9, (string)T["TrackDeviceLabel|Track Device"]);
                form.AddContent(10, ": ");
                form.CloseElement();
                form.CloseElement();
            }));
            builder.CloseComponent();

            builder.AddContent(36, FlagIcons(device, "Flags:"));
            builder.AddContent(37, ClientTypeIcons(device, "Types:"));

            builder.CloseElement();
            builder.CloseElement();
        };

        // The per-row menu with Edit, Track and Delete, shared by the grid's menu column and the
        // card view. Items step by 10 because AddMenuItem uses its sequence through +4.
        private RenderFragment DeviceMenu(DevicesModel device) => builder =>
        {
            builder.OpenComponent<DropdownMenu>(0);
            builder.AddAttribute(1, "Icon", "bars");
            builder.AddAttribute(2, "DropdownDirection", "left");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(menu =>
            {
                AddMenuItem(menu, 0, "edit", "warning", () => OnEditDevice(device), (string)T["GridEdit|Edit"]);
                AddMenuItem(menu, 10, "map-marker-alt", "success", () => OnTrackDevice(device), (string)T["GridTrackDevice|Track"]);
                AddMenuItem(menu, 20, "trash-alt", "danger", () => OnDeleteDevice(device), (string)T["GridDelete|Delete"]);
            }));
            builder.CloseComponent();
        };

        // Uses sequence through sequence+4 for one DropdownItem, so callers must leave at least 5
        // numbers between items.
        private void AddMenuItem(RenderTreeBuilder builder, int sequence, string icon, string colour, Func<Task> onClick, string label)
        {
            builder.OpenComponent<DropdownItem>(sequence);
            builder.AddAttribute(sequence + 1, "Icon", icon);
            builder.AddAttribute(sequence + 2, "OnClick", EventCallback.Factory.Create(this, onClick));
            builder.AddAttribute(sequence + 3, "IconColour", colour);
            builder.AddAttribute(sequence + 4, "ChildContent", (RenderFragment)(content => content.AddContent(0, label)));
            builder.CloseComponent();
        }

        // Wraps content in an EditForm for the given model. The EditContext argument is ignored
        // and the same content is returned, so the wrapper only supplies a form context.
        private static RenderFragment InEditForm(object model, RenderFragment content) => builder =>
        {
            builder.OpenComponent<EditForm>(0);
            builder.AddAttribute(1, "Model", model);
            builder.AddAttribute(2, "ChildContent", (RenderFragment<EditContext>)(context => content));
            builder.CloseComponent();
        };

        // The switch shows device.IsAuthorised. A change goes to OnAuthorisedChanged, which
        // updates the row and posts the command. The caller chooses the on and off icons.
        private RenderFragment AuthorisedSwitch(DevicesModel device, string onIcon, string offIcon) => builder =>
        {
            builder.OpenComponent<InputSwitch>(0);
            builder.AddAttribute(1, "OffIcon", offIcon);
            builder.AddAttribute(2, "OffColor", "danger");
            builder.AddAttribute(3, "OnColor", "success");
            builder.AddAttribute(4, "OnIcon", onIcon);
            builder.AddAttribute(5, "OnTooltip", (string)T["Authorised"]);
            builder.AddAttribute(6, "OffTooltip", (string)T["Unauthorised"]);
            builder.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => OnAuthorisedChanged(device, value)));
            builder.AddAttribute(8, "ValueExpression", (Expression<Func<bool>>)(() => device.IsAuthorised));
            builder.AddAttribute(9, "Value", device.IsAuthorised);
            builder.AddAttribute(10, "LabelWidth", 32);
            builder.AddAttribute(11, "HandleWidth", 32);
            builder.CloseComponent();
        };

        // The switch shows device.TrackDevice. A change goes to OnTrackingChanged, which updates
        // the row and then enables or disables tracking on the server.
        private RenderFragment TrackingSwitch(DevicesModel device) => builder =>
        {
            builder.OpenComponent<InputSwitch>(0);
            builder.AddAttribute(1, "OnIcon", "fas fa-map-marker-alt");
            builder.AddAttribute(2, "OnColor", "success");
            builder.AddAttribute(3, "OffColor", "danger");
            builder.AddAttribute(4, "OffIcon", "fas fa-times");
            builder.AddAttribute(5, "OnTooltip", (string)T["Tracked"]);
            builder.AddAttribute(6, "OffTooltip", (string)T["Not tracked"]);
            builder.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => OnTrackingChanged(device, value)));
            builder.AddAttribute(8, "ValueExpression", (Expression<Func<bool>>)(() => device.TrackDevice));
            builder.AddAttribute(9, "Value", device.TrackDevice);
            builder.AddAttribute(10, "LabelWidth", 32);
            builder.AddAttribute(11, "HandleWidth", 32);
            builder.CloseComponent();
        };

        // Tests each flag by its own bits, so a device can show several icons at once. For
        // example, a device with both ForceSystemSync and KillDatabase set shows the sync icon and
        // the skull icon. The label is only rendered when it is non-null; the grid column passes
        // null and the card passes "Flags:".
        private RenderFragment FlagIcons(DeviceModel device, string label) => builder =>
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "list-icons mr-1");
            if (label != null)
            {
                builder.AddMarkupContent(2, $"<span class=\"mr-1 text-muted\">{label}</span>");
            }
            if ((device.Flags & DeviceFlags.ForceSystemSync) == DeviceFlags.ForceSystemSync)
            {
                AddIcon(builder, 10, "text-danger", (string)T["ForceSystemSyncTooltip|" + DeviceFlags.ForceSystemSync.ToDescription()], "far fa-sync");
            }
            if ((device.Flags & DeviceFlags.ForceCustomerSync) == DeviceFlags.ForceCustomerSync)
            {
                AddIcon(builder, 20, "text-success", (string)T["ForceCustomerSyncTooltip|" + DeviceFlags.ForceCustomerSync.ToDescription()], "far fa-sync");
            }
            if ((device.Flags & DeviceFlags.TransferDatabase) == DeviceFlags.TransferDatabase)
            {
                AddIcon(builder, 30, "text-danger", (string)T["TransferDatabaseTooltip|" + DeviceFlags.TransferDatabase.ToDescription()], "far fa-eraser");
            }
            if ((device.Flags & DeviceFlags.KillDatabase) == DeviceFlags.KillDatabase)
            {
                AddIcon(builder, 40, "text-danger", (string)T["KillDatabaseTooltip|" + DeviceFlags.KillDatabase.ToDescription()], "far fa-skull");
            }
            builder.CloseElement();
        };

        // Shows up to three icons: Server on an exact match, one platform icon, and one
        // form-factor icon. Each if/else chain stops at its first match. For example, a type equal
        // to WP8 shows the Windows icon and, unless its bits include Gateway, the mobile icon.
        private RenderFragment ClientTypeIcons(DeviceModel device, string label) => builder =>
        {
            var type = device.ClientType;

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "list-icons mr-1");
            if (label != null)
            {
                builder.AddMarkupContent(2, $"<span class=\"mr-1 text-muted\">{label}</span>");
            }

            if (type == DeviceClientType.Server)
            {
                AddIcon(builder, 10, "text-success", (string)T["ServerDeviceTooltip|" + DeviceClientType.Server.ToDescription()], "far fa-desktop");
            }

            // WP8 and WinRT are tested for equality here, while Android and iOS are tested as
            // bits, so combined values only reach the bit tests.
            if (type == DeviceClientType.WP8 || type == DeviceClientType.WinRT)
            {
                AddIcon(builder, 20, "text-success", (string)T["WindowsDeviceTooltip|Windows"], "fab fa-windows");
            }
            else if ((type & DeviceClientType.Android) == DeviceClientType.Android)
            {
                AddIcon(builder, 30, "text-success", (string)T["AndroidDeviceTooltip|" + DeviceClientType.Android.ToDescription()], "fab fa-android");
            }
            else if ((type & DeviceClientType.iOS) == DeviceClientType.iOS)
            {
                AddIcon(builder, 40, "text-success", (string)T["iOSDeviceTooltip|" + DeviceClientType.iOS.ToDescription()] + " ", "fab fa-apple");
            }

            // Gateway is checked first, so a type that includes the Gateway bits shows only the
            // laptop icon from this chain.
            if ((type & DeviceClientType.Gateway) == DeviceClientType.Gateway)
            {
                AddIcon(builder, 50, "text-success", (string)T["GatewayDeviceTooltip|" + DeviceClientType.Gateway.ToDescription()], "far fa-laptop");
            }
            else if (type == DeviceClientType.WP8)
            {
                AddIcon(builder, 60, "text-success", (string)T["WP8DeviceTooltip|" + DeviceClientType.WP8.ToDescription()], "far fa-mobile-alt");
            }
            else if ((type & DeviceClientType.WinRT) == DeviceClientType.WinRT)
            {
                AddIcon(builder, 70, "text-success", (string)T["WinRTDeviceTooltip|" + DeviceClientType.WinRT.ToDescription()], "far fa-tablet-alt");
            }
            else if ((type & DeviceClientType.WebClient) == DeviceClientType.WebClient)
            {
                AddIcon(builder, 80, "text-success", (string)T["WebClientDeviceTooltip|" + DeviceClientType.WebClient.ToDescription()], "far fa-globe");
            }
            else if ((type & DeviceClientType.BookingPanel) == DeviceClientType.BookingPanel)
            {
                AddIcon(builder, 90, "text-success", (string)T["BookingPanelDeviceTooltip|" + DeviceClientType.BookingPanel.ToDescription()], "far fa-calendar-range");
            }

            builder.CloseElement();
        };

        // Uses sequence through sequence+3 for one icon span. Callers step by 10 so several icons
        // in one container do not share numbers.
        private static void AddIcon(RenderTreeBuilder builder, int sequence, string cssClass, string title, string icon)
        {
            builder.OpenElement(sequence, "span");
            builder.AddAttribute(sequence + 1, "class", cssClass);
            builder.AddAttribute(sequence + 2, "title", title);
            builder.AddMarkupContent(sequence + 3, $"<i class=\"{icon}\"></i>");
            builder.CloseElement();
        }

        // Renders the Location tab toolbar, with a reset button and a user selector, above the map
        // card. The MapView is added only after LoadDeviceLocations has set _mapSelected, and that
        // render captures _map.
        private void RenderLocationTab(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "navbar navbar-light navbar-expand-md navbar-component rounded");

            builder.OpenElement(2, "li");
            builder.AddAttribute(3, "class", "nav-item d-none d-md-block m-1");
            builder.OpenElement(4, "button");
            builder.AddAttribute(5, "type", "button");
            builder.AddAttribute(6, "class", "btn btn-outline alpha-primary text-primary-800 btn-icon mr-2 text-danger");
            builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearFilters));
            builder.AddMarkupContent(8, "<i class=\"far fa-undo text-danger\"></i>");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(9, "li");
            builder.AddAttribute(10, "class", "nav-item d-none d-md-block m-1");
            builder.AddAttribute(11, "style", "width:300px;");
            if (_users != null)
            {
                // Runs during render. It swaps _selectedUser for the instance in _users with the
                // same Id so the selector shows it as chosen. After ClearFilters, where no user
                // has that Id, it shows a placeholder with Guid.Empty as its Id and "Select
                // User..." as its name.
                _selectedUser = _users.FirstOrDefault(user => user.Id == _selectedUser.Id) ?? new UserModel
                {
                    Id = Guid.Empty.ToString(),
                    FullName = (string)T["SelectUser|Select User..."]
                };

                builder.OpenComponent<DynamicSelect<UserModel>>(12);
                builder.AddAttribute(13, "FieldName", "UserModel");
                builder.AddAttribute(14, "SelectedItem", _selectedUser);
                builder.AddAttribute(15, "Items", _users);
                // Choosing a user reloads the map for that user's Id through OnUserSelected.
                builder.AddAttribute(16, "OnSelectedItemChanged", EventCallback.Factory.Create<UserModel>(this, OnUserSelected));
                // The same case-insensitive, blank-name-excluding search as the role dropdown,
                // applied to FullName.
                builder.AddAttribute(17, "SearchFilter", new Func<UserModel, string, bool>((user, text) => !string.IsNullOrWhiteSpace(user.FullName) && user.FullName.ToUpper().Contains(text.ToUpper())));
                builder.AddAttribute(18, "Item", (RenderFragment<UserModel>)(user => item => item.AddContent(0, user?.FullName)));
                builder.CloseComponent();
            }
            builder.CloseElement();

            builder.CloseElement();

            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "card");
            builder.AddAttribute(21, "style", "height:85%;");
            if (_mapSelected)
            {
                builder.OpenComponent<MapView>(22);
                // Clicking a marker opens the tracking modal for the identifier the marker was
                // added under.
                builder.AddAttribute(23, "MarkerClicked", EventCallback.Factory.Create<string>(this, OnMarkerSelected));
                builder.AddComponentReferenceCapture(24, component => _map = (MapView)component);
                builder.CloseComponent();
            }
            builder.CloseElement();
        }
    }
}
