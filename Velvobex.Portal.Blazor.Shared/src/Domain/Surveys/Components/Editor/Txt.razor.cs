/*
 * Renders a survey text answer inside a Label. The input component named by InputType is bound to
 * answer.Value, and each change goes through ValueChanged, which stores the text and passes the
 * answer to UpdateAnswer. TxtA reuses this whole render tree and swaps only the input type.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Velvobex.Portal.Blazor.Shared.Domain.Surveys.Service;

namespace Velvobex.Portal.Blazor.Shared.Domain.Surveys.Components.Editor;

/// <summary>
/// Single-line text answer; each change is saved as the answer's Value.
/// </summary>
public class Txt : SurveyEditingBase
{
    /// <summary>The input the answer is typed in: one line here, several in TxtA.</summary>
    protected virtual Type InputType => typeof(InputText);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Label>(0);
        builder.AddAttribute(1, "answer", answer);
        builder.AddAttribute(2, "question", question);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
        {
            // Opening the component by Type lets a subclass change the input without repeating the
            // tree.
            content.OpenComponent(4, InputType);
            content.AddAttribute(5, "class", "form-control");
            content.AddAttribute(6, "Value", answer.Value);
            content.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<string>(this, ValueChanged));
            // The framework input components need ValueExpression to identify the bound field and
            // throw on render without it.
            content.AddAttribute(8, "ValueExpression", (Expression<Func<string>>)(() => answer.Value));
            content.CloseComponent();
        }));
        builder.CloseComponent();
    }

    public void ValueChanged(string value)
    {
        answer.Value = value;
        UpdateAnswer(answer);
    }
}
