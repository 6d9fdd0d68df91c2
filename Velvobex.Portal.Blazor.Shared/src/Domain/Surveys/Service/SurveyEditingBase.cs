/*
 * Base for survey answer components. It takes a question and an answer as parameters, posts answer
 * and picture changes to the server, and works out whether notes or a picture must go with the
 * answer. Those flags come from trigger values in the question configuration. They are refreshed
 * when parameters arrive and after each successful answer update.
 */
using Microsoft.AspNetCore.Components;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Domain.Survey.Commands;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;
using ServiceStack;

namespace Velvobex.Portal.Blazor.Shared.Domain.Surveys.Service;

public class SurveyEditingBase : VelvobexComponentBase
{
    [Parameter]
    public SurveyQuestionModel question { get; set; }

    [Parameter]
    public SurveyAnswerModel answer { get; set; }

    public bool NotesRequired { get; set; }
    public bool PictureRequired { get; set; }

    public bool CorrectiveActionRequired { get; set; }

    /// <summary>
    /// Recomputing here keeps the flags in step when the parent passes a different question or
    /// answer.
    /// </summary>
    protected override Task OnParametersSetAsync()
    {
        SetNotesRequired();
        SetPictureRequired();
        return base.OnParametersSetAsync();
    }

    /// <summary>
    /// The flags are recomputed only after the post succeeds, and they read the answer parameter
    /// property rather than this argument. If the post fails, the error is only written to the
    /// console. Because the method is async void, callers cannot await it or catch its failures.
    /// </summary>
    public async void UpdateAnswer(SurveyAnswerModel answer)
    {
        try
        {
            await Console.Out.WriteLineAsync(answer.Id + " Updated");
            await Client.PostAsync(new UpdateSurveyAnswer
            {
                Answer = answer,
                Question = question,
            });
            SetNotesRequired();
            SetPictureRequired();
            StateHasChanged();
        }
        catch (Exception ex)
        {
            await Console.Out.WriteLineAsync(answer?.Id + " Update failed: " + ex.Message);
        }
    }

    /// <summary>
    /// Sends the picture bytes for one answer. No flags or render state change here, and failures
    /// are only logged.
    /// </summary>
    public async void UpdatePicture(string surveyAnswerId, string surveyHeaderId, byte[] picture)
    {
        try
        {
            await Console.Out.WriteLineAsync(surveyAnswerId + " Updated");
            await Client.PostAsync(new CreateUpdateSurveyAnswerPicture
            {
                SurveyAnswerId = surveyAnswerId,
                SurveyHeaderId = surveyHeaderId,
                Picture = picture
            });
        }
        catch (Exception ex)
        {
            await Console.Out.WriteLineAsync(surveyAnswerId + " Update failed: " + ex.Message);
        }
    }

    public void SetNotesRequired()
    {
        string? NotesTrigger = question?.Configuration?.NotesTriggerValue;
        string? NotesTriggerNeg = question?.Configuration?.NotesTriggerValueNeg;
        string? AnswerValue = answer?.Value;

        // Example: with trigger "No", an answer of "No" requires notes. With negative trigger
        // "Yes", any answer other than "Yes" requires notes, null included. A blank trigger is
        // ignored.
        NotesRequired = (!string.IsNullOrWhiteSpace(NotesTrigger) && AnswerValue == NotesTrigger) ||
                        (!string.IsNullOrWhiteSpace(NotesTriggerNeg) && AnswerValue != NotesTriggerNeg);
    }

    public void SetPictureRequired()
    {
        string? PictureTrigger = question?.Configuration?.PictureTriggerValue;
        string? PictureTriggerNeg = question?.Configuration?.PictureTriggerValueNeg;
        string? AnswerValue = answer?.Value;

        // Same rule as for notes, using the picture trigger pair.
        PictureRequired = (!string.IsNullOrWhiteSpace(PictureTrigger) && AnswerValue == PictureTrigger) ||
                          (!string.IsNullOrWhiteSpace(PictureTriggerNeg) && AnswerValue != PictureTriggerNeg);
    }


}
