/*
 * Shows a slider answer read-only as a disabled range input inside a Label. The configured minimum
 * and maximum appear below it, with the current value between them.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;

namespace Velvobex.Portal.Blazor.Shared.Domain.Surveys.Components.ReadOnly;

public class Sld : ComponentBase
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
            var minimum = question.Configuration.Minimum;
            var maximum = question.Configuration.Maximum;
            // Convert.ToInt32 rounds fractional numbers to the nearest even integer (4.5 gives 4,
            // 5.5 gives 6). It throws for text that is not an integer, such as "4.5". A missing
            // value shows as 0.
            var currentValue = answer.Value != null ? Convert.ToInt32(answer.Value) : 0;

            content.OpenElement(4, "input");
            content.AddAttribute(5, "type", "range");
            content.AddAttribute(6, "class", "form-range w-100");
            // Missing bounds fall back to 0 and 100 for the input, while the labels below show the
            // words Min and Max instead of those numbers.
            content.AddAttribute(7, "min", (object)(minimum ?? 0d));
            content.AddAttribute(8, "max", (object)(maximum ?? 100d));
            content.AddAttribute(9, "value", (object)currentValue);
            content.AddAttribute(10, "disabled");
            content.CloseElement();
            content.AddMarkupContent(11, "\r\n    ");
            // For example, Minimum null, Maximum 10 and value 7 give a 0–10 slider set at 7, with
            // the labels Min, 7 and 10.
            content.OpenElement(12, "div");
            content.AddAttribute(13, "class", "d-flex justify-content-between");
            content.OpenElement(14, "p");
            content.AddAttribute(15, "class", "text-muted");
            content.AddContent(16, minimum.HasValue ? (object)minimum.Value : "Min");
            content.CloseElement();
            content.AddMarkupContent(17, "\r\n        ");
            content.OpenElement(18, "h6");
            content.AddAttribute(19, "class", "pl-2 text-primary font-weight-bold");
            content.AddContent(20, (object)currentValue);
            content.CloseElement();
            content.AddMarkupContent(21, "\r\n        ");
            content.OpenElement(22, "p");
            content.AddAttribute(23, "class", "text-muted");
            content.AddContent(24, maximum.HasValue ? (object)maximum.Value : "Max");
            content.CloseElement();
            content.CloseElement();
        }));
        builder.CloseComponent();
    }
}
