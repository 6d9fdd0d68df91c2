/*
 * Shows a single-choice answer read-only as a row of buttons, one per configured option, inside a
 * Label. An option counts as selected when its Value string equals the answer value's ToString.
 * That flag drives both the Bootstrap class and the inline colour built by GetColour. For
 * font-icon questions, ToIcon turns the option text into a glyph inside an icomoon span; otherwise
 * the text is shown as is.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;
using System.Net;

namespace Velvobex.Portal.Blazor.Shared.Domain.Surveys.Components.ReadOnly;

public class Rad : ComponentBase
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
                // A null answer leaves every option unselected, so all the buttons render
                // disabled.
                var selected = false;
                if (answer.Value != null)
                {
                    // This is a string comparison, so an answer value of 3 becomes "3" and matches
                    // only an option whose Value is exactly "3".
                    selected = option.Value == answer.Value.ToString();
                }

                var buttonClass = "btn btn-" + (selected ? "primary" : "light") + " mr-2 mb-2";
                var buttonStyle = "cursor:default;" + GetColour(option, selected);

                if (question.Configuration.IsFontIcon)
                {
                    content.OpenElement(4, "button");
                    content.AddAttribute(5, "type", "button");
                    content.AddAttribute(6, "class", buttonClass);
                    // Only the selected button stays enabled, and Blazor omits the attribute when
                    // the value is false. No click handler is attached, and cursor:default keeps
                    // the button from looking clickable.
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
                    // The two branches use separate sequence numbers, so the diff treats icon
                    // buttons and text buttons as different elements.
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
        // Option text stores an entity with underscores in place of semicolons, e.g. "&#xe900_"
        // becomes "&#xe900;", which HtmlDecode then turns into the icon glyph.
        var fixedFontReference = icon.Replace("_", ";");
        return WebUtility.HtmlDecode(fixedFontReference);
    }

    /// <summary>
    /// For example, a Colour of "#c00" gives "background-color:#c00;color:white;" when selected and
    /// "color:#c00;" otherwise. A blank colour returns an empty string, leaving only
    /// "cursor:default;".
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
