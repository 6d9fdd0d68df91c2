/*
 * Lists report and dashboard resources in a query grid and opens child modals to create, edit,
 * design, delete or re-icon them, for the roles named in the attribute. Each row handler runs the
 * step it drives, and after a completed change it refreshes _queryGrid so the list shows the
 * server's current data. SelectedResource keeps the row last picked for design or edit.
 */
using System.Threading.Tasks;
using Microsoft.Extensions.Localization;
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Shared.Components.Administration;
using Velvobex.Portal.Blazor.Shared.Components.Buttons;
using Velvobex.Portal.Blazor.Shared.Components.Grids;
using Velvobex.Portal.Blazor.Shared.Components.Grids.Columns;
using Velvobex.Portal.Blazor.Shared.Components.Menus;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Command;
using Velvobex.Portal.Blazor.Shared.Components.Modals;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain.Navigation.Models;
using Velvobex.Portal.ServiceModel.Domain.Navigation.Queries;
using Velvobex.Portal.ServiceModel.Domain.Resources.Commands;
using Velvobex.Portal.ServiceModel.Domain.Resources.Models;
using Velvobex.Portal.ServiceModel.Domain.Resources.Queries;
using ServiceStack;

namespace Velvobex.Portal.Blazor.Modals.Administration.Report
{
    [ModelsModal(typeof(ResourcesModel), "/Settings/ReportsAndDashboards")]
    [AdministrationModal("Reports and Dashboards", "Reports & Dashboards", "analytics", ModalSize.ExtraLarge, roles: new[] { "GodMode", "KingMode", "Report Designer" }, HasSaveButton = false)]
    public partial class ReportsAndDashboardsModal : AdministrationComponent
    {
        public ResourcesModel SelectedResource { get; set; }
        // The same grid instance is used for Refresh after changes and for its FilterContext in
        // the system-resource filter.
        private QueryGrid<ResourcesModel> _queryGrid = new QueryGrid<ResourcesModel>();

        private async void OnDesignResource(ResourcesModel model)
        {
            SelectedResource = model;
            await ExecuteWithSpinner(async () =>
            {
                // The designer opens with background cancel disabled, so a click outside the
                // dialog should not close it.
                await ShowModal<ResourceDesignModal>(new { Id = SelectedResource.Id }, options: new ModalOptions { DisableBackgroundCancel = true });
            });
        }

        private async void OnEditResource(ResourcesModel model)
        {
            SelectedResource = model;
            await ExecuteWithSpinner(async () =>
            {
                var result = await ShowModal<ReportAndDashboardModal>(new { Id = SelectedResource.Id });
                // A cancelled edit leaves the grid as it is; any other close refreshes it.
                if (!result.Cancelled)
                {
                    await _queryGrid.Refresh();
                }
            });
        }

        private async void OnCreateResource()
        {
            await ExecuteWithSpinner(async () =>
            {
                // With no parameters the modal works as a create form; on success result.Data
                // holds the new resource's id, which is handed to the designer as a string.
                var result = await ShowModal<ReportAndDashboardModal>(options: null);
                if (result.Cancelled)
                    return;

                // Now show the design for easy editing
                await ShowModal<ResourceDesignModal>(new { Id = result.Data.ToString() });
                // Runs once the designer closes, whether or not it was cancelled, so the new row
                // always appears.
                await _queryGrid.Refresh();
            });
        }

        private async void OnDeleteResource(ResourcesModel model)
        {
            var result = await Modal.Show<ConfirmModal>("Confirm Cancellation" ,new
            {
                Title = T["DeleteResourceWarning|Are you sure you want to delete this resource?"].Value,
                Message = T["DeleteReportWarningMessage|This will be permanently deleted and cannot be recovered"].Value, UseStandardModal = true,
            }).Result;
            // Deletion goes ahead only when the confirm modal was not cancelled and its Data is
            // true.
            if (!result.Cancelled && (bool)result.Data)
            {
                try
                {
                    await Client.PostAsync(new DeleteResource { Id = model.Id });
                    StateHasChanged();
                }
                catch (WebServiceException webEx)
                {
                    // A failed delete shows the server errors, and the grid below is still
                    // refreshed.
                    WebServiceValidator.DisplayErrors(webEx);
                }

                await _queryGrid.Refresh();
            }
        }

        protected override async Task OnParametersSetAsync()
        {
            await base.OnInitializedAsync();
        }

        private async void OnChangeIcon(ResourcesModel model)
        {
            var result = await ShowModal<IconSelectorModal>(new { Source = (IconSource?)null });
            if (result?.Data != null)
            {
                var icon = (IconModel)result.Data;
                // The posted config sets only Hidden and Icon; Hidden keeps the row's current
                // value, or false when the row has no config.
                await Client.PostAsync(new UpdateResource
                {
                    Id = model.Id,
                    Name = model.Name,
                    Config = new ResourceConfigModel()
                    {
                        Hidden = model.Config != null ? model.Config.Hidden : false, Icon = icon.Id,
                    }
                });

                await _queryGrid.Refresh();
            }
        }

        private bool IsReadOnly(ResourcesModel resource)
        {
            // The path check ignores case, so "reports\system\Sales" counts as read-only.
            return resource.Path.StartsWithIgnoreCase("Reports\\System\\");
        }

        private string GetTypeColour(string type)
        {
            // Matching ignores case, so "Report" gives "purple"; any type other than report or
            // dashboard gets null.
            if (type.ToLower() == "report")
                return "purple";
            if (type.ToLower() == "dashboard")
                return "pink";
            return null;
        }

        private async Task OnClickSystemResourceFilter(SystemResourceFlag filter)
        {
            // Toggles the enum value's name in the grid's "SystemResourceFilter" filter, passing
            // true as the second argument.
            await _queryGrid.FilterContext["SystemResourceFilter"].ToggleFilter(filter.ToString(), true);
        }
    }
}
