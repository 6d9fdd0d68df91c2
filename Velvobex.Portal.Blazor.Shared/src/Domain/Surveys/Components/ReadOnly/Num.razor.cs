/*
 * Shows a numeric answer inside Label as a read-only number input holding Value_Int.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

using Velvobex.Portal.ServiceModel.Domain.Survey.Models;

namespace Velvobex.Portal.Blazor.Shared.Domain.Surveys.Components.ReadOnly
{
	public class Num : ComponentBase
	{
		[Parameter]
		public SurveyQuestionModel question { get; set; }
		[Parameter]
		public SurveyAnswerModel answer { get; set; }

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenComponent<Label>(0);
			builder.AddAttribute(1, "answer", answer);
			builder.AddAttribute(2, "question", question);
			builder.AddAttribute(3, "ChildContent", (RenderFragment)((RenderTreeBuilder childBuilder) =>
			{
				childBuilder.OpenElement(4, "input");
				childBuilder.AddAttribute(5, "class", "form-control");
				childBuilder.AddAttribute(6, "type", "number");
				childBuilder.AddAttribute(7, "name", "number");
				// The cast picks AddAttribute's object overload for the nullable int.
				childBuilder.AddAttribute(8, "value", (object)answer.Value_Int);
				childBuilder.AddAttribute(9, "readonly");
				childBuilder.CloseElement();
			}));
			builder.CloseComponent();
		}
	}
}
