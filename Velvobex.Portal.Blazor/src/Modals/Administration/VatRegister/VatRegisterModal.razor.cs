/*
 * Edits a single VAT register entry inside a large modal. Parameter setup loads the entry by Id
 * once, then binds it to an EditContext that is shared with the hosting ModalInstance. A valid
 * submit sends every edited field to the service as one create-or-update command. It closes the
 * modal with a true result on success, or shows the service's validation errors and leaves the
 * modal open. The data group picker writes its selection straight into the bound model.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Shared.Components.Displays;
using Velvobex.Portal.Blazor.Shared.Components.Inputs;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;
using Velvobex.Portal.Blazor.Shared.Extensions;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Models;
using Velvobex.Portal.ServiceModel.Domain.VatRegister.Commands;
using Velvobex.Portal.ServiceModel.Domain.VatRegister.Models;
using Velvobex.Portal.ServiceModel.Domain.VatRegister.Queries;
using Velvobex.Portal.Blazor.Shared.Components.Administration;
using Velvobex.Portal.ServiceModel.Infrastructure;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.Blazor.Modals.Administration.VatRegister
{
    [StringLocalizerKey("VatRegister")]
    [ModelModal(typeof(VatRegisterModel))]
    [ModalAttribute("VatRegister", ModalSize.Large)]
    public partial class VatRegisterModal : VelvobexComponentBase
    {
        #region Injects

        [Inject]
        IStringLocalizer<VatRegisterModal> T { get; set; }

        #endregion

        [CascadingParameter]
        ModalInstance ModalInstance { get; set; }

        [Parameter]
        public string Id { get; set; }
        
        private EditContext editContext;
        private VatRegisterModel vatRegisterModel;
        private WebServiceValidator webServiceValidator;

        protected override async Task OnInitializedAsync()
        {
            // Placeholder model and context so the EditForm has something to render before the
            // load finishes (the base class awaits before the first render).
            this.editContext = new EditContext(this.vatRegisterModel = new VatRegisterModel());

            await base.OnInitializedAsync();
        }

        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();

            // The load runs only while isFirstRender is set, so later parameter updates do not
            // overwrite edits in progress.
            await ExecuteWithSpinner(async () =>
            {
                if (isFirstRender)
                {
                    var result = await this.Client.GetAsync<QuerySingleton<VatRegisterModel>>(new GetVatRegisterById()
                        {VatRegisterId = Id});
                    this.vatRegisterModel = result.Item;

                    // When the query returns no item, a blank model with a freshly generated Guid
                    // string id is used instead, and the later post sends that id.
                    if (this.vatRegisterModel == null)
                    {
                        this.vatRegisterModel = new VatRegisterModel {Id = Guid.NewGuid().ToString()};
                    }

                    // The EditContext must be rebuilt because it is tied to one model instance,
                    // and the placeholder from OnInitializedAsync points at the discarded object.
                    this.editContext = new EditContext(this.vatRegisterModel);

                    this.ModalInstance.SetEditContext(this.editContext);

                }
            });
        }

        protected async Task<bool> HandleValidSubmit()
        {
            // Clears errors from an earlier failed submit so only this attempt's server messages
            // are shown.
            this.webServiceValidator.ClearErrors();

            try
            {
                await ExecuteWithSpinner(async () =>
                {
                    await this.Client.PostAsync(new CreateUpdateVatRegister
                    {
                        Id = this.vatRegisterModel.Id,
                        Name = this.vatRegisterModel.Name,
                        Amount = this.vatRegisterModel.Amount,
                        IsDefault = this.vatRegisterModel.IsDefault,
                        FromDate = this.vatRegisterModel.FromDate,
                        ToDate = this.vatRegisterModel.ToDate,
                        DataGroupId = this.vatRegisterModel.DataGroupId == null ? null : Guid.Parse(this.vatRegisterModel.DataGroupId)
                    });
                });

                // Reached only after the post completes without throwing.
                await ModalInstance.ForceCloseAsync(ModalResult.Ok(true));
                return true;
            }
            catch (ServiceStack.WebServiceException ex)
            {
                this.webServiceValidator.DisplayErrors(ex);
            }

            return false;
        }

        /// <summary>
        /// Stores only the chosen group's id on the model; the command converts it to a Guid at
        /// submit time.
        /// </summary>
        private void OnDataGroupSelected(DataGroupModel dataGroup)
        {
            this.vatRegisterModel.DataGroupId = dataGroup.Id;
        }
    }
}
