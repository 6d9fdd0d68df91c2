/*
 * Loads one raw dataset by the Id parameter, binds it to an edit context shared with the
 * surrounding modal instance, and posts an update on save. An empty model is bound first, so a
 * context exists before the fetch completes. A successful save closes the modal with an Ok result,
 * while a web service failure is shown through the validator and leaves the modal open.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Velvobex.Portal.Blazor.Shared.Components.Administration;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;
using Velvobex.Portal.Blazor.Shared.Extensions;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain.Database.Commands;
using Velvobex.Portal.ServiceModel.Domain.Database.Models;
using Velvobex.Portal.ServiceModel.Domain.Database.Queries;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;

namespace Velvobex.Portal.Blazor.Modals.Administration.Enterprise;

[Authorize]
[StringLocalizerKey("Database")]
[ModelModal(typeof(RawDatasetModel))]
[Modal("Database", ModalSize.Large, RequireAuthentication = true)]
public partial class DatabaseModal : VelvobexComponentBase
{
    [CascadingParameter] ModalInstance ModalInstance { get; set; }
    [Parameter] public string Id { get; set; }

    EditContext _editContext;
    RawDatasetModel _rawDatasetModel;
    WebServiceValidator _webServiceValidator;

    protected override Task OnInitializedAsync()
    {
        // Blazor runs this before OnParametersSetAsync, so the form has a context while the
        // dataset is still loading.
        _editContext = new EditContext(new RawDatasetModel());

        return base.OnInitializedAsync();
    }

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();

        await ExecuteWithSpinner(async () =>
        {
            if (isFirstRender)
            {
                var response = await Client.GetAsync<QuerySingleton<RawDatasetModel>>(new GetRawDatasetById() { Id = this.Id });

                // A missing item throws out of the delegate instead of leaving _rawDatasetModel
                // null.
                _rawDatasetModel = response.Item ?? throw new ArgumentException($"Invalid datasets identifier", nameof(Id));

                _editContext = new EditContext(_rawDatasetModel);
                ModalInstance.SetEditContext(_editContext);
            }
        });
    }

    protected async Task<bool> OnSave()
    {
        // Clear earlier server errors first, so only errors from this attempt are shown.
        _webServiceValidator.ClearErrors();

        try
        {
            await ExecuteWithSpinner(async () =>
            {
                RawDatasetModel rawDatasetModel = new RawDatasetModel()
                {
                    Id = this._rawDatasetModel.Id,
                };

                var response = await Client.PostAsync(new UpdateRawDataset()
                {
                    Id = this._rawDatasetModel.Id, RawDatasetModel = rawDatasetModel
                });

            });


            // Reached only when the post did not throw.
            await ModalInstance.ForceCloseAsync(ModalResult.Ok(true));
            return true;
        }
        catch (WebServiceException webServiceException)
        {
            // Server errors are shown on the form and false is returned with the modal still open;
            // other exception types are not caught here.
            _webServiceValidator.DisplayErrors(webServiceException);

        }

        return false;
    }

    protected Task OnClose()
    {
        return ModalInstance.CancelAsync();
    }
}
