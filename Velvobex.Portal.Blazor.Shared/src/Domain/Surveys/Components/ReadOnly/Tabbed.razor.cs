/*
 * Shows a tabbed section read-only as a Label holding a progress bar, with the section's nested
 * rows shown below it while the section is open. Rows are loaded through GetSurveyDetails on the
 * first parameter set and again each time the section collapses. Clicking the Label toggles the
 * section. The cascaded component factory is passed on under the same name, so the nested
 * SurveyRenderer and its components receive it too.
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

public class Tabbed : VelvobexComponentBase
{
    [CascadingParameter(Name = "ComponentFactory")] public ISurveyComponentFactory ComponentFactory { get; set; } = null!;

    [Parameter] public SurveyQuestionModel question { get; set; } = null!;
    [Parameter] public SurveyAnswerModel answer { get; set; } = null!;

    private List<SurveyRow>? surveyRows;
    /// <summary>
    /// Starts closed, so rows are fetched but not shown until the first click.
    /// </summary>
    private bool sectionOpen = false;
    private bool showSpinner = false;
    /// <summary>
    /// Holds SectionProgress as text, so a progress of 75 becomes "75" and the bar style becomes
    /// "width: 75%".
    /// </summary>
    private string scoring = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Label>(0);
        builder.AddAttribute(1, "answer", answer);
        builder.AddAttribute(2, "question", question);
        // The bool the Label sends is ignored, so every click flips the section.
        builder.AddAttribute(3, "OnClick", EventCallback.Factory.Create<bool>(this, () => ToggleSection()));
        builder.AddAttribute(4, "ShowSpinner", showSpinner);
        builder.AddAttribute(5, "AllowClick", !showSpinner && HasChildren());
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(7, "div");
            content.AddAttribute(8, "class", "progress rounded-round");
            content.AddAttribute(9, "style", "height: 1rem;margin-top:.6rem;");
            content.OpenElement(10, "div");
            content.AddAttribute(11, "class", "progress-bar bg-primary");
            content.AddAttribute(12, "style", "width: " + scoring + "%");
            content.CloseElement();
            content.CloseElement();
        }));
        builder.CloseComponent();

        // With no rows, opening shows nothing, and AllowClick is already false in that case.
        if (sectionOpen && HasChildren())
        {
            builder.OpenComponent<CascadingValue<ISurveyComponentFactory>>(13);
            builder.AddAttribute(14, "Value", ComponentFactory);
            builder.AddAttribute(15, "Name", "ComponentFactory");
            builder.AddAttribute(16, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<SurveyRenderer>(17);
                content.AddAttribute(18, "SurveyRows", surveyRows);
                content.AddAttribute(19, "Child", true);
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }

    private bool HasChildren()
    {
        return this.surveyRows != null && this.surveyRows.Any();
    }

    protected override async Task OnParametersSetAsync()
    {
        this.showSpinner = true;

        // This runs on every parameter update, so the bar follows the latest answer even though
        // rows load only on the first pass.
        scoring = answer.SectionProgress.ToString();

        await base.OnParametersSetAsync();

        if (this.isFirstRender)
        {
            await GetSurveyRows();
        }

        this.showSpinner = false;
    }

    private async void ToggleSection()
    {
        sectionOpen = !sectionOpen;

        // Rows are fetched again when the section collapses, so the next opening shows the data
        // from that fetch.
        if (!sectionOpen)
        {
            await GetSurveyRows();
        }
    }

    private async Task GetSurveyRows()
    {
        this.showSpinner = true;

        if (!string.IsNullOrWhiteSpace(answer.SurveyHeaderId))
        {
            var surveyDetails = await Client.GetAsync<QuerySingleton<SurveyModel>>(new GetSurveyDetails
            {
                SurveyHeaderId = Guid.Parse(answer.SurveyHeaderId),
                ParentAnswerId = string.IsNullOrWhiteSpace(answer.Id) ? null : Guid.Parse(answer.Id)
            });
            surveyRows = surveyDetails.Item.Rows;
        }

        this.showSpinner = false;
        // The click callback renders as soon as the handler returns at its first await, so the
        // rows that arrive later need this explicit re-render to appear.
        StateHasChanged();
    }
}
