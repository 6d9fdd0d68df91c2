/*
 * Shows a single-choice answer read-only as a vertical list inside a Label. Each option gets its
 * own div holding one button, so each button sits on its own line. The selected option is found by
 * comparing its Value string with the answer value's ToString. That choice sets the primary or
 * light class, the disabled state and the colour style from GetColour. Font-icon questions render
 * a decoded glyph from ToIcon in an icomoon span.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;
using System.Net;

namespace Velvobex.Portal.Blazor.Shared.Domain.Surveys.Components.ReadOnly;

public class RadV : ComponentBase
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
            foreach (var option in question.Configuration.Options)
            {
                var selected = false;
                // A null answer value means no option is selected and every button is disabled.
                if (answer.Value != null)
                {
                    selected = option.Value == answer.Value.ToString();
                }

                // The margin classes are added where the class attribute is set, giving "btn
                // btn-primary mr-2 mb-2" for the chosen option.
                var buttonClass = "btn btn-" + (selected ? "primary" : "light");

                // The wrapping div opened here is closed after either branch, so both paths stay
                // balanced.
                content.OpenElement(4, "div");
                if (question.Configuration.IsFontIcon)
                {
                    content.OpenElement(5, "button");
                    content.AddAttribute(6, "type", "button");
                    content.AddAttribute(7, "class", buttonClass + " mr-2 mb-2");
                    // False values are omitted by Blazor, leaving only the selected button
                    // enabled, though nothing handles its clicks.
                    content.AddAttribute(8, "disabled", !selected);
                    content.AddAttribute(9, "style", "cursor:default;" + GetColour(option, selected));
                    content.OpenElement(10, "span");
                    content.AddAttribute(11, "class", "icomoon");
                    content.AddContent(12, ToIcon(option.Text));
                    content.CloseElement();
                    content.CloseElement();
                }
                else
                {
                    content.OpenElement(13, "button");
                    content.AddAttribute(14, "type", "button");
                    content.AddAttribute(15, "class", buttonClass + " mr-2 mb-2");
                    content.AddAttribute(16, "disabled", !selected);
                    content.AddAttribute(17, "style", "cursor:default;" + GetColour(option, selected));
                    content.AddContent(18, option.Text);
                    content.CloseElement();
                }
                content.CloseElement();
            }
        }));
        builder.CloseComponent();
    }

    private string ToIcon(string icon)
    {
        // "_" is swapped for ";" to complete the stored entity, e.g. "&#xe900_" becomes
        // "&#xe900;", then it is decoded to the glyph.
        var fixedFontReference = icon.Replace("_", ";");
        return WebUtility.HtmlDecode(fixedFontReference);
    }

    /// <summary>
    /// For example, Colour "#0a0" yields "background-color:#0a0;color:white;" for the selected
    /// option and "color:#0a0;" for the others. A whitespace-only colour yields "".
    /// </summary>
    private string GetColour(QuestionOption option, bool selected)
    {
        var style = string.Empty;
        if (!string.IsNullOrWhiteSpace(option.Colour))
        {
            style += selected ? $"background-color:{option.Colour};color:white;" : $"color:{option.Colour};";
        }

        return style;
    }
}
