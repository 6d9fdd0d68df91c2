/*
 * Shows a repeating question read-only as a Label with no child content, followed by the repeat's
 * nested rows rendered by SurveyRenderer in child mode. The rows are fetched during initialisation
 * with GetSurveyDetails. The request is keyed by the answer's survey header and, when set, the
 * answer's own id as the parent answer.
 */
#nullable enable
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Velvobex.Portal.Blazor.Shared.Domain.Surveys.Factories;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;
using Velvobex.Portal.ServiceModel.Domain.Survey.Queries;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.Blazor.Shared.Domain.Surveys.Components.ReadOnly;

public class Repeat : VelvobexComponentBase
{
    private bool showSpinner = false;

    /// <summary>
    /// Stays null until the fetch fills it. A null or empty list hides the nested renderer and
    /// disables clicking on the Label.
    /// </summary>
    private List<SurveyRow>? surveyRows { get; set; }

    [Parameter] public SurveyQuestionModel question { get; set; } = null!;
    [Parameter] public SurveyAnswerModel answer { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Label>(0);
        builder.AddAttribute(1, "answer", answer);
        builder.AddAttribute(2, "question", question);
        builder.AddAttribute(3, "ShowSpinner", showSpinner);
        builder.AddAttribute(4, "AllowClick", !showSpinner && HasChildren());
        builder.CloseComponent();

        if (HasChildren())
        {
            builder.OpenComponent<SurveyRenderer>(5);
            builder.AddAttribute(6, "SurveyRows", surveyRows);
            builder.AddAttribute(7, "Child", true);
            builder.CloseComponent();
        }
    }

    private bool HasChildren()
    {
        return this.surveyRows != null && this.surveyRows.Any();
    }

    protected override async Task OnInitializedAsync()
    {
        // Blazor renders once at the first incomplete await, so the Label shows the spinner while
        // the request is pending.
        this.showSpinner = true;

        await base.OnInitializedAsync();

        // Guid.Parse throws a FormatException for non-GUID text in SurveyHeaderId or Id.
        if (this.isFirstRender && !string.IsNullOrWhiteSpace(answer.SurveyHeaderId))
        {
            var surveyDetails = await Client.GetAsync<QuerySingleton<SurveyModel>>(new GetSurveyDetails
            {
                SurveyHeaderId = Guid.Parse(answer.SurveyHeaderId),
                ParentAnswerId = string.IsNullOrWhiteSpace(answer.Id) ? null : Guid.Parse(answer.Id)
            });
            surveyRows = surveyDetails.Item.Rows;
        }

        this.showSpinner = false;
    }
}
