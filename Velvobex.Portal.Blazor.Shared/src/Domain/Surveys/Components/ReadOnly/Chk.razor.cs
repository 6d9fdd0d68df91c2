/*
 * Shows a stored yes/no answer inside a Label component as a button that cannot be clicked:
 * primary with a check icon when the answer is true, light with no icon otherwise.
 */
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Velvobex.Portal.Blazor.Shared.Domain.Surveys.Components.ReadOnly
{
    public class Chk: ComponentBase
    {
        [Parameter] public SurveyQuestionModel question { get; set; }
        [Parameter] public SurveyAnswerModel answer { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Label>(0);
            builder.AddAttribute(1, "answer", answer);
            builder.AddAttribute(2, "question", question);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
            {
                // Comparing with true means a null answer value is shown as unchecked.
                bool isChecked = answer.Value_Boolean == true;

                content.OpenElement(4, "button");
                content.AddAttribute(5, "type", "button");
                content.AddAttribute(6, "class", "btn btn-" + (isChecked ? "primary" : "light") + "  btn-icon");
                content.AddAttribute(7, "disabled");
                content.OpenElement(8, "i");
                // When the answer is unchecked the class is just "fas fa-", so the icon element
                // renders with no glyph.
                content.AddAttribute(9, "class", "fas fa-" + (isChecked ? "check" : ""));
                content.CloseElement();
                content.CloseElement();
            }));
            builder.CloseComponent();
        }
    }
}
