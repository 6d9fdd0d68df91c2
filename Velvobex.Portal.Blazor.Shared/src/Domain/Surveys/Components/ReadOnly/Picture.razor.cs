/*
 * Shows a picture answer read-only inside a Label that also receives the question and answer. The
 * stored thumbnail bytes are inlined as a JPEG data URI in a 200px square image. Clicking the
 * image opens the SurveyPhotoViewer modal through ShowModal, with the answer passed in an
 * anonymous parameter object.
 */
#nullable enable
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Velvobex.Portal.Blazor.Shared.Domain.Surveys.Components.AdditionalComponents;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;

namespace Velvobex.Portal.Blazor.Shared.Domain.Surveys.Components.ReadOnly;

public class Picture : VelvobexComponentBase
{
    [Parameter] public SurveyQuestionModel question { get; set; } = null!;
    [Parameter] public SurveyAnswerModel answer { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Label>(0);
        builder.AddAttribute(1, "answer", answer);
        builder.AddAttribute(2, "question", question);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
        {
            // A null or zero-length thumbnail falls to the else branch, which shows a read-only
            // red text box in place of an image.
            if (answer.Thumbnail != null && answer.Thumbnail.Length != 0)
            {
                content.OpenElement(4, "img");
                content.AddAttribute(5, "class", "img-thumbnail");
                // Base64 grows the data by a third, so a 30,000-byte thumbnail becomes a
                // 40,000-character src string.
                content.AddAttribute(6, "src", "data:image/jpeg;base64," + Convert.ToBase64String(answer.Thumbnail));
                content.AddAttribute(7, "style", "height:200px;width:200px;cursor:pointer");
                content.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnExpandPhoto(answer.Thumbnail)));
                content.CloseElement();
            }
            else
            {
                content.AddMarkupContent(9, "<input type=\"text\" class=\"form-control text-danger\" readonly value=\"No Image Attached\">");
            }
        }));
        builder.CloseComponent();
    }

    private async void OnExpandPhoto(byte[] image)
    {
        await ShowModal<SurveyPhotoViewer>(new { answer });
    }
}
