/*
 * Shows an answer read-only as a six-row textarea inside a Label component, taking question and
 * answer as its own parameters.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;

namespace Velvobex.Portal.Blazor.Shared.Domain.Surveys.Components.ReadOnly;

public class TxtA : ComponentBase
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
            __builder2.OpenElement(4, "textarea");
            __builder2.AddAttribute(5, "rows", "6");
            __builder2.AddAttribute(6, "cols", "6");
            __builder2.AddAttribute(7, "class", "form-control");
            // The answer text goes into the placeholder attribute, so it appears as hint text
            // while the textarea's own content stays empty; a null value gives an empty
            // placeholder.
            __builder2.AddAttribute(8, "placeholder", answer.Value != null ? answer.Value.ToString() : string.Empty);
            // Added as a present boolean attribute, which blocks edits.
            __builder2.AddAttribute(9, "readonly");
            __builder2.CloseElement();
        }));
        __builder.CloseComponent();
    }
}
