/*
 * Shows a survey picture answer and lets the user view or replace the photo through modals. When a
 * non-empty thumbnail exists, it renders the image, which opens SurveyPhotoViewer, plus a Change
 * Photo button. Otherwise it shows a read-only "No Image Attached" box with a camera button. Both
 * buttons run OnTakePhoto, which opens an AddPhotoModal over a new AddSurveyPhoto and hands the
 * returned photo bytes to UpdatePicture along with the answer's ids.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;
using Velvobex.Portal.Blazor.Shared.Components.Modals;
using Velvobex.Portal.Blazor.Shared.Domain.Surveys.Components.AdditionalComponents;
using Velvobex.Portal.Blazor.Shared.Domain.Surveys.Service;
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Models;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.Blazor.Shared.Domain.Surveys.Components.Editor;

public class Picture : SurveyEditingBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Label>(0);
        builder.AddAttribute(1, "answer", answer);
        builder.AddAttribute(2, "question", question);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(4, "div");
            // Null and zero-length thumbnails both count as having no image.
            if (answer.Thumbnail != null && answer.Thumbnail.Length != 0)
            {
                content.OpenElement(5, "img");
                content.AddAttribute(6, "class", "img-thumbnail");
                // The thumbnail bytes are embedded as a base64 JPEG data URI, so the image needs
                // no separate request.
                content.AddAttribute(7, "src", "data:image/jpeg;base64," + Convert.ToBase64String(answer.Thumbnail));
                content.AddAttribute(8, "style", "height:200px;width:200px;cursor:pointer");
                content.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnExpandPhoto(answer.Thumbnail)));
                content.CloseElement();
                content.AddMarkupContent(10, "\r\n            ");
                content.OpenElement(11, "button");
                content.AddAttribute(12, "class", "btn btn-primary mt-1");
                content.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnTakePhoto()));
                content.AddAttribute(14, "style", "width:200px");
                content.AddContent(15, "Change Photo");
                content.CloseElement();
            }
            else
            {
                content.OpenElement(16, "div");
                content.AddAttribute(17, "style", "display: flex; align-items: center;");
                content.AddMarkupContent(18, "<input type=\"text\" class=\"form-control text-danger\" readonly value=\"No Image Attached\">\r\n                ");
                content.OpenElement(19, "button");
                content.AddAttribute(20, "class", "btn btn-primary btn-icon ml-1");
                content.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnTakePhoto()));
                content.AddMarkupContent(22, "<i class=\"far fa-camera\"></i>");
                content.CloseElement();
                content.CloseElement();
            }
            content.CloseElement();
        }));
        builder.CloseComponent();
    }

    async void OnExpandPhoto(byte[] image)
    {
        // The viewer modal receives the whole answer as its answer parameter.
        var resultModal = await this.ShowModal<SurveyPhotoViewer>(new { answer = this.answer });
    }

    async void OnTakePhoto()
    {
        // The modal fills a fresh AddSurveyPhoto, with its picture type field disabled and its
        // notes field enabled.
        ModalResult result = await this.ShowModal<AddPhotoModal<AddSurveyPhoto>>(new { photo = new AddSurveyPhoto(), disablePictureType = true, disableNotes = false });
        // A null result, or a result with no Data, uploads nothing and leaves the answer
        // unchanged.
        if (result != null && result.Data != null)
        {
            var uploadImage = (AddSurveyPhoto)result.Data;
            // Only the photo bytes are passed on, keyed by the answer's Id and SurveyHeaderId.
            UpdatePicture(answer.Id, answer.SurveyHeaderId, uploadImage.Photo);
        }
    }

    /// <summary>
    /// Model that the photo modal fills in and returns as the result's Data; it implements
    /// IUploadPhoto so AddPhotoModal can work with it.
    /// </summary>
    private class AddSurveyPhoto : IUploadPhoto
    {
        public PictureTypeModel PictureType { get; set; }
        public byte[] Photo { get; set; }
        public string Notes { get; set; }
    }
}
