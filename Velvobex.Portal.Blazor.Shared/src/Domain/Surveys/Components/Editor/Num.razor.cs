/*
 * Edits a whole-number survey answer with an InputNumber inside a Label; each change writes the
 * number to the answer's Value and Value_Int and passes the answer to UpdateAnswer.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Velvobex.Portal.Blazor.Shared.Domain.Surveys.Service;

namespace Velvobex.Portal.Blazor.Shared.Domain.Surveys.Components.Editor;

public class Num : SurveyEditingBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Label>(0);
        builder.AddAttribute(1, "answer", answer);
        builder.AddAttribute(2, "question", question);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<InputNumber<int?>>(4);
            content.AddAttribute(5, "class", "form-control");
            content.AddAttribute(6, "Value", answer.Value_Int);
            content.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => ValueChanged(value)));
            // InputNumber needs ValueExpression to identify the bound field for validation, and
            // here it points at answer.Value_Int.
            content.AddAttribute(8, "ValueExpression", (Expression<Func<int?>>)(() => answer.Value_Int));
            content.CloseComponent();
        }));
        builder.CloseComponent();
    }

    public void ValueChanged(int? value)
    {
        // A cleared input arrives as null, which makes Value an empty string and Value_Int null.
        this.answer.Value = value.ToString();
        this.answer.Value_Int = value;

        UpdateAnswer(answer);
    }
}
