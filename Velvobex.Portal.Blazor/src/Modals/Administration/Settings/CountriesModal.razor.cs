/*
 * Shows the country list in a grid and lets administrators create, edit or delete countries, or
 * fill an empty list in one step. Create and edit open a nested country modal, delete asks for
 * confirmation first, and the bulk fill posts a single create-all command. Every mutating path
 * ends by refreshing the shared query grid, so the grid shows server state rather than local
 * edits. Each time parameters are set, the country count is fetched to decide whether the
 * bulk-fill button appears.
 */
using FisSst.BlazorMaps;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Shared.Components.Administration;
using Velvobex.Portal.Blazor.Shared.Components.Grids;
using Velvobex.Portal.Blazor.Shared.Components.Menus;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Command;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;
using Velvobex.Portal.Blazor.Shared.Components.Modals;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain.Country.Commands;
using Velvobex.Portal.ServiceModel.Domain.Country.Models;
using Velvobex.Portal.ServiceModel.Domain.Country.Queries;
using Velvobex.Portal.ServiceModel.Infrastructure;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;
using System.Linq.Expressions;
using System.Security.Claims;

namespace Velvobex.Portal.Blazor.Modals.Administration.Settings
{
    [AdministrationModal("Countries", "Configuration", "fa fa-flag", roles: new[] { "Administrator", "Data Administrator", "GodMode", "KingMode" }, Size = ModalSize.ExtraLarge, HasSaveButton = false)]
    [ModelsModal(typeof(CountryModel), "/Settings/Countries")]
    [StringLocalizerKey("Countries")]
    public partial class CountriesModal : AdministrationComponent
    {
        public CountriesModal()
        { 
        }
        [Inject]
        IStringLocalizer<CountriesModal> T { get; set; } = default!;
        // Declared non-null with no value, so it must be bound before the delete or populate paths
        // call it.
        ErrorSummary _errorSummary = default!;
        // The one grid instance refreshed after create, edit, delete and populate.
        QueryGrid<CountryModel> queryGrid = new();
        CountryModel selectedCountry { get; set; } = default!;
        // Stays false until the first count query completes, so the button starts hidden.
        bool showPopulateButton { get; set; } = false;

        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();
            var response = await Client.GetAsync(new GetCountriesCount());
            // Recomputed on every parameter set: a count of 0 gives true and shows the button,
            // while a count of 5 gives false.
            showPopulateButton = response.Value == 0;
            StateHasChanged();
        }

        async Task OnCreateCountry()
        {
            // A new Guid string is passed as the Id, and the grid refreshes only if the dialog was
            // not cancelled.
            var result = await Modal.Show<CountryModal>(T["CountryModalTitle|Country"], new { Id = Guid.NewGuid().ToString() }, new ModalOptions { Size = ModalSize.Large }).Result;

            if (!result.Cancelled)
            {
                await queryGrid.Refresh();
            }
        }

        async Task OnEditCountry(CountryModel countryModel)
        {
            selectedCountry = countryModel;
            // The whole dialog round trip and any refresh run inside the spinner, so it stays up
            // until both finish.
            await ExecuteWithSpinner(async () =>
            {
                var result = await Modal.Show<CountryModal>(T["CountryModalTitle|Country"], new { Id = countryModel.Id }, new ModalOptions { Size = ModalSize.Large }).Result;

                if (!result.Cancelled)
                {
                    await queryGrid.Refresh();
                }
            });
        }
        async Task OnDeleteCountry(CountryModel model)
        {
            var confirmResult = await Modal
               .Show<ConfirmModal>(T["DeleteConfirmationModalHeader|Confirm Deletion"], new
               {
                   Title = (string)T["DeleteCountryWarning|Are you sure you want to delete this country?"],
                   Message = (string)T["DeleteAreaWarningMessage|This will be permanently deleted and cannot be recovered"],
                   UseStandardModal = true
               })
               .Result;

            // Both checks must pass, and Data is cast to bool, so a confirmed result has to carry
            // a boolean.
            if (!confirmResult.Cancelled && (bool)confirmResult.Data)
            {
                // Clears errors from any earlier attempt so only this deletion's failure is shown.
                _errorSummary.ClearErrors();

                try
                {
                    await Client.PostAsync(new DeleteCountry { Id = model.Id });
                }
                catch (WebServiceException ex)
                { 
                    _errorSummary.DisplayErrors(ex);
                }

                // Runs after a caught service error as well as after success; any other exception
                // type propagates and skips the refresh.
                await queryGrid.Refresh();
            }
        }
        async Task PopulateGridWithCountriesFromFramework()
        { 
            // A WebServiceException from here is shown in the error summary, and the grid is
            // refreshed either way.
            try
            {
                await Client.PostAsync(new CreateAllCountries());
            }
            catch (WebServiceException ex)
            {
                _errorSummary.DisplayErrors(ex);
            }
            await queryGrid.Refresh();
        }  
    }
}
