/*
 * Shows an answer read-only as a single-line text input inside a Label component, taking question
 * and answer as its own parameters.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;

namespace Velvobex.Portal.Blazor.Shared.Domain.Surveys.Components.ReadOnly;

public class Txt : ComponentBase
{
    [Parameter]
    public SurveyQuestionModel question { get; set; }
    [Parameter]
    public SurveyAnswerModel answer { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<Label>(0);
        __builder.AddAttribute(1, "answer", answer);
        __builder.AddAttribute(2, "question", question);
        __builder.AddAttribute(3, "ChildContent", (RenderFragment)(__builder2 =>
        {
            __builder2.OpenElement(4, "input");
            __builder2.AddAttribute(5, "type", "text");
            __builder2.AddAttribute(6, "class", "form-control");
            // The single-argument form adds readonly as a present boolean attribute, so the
            // browser blocks edits.
            __builder2.AddAttribute(7, "readonly");
            // A null answer value shows as an empty box; any other value uses its ToString text.
            __builder2.AddAttribute(8, "value", answer.Value != null ? answer.Value.ToString() : string.Empty);
            __builder2.CloseElement();
        }));
        __builder.CloseComponent();
    }
}
