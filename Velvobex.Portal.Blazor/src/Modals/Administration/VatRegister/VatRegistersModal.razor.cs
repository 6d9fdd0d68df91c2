/*
 * Lists VAT registers in an administration grid and handles create, edit and delete actions on
 * them. Create and edit both open the same VatRegisterModal, differing only in the Id passed, and
 * reload the grid only when that dialog closes without being cancelled. Delete first asks for
 * confirmation through ConfirmModal with localized text. It then posts a DeleteVatRegister
 * command, shows any web service errors, and reloads the grid. The queryGrid field is the shared
 * state that all three paths refresh.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Localization;
using Microsoft.AspNetCore.Components;
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Shared.Components.Administration;
using Velvobex.Portal.Blazor.Shared.Components.Grids.Columns;
using Velvobex.Portal.Blazor.Shared.Components.Grids;
using Velvobex.Portal.Blazor.Shared.Components.Menus;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Command;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;
using Velvobex.Portal.Blazor.Shared.Components.Modals;
using Velvobex.Portal.Blazor.Shared.Components.Notification.Interfaces;
using Velvobex.Portal.Blazor.Shared.Extensions;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain.VatRegister.Commands;
using Velvobex.Portal.ServiceModel.Domain.VatRegister.Models;
using Velvobex.Portal.ServiceModel.Domain.VatRegister.Queries;
using ServiceStack;

namespace Velvobex.Portal.Blazor.Modals.Administration.VatRegister;

[AdministrationModal("VAT Register", "Configuration", icon: "money-check-edit-alt",
    size: ModalSize.Large, requireAuthentication: true, roles: new [] {
        "GodMode", "KingMode", "Administrator", "Data Administrator",
    }, hasSaveButton: false, Size = ModalSize.FullSize, HasSaveButton = false)]
[ModelsModal(typeof(VatRegistersModel), url: "/Settings/VatRegister")]
[StringLocalizerKey("VatRegisters")]
public partial class VatRegistersModal : AdministrationComponent
{
    [Inject] INotificationService NotificationService { get; set; }
    [Inject] IStringLocalizer<VatRegistersModal> T { get; set; }

    // Created with the field, so every handler can call Refresh on it, and all three actions
    // reload through this one instance.
    QueryGrid<VatRegistersModel> queryGrid = new();

    WebServiceValidator webServiceValidator;

    private async Task OnCreateVatRegister()
    {
        // The spinner covers the whole time the dialog is open, because the awaited Result task
        // only completes once the dialog closes.
        await ExecuteWithSpinner(async () =>
        {
            var response = await Modal.Show<VatRegisterModal>("VatRegisterCreateUpdate",
                new { Id = Guid.Empty.ToString() },
                new ModalOptions()
                {
                    Size = ModalSize.Large
                }).Result;

            // A cancelled dialog skips the refresh, so closing without saving causes no reload of
            // the grid.
            if (!response.Cancelled)
            {
                await queryGrid.Refresh();
            }
        });
    }

    private async Task OnEditVatRegister(VatRegistersModel model)
    {
        await ExecuteWithSpinner(async () =>
        {
            var response = await Modal.Show<VatRegisterModal>("VatRegisterCreateUpdate",
                new { Id = model.Id },
                new ModalOptions()
                {
                    Size = ModalSize.Large
                }).Result;

            if (!response.Cancelled)
            {
                await queryGrid.Refresh();
            }
        });
    }

    private async Task OnDeleteVatRegister(VatRegistersModel model)
    {
        var confirm = await Modal.Show<ConfirmModal>("Confirm Cancellation",
            new
            {
                Title = (string)T["DeleteVatRegisterWarning|Are you sure you want to do this?"],
                Message =
                    (string)T["DeleteVatRegisterWarningMessage|This will be permanently deleted and cannot be recovered"],
                UseInBuiltIcon = true,
                UseStandardModal = true
            }).Result;

        // Both checks must pass: the dialog must not be cancelled, and its returned data must be
        // true.
        if (!confirm.Cancelled && (bool)confirm.Data)
        {
            try
            {
                await Client.PostAsync(new DeleteVatRegister() { VatRegisterId = model.Id });
            }
            catch (WebServiceException exception)
            {
                WebServiceValidator.DisplayErrors(exception);
            }
            
            // Runs after the catch as well, so the grid is reloaded whether the delete succeeded
            // or its errors were displayed.
            await queryGrid.Refresh();
        }
    }
}
