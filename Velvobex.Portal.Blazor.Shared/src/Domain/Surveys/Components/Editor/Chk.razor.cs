/*
 * Renders a checkbox-style toggle button inside the survey Label component. Each click stores the
 * answer as a nullable boolean plus its text form, then passes the answer to UpdateAnswer.
 */
using Humanizer;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Velvobex.Portal.Blazor.Shared.Domain.Surveys.Service;

namespace Velvobex.Portal.Blazor.Shared.Domain.Surveys.Components.Editor;

public class Chk : SurveyEditingBase
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<Label>(0);
        __builder.AddAttribute(1, "answer", answer);
        __builder.AddAttribute(2, "question", question);
        __builder.AddAttribute(3, "ChildContent", (RenderFragment)(__builder2 =>
        {
            __builder2.OpenElement(4, "button");
            __builder2.AddAttribute(5, "type", "button");
            // Only true gets the primary style and, on the icon below, the check mark; null and
            // false both render as an empty light button.
            __builder2.AddAttribute(6, "class", $"btn btn-{(answer.Value_Boolean == true ? "primary" : "light")}  btn-icon");
            __builder2.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnButtonSelect));
            __builder2.OpenElement(8, "i");
            __builder2.AddAttribute(9, "class", $"fas fa-{(answer.Value_Boolean == true ? "check" : "")}");
            __builder2.CloseElement();
            __builder2.CloseElement();
        }));
        __builder.CloseComponent();
    }

    private void OnButtonSelect()
    {
        // Cycles null to true, after which true and false alternate; clicking never returns the
        // value to null.
        answer.Value_Boolean = answer.Value_Boolean == null ? true : !answer.Value_Boolean;
        // The text form follows the new boolean, e.g. true gives "True"; it is set before
        // UpdateAnswer so both fields agree when the answer is handed on.
        answer.Value = answer.Value_Boolean.ToString().Transform(To.TitleCase);
        UpdateAnswer(answer);
    }
}
