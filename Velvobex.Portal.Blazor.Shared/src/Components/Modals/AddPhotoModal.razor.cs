/*
 * Lets a user attach a photo to an upload request, taken with the camera or picked as a file, and
 * optionally pick a picture type. Both photo sources end in SetRequestPhoto, which stores the
 * bytes on Request, builds a preview and marks the modal as changed. OnSave either only validates
 * and returns the request as the modal result, or posts it and closes with true. Service errors
 * keep the modal open and show the messages.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Velvobex.Portal.Blazor.Shared.Components.Inputs;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;
using Velvobex.Portal.Blazor.Shared.Extensions;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Commands;
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Models;
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Queries;
using Velvobex.Portal.ServiceModel.Infrastructure;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.Blazor.Shared.Components.Modals;

public partial class AddPhotoModal<TUploadPhoto> : VelvobexComponentBase where TUploadPhoto : IUploadPhoto
{
    [CascadingParameter] private ModalInstance ModalInstance { get; set; }
    [Inject] private IStringLocalizer<AddPhotoModal<AddPhotoToWorkOrder>> T { get; set; }
    [Inject] private NavigationManager NavigationManager { get; set; }
    [Inject] private IJSRuntime JSRuntime { get; set; }
    [Inject] private JsonHttpClient Client { get; set; }

    [Parameter] public TUploadPhoto Request { get; set; }
    [Parameter] public bool ReturnRequest { get; set; }
    /// <summary>
    /// Default is 25 MiB (25 × 1024 × 1024 bytes); OpenReadStream throws when a picked file is
    /// larger.
    /// </summary>
    [Parameter] public int MaxFileSize { get; set; } = 26214400;
    [Parameter] public bool PictureTypeSupport { get; set; } = true;
    bool takePhoto { get; set; }
    bool uploadPhoto { get; set; }

    EditContext editContext;
    string photo;
    string photoBase64;
    byte[] photoByte;
    PictureTypeModel selectedPictureType;
    QueryList<PictureTypeModel> pictureTypes;
    WebServiceValidator webServiceValidator;
    List<string> acceptedFileTypes = new() { ".jpeg", ".png" };


    /// <summary>
    /// Picture types are reloaded on every parameter set, but the edit context is built only on
    /// first render, so the modal keeps one context bound to Request.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        if (PictureTypeSupport)
        {
            pictureTypes = await GetPictureTypes();
        }
        await base.OnParametersSetAsync();
        if (isFirstRender)
        {
            editContext = new EditContext(Request);
            ModalInstance.SetEditContext(editContext);
        }
    }

    private async Task<QueryList<PictureTypeModel>> GetPictureTypes() => await Client.GetAsync(new GetPictureTypes());

    async Task OnPhotoTaken(string blobUrl)
    {
        takePhoto = false;
        // The camera hands back a blob URL, so its bytes are fetched over HTTP and then follow the
        // same path as an uploaded file.
        photoByte = await Client.GetByteArrayAsync(blobUrl);
        SetRequestPhoto(photoByte);
    }

    void OnCancel()
    {
        takePhoto = false;
    }

    void OnPhotoCancelled() => takePhoto = false;

    async Task OnCameraDenied(string error)
    {
        takePhoto = false;
        this.Modal.Show<CameraErrorModal>("Camera Request Error", new { Error = error });
    }

    private async Task OnUploadPhoto(IReadOnlyList<IBrowserFile> uploadedFiles)
    {
        // Only the first selected file is read; any others are ignored.
        var uploadedPhoto = uploadedFiles.First();

        using (var memoryStream = new MemoryStream())
        {
            await uploadedPhoto.OpenReadStream(MaxFileSize).CopyToAsync(memoryStream);

            photoByte = memoryStream.ToArray();
            SetRequestPhoto(photoByte);
        }
    }

    private void SetRequestPhoto(byte[] photoByte)
    {
        photoBase64 = Convert.ToBase64String(photoByte);
        // Data URL used for the on-screen preview.
        photo = "data:image/jpeg;base64," + photoBase64;
        Request.Photo = photoByte;
        // Marks the modal dirty; RemovePhoto undoes this with ResetHasChanges.
        ModalInstance.SetHasChanges();
        StateHasChanged();
    }

    private void RemovePhoto()
    {
        photo = null;
        takePhoto = false; 
        uploadPhoto = false;
        Request.Photo = null;
        Request.Notes = null;
        Request.PictureType = null;
        ModalInstance.ResetHasChanges();
    }


    async Task OnSave()
    {
        // Clears errors from an earlier attempt before trying again.
        webServiceValidator.ClearErrors();

        try
        {
            if (ReturnRequest)
            {
                // In this mode nothing is posted; the caller gets the validated request as an
                // IUploadPhoto result.
                await Client.Validate<TUploadPhoto>(Request);
                await ModalInstance.ForceCloseAsync(ModalResult.Ok<IUploadPhoto>(Request));
                return;
            }

            await Client.PostAsync(Request);

            await ModalInstance.ForceCloseAsync(ModalResult.Ok(true));
        }
        catch (ServiceStack.WebServiceException e)
        {
            // The modal stays open so the user can correct the input.
            webServiceValidator.DisplayErrors(e);
        }
    }
}
