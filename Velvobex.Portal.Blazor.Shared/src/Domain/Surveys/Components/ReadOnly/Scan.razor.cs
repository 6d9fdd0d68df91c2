/*
 * Shows a scanned answer read-only as a text box inside a Label, holding the value's ToString or
 * an empty string when there is no value.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;

namespace Velvobex.Portal.Blazor.Shared.Domain.Surveys.Components.ReadOnly;

public class Scan : ComponentBase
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
            content.AddAttribute(5, "type", "text");
            content.AddAttribute(6, "class", "form-control");
            // The single-argument AddAttribute adds a boolean attribute, so it renders as a bare
            // readonly.
            content.AddAttribute(7, "readonly");
            // Non-string values appear through ToString, so the number 42 shows as "42".
            content.AddAttribute(8, "value", answer.Value != null ? answer.Value.ToString() : string.Empty);
            content.CloseElement();
        }));
        builder.CloseComponent();
    }
}
