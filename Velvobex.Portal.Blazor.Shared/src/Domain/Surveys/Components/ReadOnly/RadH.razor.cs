/*
 * Shows a single-choice answer read-only as buttons laid out one after another in a Label, with
 * one button per option. Each option's Value is compared as a string with the answer value to find
 * the chosen button. That button gets the primary style, stays enabled and is filled with the
 * option colour from GetColour. The other buttons are light, disabled and coloured only in their
 * text. Icon questions show a glyph decoded by ToIcon instead of the option text.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;
using System.Net;

namespace Velvobex.Portal.Blazor.Shared.Domain.Surveys.Components.ReadOnly;

public class RadH : ComponentBase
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
                // With no answer value, nothing matches and every button is disabled.
                if (answer.Value != null)
                {
                    // Only an exact string match selects an option; an answer of 2.0 becomes "2"
                    // or "2.0" depending on its type and culture, and only a Value with that exact
                    // text matches.
                    selected = option.Value == answer.Value.ToString();
                }

                var buttonClass = "btn btn-" + (selected ? "primary" : "light") + " mr-2 mb-2";
                var buttonStyle = "cursor:default;" + GetColour(option, selected);

                if (question.Configuration.IsFontIcon)
                {
                    content.OpenElement(4, "button");
                    content.AddAttribute(5, "type", "button");
                    content.AddAttribute(6, "class", buttonClass);
                    // Blazor drops a false disabled attribute, so the single selected button is
                    // the only enabled one, and it has no handler.
                    content.AddAttribute(7, "disabled", !selected);
                    content.AddAttribute(8, "style", buttonStyle);
                    content.OpenElement(9, "span");
                    content.AddAttribute(10, "class", "icomoon");
                    content.AddContent(11, ToIcon(option.Text));
                    content.CloseElement();
                    content.CloseElement();
                }
                else
                {
                    // Distinct sequence numbers from the icon branch let the diff tell the two
                    // button shapes apart.
                    content.OpenElement(12, "button");
                    content.AddAttribute(13, "type", "button");
                    content.AddAttribute(14, "class", buttonClass);
                    content.AddAttribute(15, "disabled", !selected);
                    content.AddAttribute(16, "style", buttonStyle);
                    content.AddContent(17, option.Text);
                    content.CloseElement();
                }
            }
        }));
        builder.CloseComponent();
    }

    private string ToIcon(string icon)
    {
        // Underscores stand in for entity semicolons, e.g. "&#xe900_" becomes "&#xe900;" before
        // decoding into the icon character.
        var fixedFontReference = icon.Replace("_", ";");
        return WebUtility.HtmlDecode(fixedFontReference);
    }

    /// <summary>
    /// The result is appended after "cursor:default;". For example, Colour "green" gives
    /// "background-color:green;color:white;" when selected and "color:green;" when not, and an
    /// empty or whitespace colour adds nothing.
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
