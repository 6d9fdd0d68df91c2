/*
 * Shows the signed-in user a paged grid of devices that the GetDevices query fills, with the
 * render tree built by hand in C# rather than in markup. A search box feeds the grid's
 * NameContains filter, and a fixed row appears when nothing matches. The grid instance is captured
 * into a field so that later parameter changes can reset it. The authorisation and tracking
 * handlers change the row first, post a command through the injected client, and flip the flag
 * back if the post throws.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Microsoft.Extensions.Localization;
using Velvobex.Portal.Blazor.Modals;
using Velvobex.Portal.Blazor.Modals.Device;
using Velvobex.Portal.Blazor.Shared.Components.Grids;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.Blazor.Shared.Models;
using Velvobex.Portal.ServiceModel;
using Velvobex.Portal.ServiceModel.Domain.Device.Commands;
using Velvobex.Portal.ServiceModel.Domain.Device.Models;
using Velvobex.Portal.ServiceModel.Domain.Device.Queries;
using Velvobex.Portal.ServiceModel.Infrastructure;
using ServiceStack;
using System;
using System.Threading.Tasks;

namespace Velvobex.Portal.Blazor.Components.Devices;

[Authorize]
public class DevicesComponent : VelvobexComponentBase
{
    /// <summary>
    /// Set by the reference capture during rendering, so it is still null when parameters are first
    /// set.
    /// </summary>
    QueryGrid<DeviceModel> queryGrid;

    [Inject]
    private IStringLocalizer<DevicesComponent> T { get; set; }

    [Inject]
    private Velvobex.Portal.ServiceModel.Infrastructure.JsonHttpClient Client { get; set; }

    [Inject]
    private IJSRuntime JSRuntime { get; set; }

    [Inject]
    private NavigationManager NavigationManager { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers let the renderer match frames between renders, so keep them as fixed
        // literals. The filter and no-rows fragments run in their own builders with their own
        // numbering.
        builder.OpenComponent<QueryGrid<DeviceModel>>(0);
        builder.AddAttribute(1, "Query", typeof(GetDevices));
        builder.AddAttribute(2, "DefaultPageSize", 100);

        // The FilterContext passed in by the grid is where the search box both reads and writes
        // the NameContains filter value.
        RenderFragment<FilterContext<DeviceModel>> filter = f => filterBuilder =>
        {
            filterBuilder.OpenElement(4, "ul");
            filterBuilder.AddAttribute(5, "class", "navbar-nav");
            filterBuilder.OpenElement(6, "li");
            filterBuilder.AddAttribute(7, "class", "nav-item mr-3 mt-1");
            filterBuilder.OpenElement(8, "div");
            filterBuilder.AddAttribute(9, "class", "form-check form-check-inline form-check-light mb-0 form-group-feedback form-group-feedback-left ");

            filterBuilder.OpenElement(10, "input");
            filterBuilder.AddAttribute(11, "type", "search");
            filterBuilder.AddAttribute(12, "class", "form-control wmin-xl-200");
            filterBuilder.AddAttribute(13, "placeholder", "Type to filter...");
            filterBuilder.AddAttribute(14, "value", BindConverter.FormatValue(f["NameContains"].Filter, culture: null));
            // Binding to oninput pushes every keystroke into the filter. SetUpdatesAttributeName
            // marks the value attribute as event-driven so a rerender does not overwrite the text
            // being typed.
            filterBuilder.AddAttribute<ChangeEventArgs>(15, "oninput",
                EventCallback.Factory.CreateBinder(this, value => f["NameContains"].Filter = value, f["NameContains"].Filter, culture: null));
            filterBuilder.SetUpdatesAttributeName("value");
            filterBuilder.CloseElement();

            filterBuilder.AddMarkupContent(16, "<div class=\"form-control-feedback\"><i class=\"far fa-search text-muted font-size-base\"></i></div>");

            // Closes the div, li and ul in the reverse order of opening, so the frames stay
            // balanced.
            filterBuilder.CloseElement();
            filterBuilder.CloseElement();
            filterBuilder.CloseElement();
        };
        builder.AddAttribute(3, "Filter", filter);

        RenderFragment noRows = rowsBuilder =>
            rowsBuilder.AddMarkupContent(18, "<td class=\"d-inline-block col-12\">No Data Found</td>");
        builder.AddAttribute(17, "NoRows", noRows);

        // The capture callback receives the component without its concrete type, hence the cast.
        builder.AddComponentReferenceCapture(19, grid => queryGrid = (QueryGrid<DeviceModel>)grid);
        builder.CloseComponent();
    }

    protected override async Task OnParametersSetAsync()
    {
        // On the first call the grid has not rendered yet, so only later parameter changes trigger
        // a reset.
        if (queryGrid != null)
            await queryGrid.Reset(true);
    }
    protected void OnConfigurationClicked(DeviceModel device)
    {
        // Bitwise test because ClientType can combine flags; a device that is a booking panel plus
        // other types still gets the dialog, others get nothing.
        if((device.ClientType & DeviceClientType.BookingPanel) == DeviceClientType.BookingPanel)
            Modal.Show<ConfigurationBookingPanelModal>("Configuration", new { model = device });
    }

    protected async Task OnAuthorisedChanged(DeviceModel device, bool authorised)
    {
        // The flag is changed and rerendered before the await, so the toggle responds before the
        // server does.
        device.IsAuthorised = authorised;
        StateHasChanged();

        try
        {
            if (authorised)
                await Client.PostAsync(new AuthorizeDevice { Id = device.Id });
            else
                await Client.PostAsync(new BanDevice { Id = device.Id });
        }
        catch 
        {
            // Any exception sets the flag to the opposite of the request. For example, asking to
            // authorise and failing leaves IsAuthorised false.
            device.IsAuthorised = authorised == false;
            StateHasChanged();
        }
    }
    /// <summary>
    /// Follows the same sequence as OnAuthorisedChanged: set and rerender, post EnableTracking or
    /// DisableTracking, then invert the flag on any failure.
    /// </summary>
    protected async Task OnTrackingChanged(DeviceModel device, bool trackDevice)
    {
        device.TrackDevice = trackDevice;
        StateHasChanged();

        try
        {
            if(trackDevice)
                await Client.PostAsync(new EnableTracking { Id = device.Id });
            else
                await Client.PostAsync(new DisableTracking { Id = device.Id });
        }
        catch
        {
            device.TrackDevice = trackDevice == false;
            StateHasChanged();
        }
    }
}
