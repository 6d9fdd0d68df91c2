/*
 * Shows a device's recorded positions on a map inside a modal. When parameters arrive, every
 * position for the device is fetched; after that, a date-range change refetches only that window.
 * Each load clears the map, centres it on the first returned position, adds a marker with a time,
 * speed and coordinate tooltip for each position, and joins the markers with a line. The map and
 * date-picker fields are shared state that both load paths read or redraw.
 */
using FisSst.BlazorMaps;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Shared.Components.Administration;
using Velvobex.Portal.Blazor.Shared.Components.Displays;
using Velvobex.Portal.Blazor.Shared.Components.Inputs;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Domain.Device.Models;
using Velvobex.Portal.ServiceModel.Domain.Device.Queries;
using Velvobex.Portal.ServiceModel.Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Velvobex.Portal.Blazor.Modals.Device;

[Modal("Device Tracking", ModalSize.Large)]
public partial class DeviceTrackingModal : VelvobexComponentBase
{
    [Parameter]
    public string DeviceIdentifier { get; set; }

    [CascadingParameter] private ModalInstance ModalInstance { get; set; }

    /// <summary>
    /// Every drawing call in the loader goes through this map instance, so it holds only the
    /// markers and line of the latest load.
    /// </summary>
    private MapView _map = new();
    /// <summary>
    /// OnDatesChanged reads the chosen start and end from here.
    /// </summary>
    private InputDateRange _inputDateRange = new();

    private InputDateRangeOptions _inputDateRangeOptions = new();

    private GetDeviceTracking _dateRangeModel = new GetDeviceTracking();

    private DateTimeOffset? _startDate;
    private DateTimeOffset? _endDate;

    protected override void OnInitialized()
    {
        // The presets are set before the first render, when the picker reads its options. Each
        // preset's end is the next day's midnight, e.g. Today runs from today 00:00 to tomorrow 00:00.
        _inputDateRangeOptions.Ranges.Add(new DateRange("Today", DateTime.Today, DateTime.Today.AddDays(1)));
        _inputDateRangeOptions.Ranges.Add(new DateRange("Yesterday", DateTime.Today.AddDays(-1), DateTime.Today));
        _inputDateRangeOptions.Ranges.Add(new DateRange("2 Days Ago", DateTime.Today.AddDays(-2), DateTime.Today.AddDays(-1)));
    }

    /// <summary>
    /// Runs on every parameter set, so a new DeviceIdentifier replaces the map with that device's
    /// full history.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        await LoadDeviceTracking(DeviceIdentifier, null, null, loadAll:true);

        await base.OnParametersSetAsync();
    }

    /// <summary>
    /// With loadAll the query carries only the identifier; otherwise both dates are read through
    /// Value, so callers must pass a non-null start and end.
    /// </summary>
    private async Task LoadDeviceTracking(string deviceIdentifier, DateTimeOffset? startDate, DateTimeOffset? endDate, bool loadAll = false)
    {
        await ExecuteWithSpinner(async () =>
        {
            // Clearing first keeps markers from a previous range from mixing with the new ones.
            await _map.Clear();
            
           QueryList<GeoPositionModel> tracks = null;

            if (loadAll)
            {
                tracks = await Client.GetAsync(new GetDeviceTracking { DeviceIdentifier = deviceIdentifier });

            }
            else
            {
                tracks = await Client.GetAsync(new GetDeviceTracking { DeviceIdentifier = deviceIdentifier, StartDate = startDate.Value, EndDate = endDate.Value });
            }

            if (tracks.Results.Any())
            {
                List<LatLng> latLngs = new List<LatLng>();
                
                _map.SetCenter(new FisSst.BlazorMaps.LatLng(tracks.Results.First().Latitude, tracks.Results.First().Longitude));

                foreach (var result in tracks.Results)
                {
                    var position = new FisSst.BlazorMaps.LatLng(result.Latitude, result.Longitude);

                    // Markers are keyed by result.Id, and the tooltip is attached by fetching the
                    // marker back with that same key.
                    await _map.AddMarker(result.Id, position, new MarkerOptions
                    {
                        IconRef = await _map.GetDefaultIcon()
                    });

                    var marker = _map.GetMarker(result.Id);

                    // TimeStamp is read through Value, so each result needs a timestamp; the "g"
                    // format gives a short date and time.
                    await _map.AddTooltip(marker, $"{result.TimeStamp.Value.ToString("g")}\n\rSpeed: {result.Speed}\n\rLatitude: {result.Latitude}\n\rLongitude: {result.Longitude}");

                    latLngs.Add(position);
                }

                // A line needs two points, so a single result shows only its marker and no results
                // leave the map empty.
                if(latLngs.Count > 1) await _map.AddPolyline("trackPath", latLngs);
            }
           
        });
        
    }

    /// <summary>
    /// Fills a missing end with now and a missing start with 24 hours earlier in UTC, e.g. picking
    /// only a start loads from it to the current moment.
    /// </summary>
    private async Task OnDatesChanged()
    {
        var minDate = _inputDateRange.StartDate ?? DateTimeOffset.UtcNow.AddDays(-1);
        var maxDate = _inputDateRange.EndDate ?? DateTimeOffset.UtcNow;

        await LoadDeviceTracking(DeviceIdentifier, minDate, maxDate);
    }
}
