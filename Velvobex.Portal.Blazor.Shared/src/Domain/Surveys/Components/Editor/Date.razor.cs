/*
 * Renders a date picker inside the survey Label component bound to the answer's DateTimeOffset. On
 * each change it writes the date in three forms and then passes the answer to UpdateAnswer.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Velvobex.Portal.Blazor.Shared.Domain.Surveys.Service;

namespace Velvobex.Portal.Blazor.Shared.Domain.Surveys.Components.Editor;

public class Date : SurveyEditingBase
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<Label>(0);
        __builder.AddAttribute(1, "answer", answer);
        __builder.AddAttribute(2, "question", question);
        __builder.AddAttribute(3, "ChildContent", (RenderFragment)(__builder2 =>
        {
            __builder2.OpenComponent<InputDate<DateTimeOffset?>>(4);
            __builder2.AddAttribute(5, "class", "form-control");
            __builder2.AddAttribute(6, "Value", answer.Value_DateTimeOffset);
            __builder2.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<DateTimeOffset?>(this, OnDateChanged));
            // ValueExpression identifies the bound field so InputDate can attach validation state
            // to it.
            __builder2.AddAttribute(8, "ValueExpression", (Expression<Func<DateTimeOffset?>>)(() => answer.Value_DateTimeOffset));
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
    }

    public void OnDateChanged(DateTimeOffset? date) 
    { 
        answer.Value_DateTimeOffset = date;
        // DateTimeOffset.DateTime keeps the clock time but drops the offset; a cleared picker
        // (null) sets all three fields to null.
        answer.Value_DateTime = date?.DateTime;
        // Round-trip style text with seven fractional-second digits and, from the K specifier, the
        // offset.
        answer.Value = date?.ToString("yyyy-MM-ddTHH:mm:ss.fffffffK");
        UpdateAnswer(answer);
    }
}
