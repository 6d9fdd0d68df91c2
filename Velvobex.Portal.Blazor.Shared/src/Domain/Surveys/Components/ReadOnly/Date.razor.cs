/*
 * Shows a stored date answer inside a Label component as a read-only text input, formatted with
 * the question's configured date format.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;

namespace Velvobex.Portal.Blazor.Shared.Domain.Surveys.Components.ReadOnly
{
    public class Date: ComponentBase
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
                content.OpenElement(4, "input");
                content.AddAttribute(5, "class", "form-control");
                content.AddAttribute(6, "name", "date");
                content.AddAttribute(7, "value", GetDateValue());
                content.AddAttribute(8, "readonly");
                content.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Returns an empty string when no date is stored. Otherwise each space in DateFormat
        /// becomes a hyphen before formatting, so "dd MM yyyy" is used as "dd-MM-yyyy".
        /// Question.Configuration and DateFormat must be set whenever a date exists.
        /// </summary>
        private string GetDateValue()
        {
            if (this.answer.Value_DateTimeOffset.HasValue)
            {
                var format = this.question.Configuration.DateFormat.Replace(" ", "-");
                return this.answer.Value_DateTimeOffset.Value.ToString(format);
            }

            return String.Empty;
        }
    }
}
