/*
 * Provides the modal form for creating or editing a data group type. On the first parameter set it
 * fetches the type by Id, or builds a new model with a fresh Guid when there is no Id or no
 * result. It then wraps that model in an EditContext and hands it to the cascading modal instance.
 * A valid submit posts a single create-or-update command, closes the modal with an Ok result on
 * success, and otherwise shows the service's validation errors while the modal stays open.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Shared.Components.Administration;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;
using Velvobex.Portal.Blazor.Shared.Extensions;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Commands;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Models;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Queries;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;

namespace Velvobex.Portal.Blazor.Modals.Administration.Security
{
    [StringLocalizerKey("DataGroupType")]
    [ModelModal(typeof(DataGroupTypeModel))]
    [Modal("DataGroup", ModalSize.Large)]
    public partial class DataGroupTypeModal
    {
        /// <summary>
        /// Supplied by the enclosing modal, which receives the edit context and is force-closed
        /// after a successful save.
        /// </summary>
        [CascadingParameter]
        ModalInstance ModalInstance { get; set; }

        /// <summary>
        /// When null or empty, nothing is fetched and a new model is created instead.
        /// </summary>
        [Parameter] public string Id { get; set; }

        [Inject] private IStringLocalizer<DataGroupTypeModal> T { get; set; }

        private EditContext editContext;
        private DataGroupTypeModel dataGroupTypeModel;

        public List<UserModel> unassignedUsers = new List<UserModel>();
        public List<UserModel> assignedUsers = new List<UserModel>();
        public List<UserModel> usersToAssign = new List<UserModel>();
        public List<UserModel> usersToUnassign = new List<UserModel>();

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // Gives the form a non-null context before OnParametersSetAsync builds the real one
            // over the loaded model.
            editContext = new EditContext(new DataGroupModel());
        }

        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();
            await ExecuteWithSpinner(async () =>
            {
                // Guarded so that repeated parameter sets do not rebuild the model and edit
                // context over the user's edits.
                if (isFirstRender)
                {
                    if (!string.IsNullOrEmpty(Id))
                    {
                        var result = await Client.GetAsync<QuerySingleton<DataGroupTypeModel>>(new GetDataGroupTypeById { DataGroupTypeId = Id });
                        dataGroupTypeModel = result.Item;
                    }

                    // Also covers an Id whose fetch returned no Item, which then becomes a new
                    // type with a generated Id.
                    if (dataGroupTypeModel == null)
                        dataGroupTypeModel = new DataGroupTypeModel { Id = Guid.NewGuid().ToString(), IsNew = true };
                    editContext = new EditContext(dataGroupTypeModel);
                    ModalInstance.SetEditContext(editContext);
                }
            });
        }

        protected async Task<bool> HandleValidSubmit()
        {
            // Clears errors from any earlier failed attempt before posting again.
            webServiceValidator.ClearErrors();
            try
            {
                await ExecuteWithSpinner(async () =>
                {
                    // Create and update share this command, and only Id, Name and Description are
                    // sent.
                    await Client.PostAsync(new CreateUpdateDataGroupType
                    {
                        Id = dataGroupTypeModel.Id,
                        Name = dataGroupTypeModel.Name,
                        Description = dataGroupTypeModel.Description
                    });
                });
                // Reached only if the post did not throw, so the modal closes only after a
                // successful save.
                await ModalInstance.ForceCloseAsync(ModalResult.Ok(true));
                return true;
            }
            catch (WebServiceException exception)
            {
                // Shows the server's errors and leaves the modal open, so the method returns
                // false. Other exception types propagate to the caller.
                webServiceValidator.DisplayErrors(exception);
            }

            return false;
        }

        private WebServiceValidator webServiceValidator;
    }
}
