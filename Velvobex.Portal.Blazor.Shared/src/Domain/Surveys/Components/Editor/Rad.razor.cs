/*
 * Renders a single-choice survey question as one button per configured option and highlights the
 * option whose Value equals the answer's Value. Clicking a button selects that option, or clears
 * the answer if that option was already selected, and then passes the answer to UpdateAnswer. When
 * the question uses font icons, ToIcon turns each option's text into an icon glyph.
 */
using System.Net;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Velvobex.Portal.Blazor.Shared.Domain.Surveys.Service;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;

namespace Velvobex.Portal.Blazor.Shared.Domain.Surveys.Components.Editor;

public class Rad : SurveyEditingBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Label>(0);
        builder.AddAttribute(1, "answer", answer);
        builder.AddAttribute(2, "question", question);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
        {
            // Every option reuses the same sequence numbers, because they mark positions in the
            // source rather than individual items.
            foreach (var option in question.Configuration.Options)
            {
                bool isSelected = false;
                // Until the question has an answer, every button renders unselected.
                if (answer.Value != null)
                {
                    isSelected = option.Value == answer.Value.ToString();
                }

                if (question.Configuration.IsFontIcon)
                {
                    content.OpenElement(4, "button");
                    content.AddAttribute(5, "type", "button");
                    // The selected option gets btn-primary and the others get btn-light.
                    content.AddAttribute(6, "class", "btn btn-" + (isSelected ? "primary" : "light") + " mr-2 mb-2");
                    content.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnButtonSelect(option)));
                    content.OpenElement(8, "span");
                    content.AddAttribute(9, "class", "icomoon");
                    content.AddContent(10, ToIcon(option.Text));
                    content.CloseElement();
                    content.CloseElement();
                }
                else
                {
                    content.OpenElement(11, "button");
                    content.AddAttribute(12, "type", "button");
                    content.AddAttribute(13, "class", "btn btn-" + (isSelected ? "primary" : "light") + " mr-2 mb-2");
                    content.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnButtonSelect(option)));
                    content.AddContent(15, option.Text);
                    content.CloseElement();
                }
            }
        }));
        builder.CloseComponent();
    }

    string ToIcon(string icon)
    {
        // Option text stores HTML entities with "_" in place of ";". For example, "&amp_" becomes
        // "&amp;", which then decodes to "&".
        return WebUtility.HtmlDecode(icon.Replace("_", ";"));
    }

    void OnButtonSelect(QuestionOption selectedOption)
    {
        // Clicking the already selected option toggles it off, which clears Value and every
        // numeric field.
        if (answer.Value == selectedOption.Value)
        {
            answer.Value = null;
            answer.Value_Decimal = null;
            answer.Value_Int = null;
            answer.Value_Long = null;
        }
        else
        {
            // Option "3" sets Value to "3" and sets Value_Int, Value_Long and Value_Decimal to 3.
            answer.Value = selectedOption.Value;
            // Non-numeric option values set only Value and clear the numeric fields.
            if (int.TryParse(this.answer.Value, out int value))
            {
                answer.Value_Decimal = value;
                answer.Value_Int = value;
                answer.Value_Long = value;
            }
            else
            {
                answer.Value_Decimal = null;
                answer.Value_Int = null;
                answer.Value_Long = null;
            }
        }

        UpdateAnswer(answer);
    }
}
