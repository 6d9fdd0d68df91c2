/*
 * Page at the survey header edit route that places the shared SurveyEditor in a full-width row and
 * passes it SurveyHeaderId from the URL; with no roles given, any signed-in user may open it.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Velvobex.Portal.Blazor.Pages.Survey
{
    [Authorize]
    [Route("/Survey/Headers/Edit/{SurveyHeaderId}")]
    public class SurveyEditorPage : Shared.Infrastructure.VelvobexComponentBase
    {
        [Parameter]
        public string SurveyHeaderId { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "content");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "row justify-content-md-center");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "col-lg-12");

            // The id is passed on as the raw route string; nothing here parses or checks it, and
            // SurveyEditor does the loading and editing.
            builder.OpenComponent<Shared.Domain.Surveys.Components.SurveyEditor>(6);
            builder.AddAttribute(7, "SurveyHeaderId", SurveyHeaderId);
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
