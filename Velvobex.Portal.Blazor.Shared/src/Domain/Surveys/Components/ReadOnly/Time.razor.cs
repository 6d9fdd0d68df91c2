/*
 * Shows a time answer read-only as a time input inside a Label, built from the answer's
 * date-time-offset value; only the clock time is shown and the date is dropped.
 */
#nullable enable
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;

namespace Velvobex.Portal.Blazor.Shared.Domain.Surveys.Components.ReadOnly;

public class Time : ComponentBase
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
            content.OpenElement(4, "input");
            content.AddAttribute(5, "class", "form-control");
            content.AddAttribute(6, "type", "time");
            content.AddAttribute(7, "name", "time");
            // "HH:mm" gives 24-hour time in the value's own offset, so 2:05 PM shows as "14:05".
            // Seconds are dropped, and a null value leaves the input empty.
            content.AddAttribute(8, "value", answer.Value_DateTimeOffset.HasValue ? answer.Value_DateTimeOffset.Value.ToString("HH:mm") : string.Empty);
            content.AddAttribute(9, "readonly");
            content.CloseElement();
        }));
        builder.CloseComponent();
    }
}
