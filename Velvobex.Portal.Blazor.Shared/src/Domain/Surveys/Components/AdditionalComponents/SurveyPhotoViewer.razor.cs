/*
 * SurveyPhotoViewer is a modal that fetches one survey image's bytes through the inherited Client
 * when it initializes. GetImage takes the answer image by Answer.Id if Answer is set, otherwise
 * the attached picture by AttachedPicture.Id, otherwise null. If both parameters are set, Answer
 * wins.
 */
namespace Velvobex.Portal.Blazor.Shared.Domain.Surveys.Components.AdditionalComponents;

using Velvobex.Portal.Blazor.Shared.Components.Administration;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Infrastructure;

using Velvobex.Portal.ServiceModel.Domain.Survey.Models;
using Velvobex.Portal.ServiceModel.Domain.Survey.Queries;
using Velvobex.Portal.ServiceModel.Objects;

using Microsoft.JSInterop;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

using ServiceStack;

using System.Threading.Tasks;

[Modal("View Image", ModalSize.Default, backdrop: true, keyboard: false)]
public partial class SurveyPhotoViewer : VelvobexComponentBase
{
    /// <summary>
    /// This stays null when neither parameter is set.
    /// </summary>
    private byte[] image;

    [CascadingParameter] ModalInstance ModalInstance { get; set; }

    [Parameter] public SurveyAnswerModel Answer { get; set; }
    [Parameter] public SurveyAnswerPictureModel AttachedPicture { get; set; }

    protected override async Task OnInitializedAsync()
    {
        // The image loads only during initialization, so parameters set afterwards do not fetch a
        // different image.
        image = await GetImage();
        await base.OnInitializedAsync();
    }

    private async Task<byte[]> GetImage()
    {
        if (Answer != null)
        {
            // answer image
            var Response = await Client.GetAsync<ScalarResponse<byte[]>>(new GetSurveyAnswerImage
            {
                SurveyAnswerId = Answer.Id
            });

            // Only the byte payload of the scalar response is kept.
            return Response.Value;
        }
        else if (AttachedPicture != null)
        {
            // attached image
            var Response = await Client.GetAsync<ScalarResponse<byte[]>>(new GetSurveyAttachedImage
            {
                SurveyAnswerPictureId = AttachedPicture.Id
            });

            return Response.Value;
        }
        else { return null; }
    }
}
