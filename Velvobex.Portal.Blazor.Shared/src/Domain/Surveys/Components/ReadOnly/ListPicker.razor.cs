/*
 * Shows a list-picker answer as a read-only text box inside Label. The code picks one of three
 * stored forms in order: data-bound item values, a 1-based index into the configured options, or
 * the plain text value. If none of these yields a result, it shows a red "No Item Selected" box.
 */
using System.Linq;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

using Velvobex.Portal.ServiceModel.Domain.Survey.Models;

namespace Velvobex.Portal.Blazor.Shared.Domain.Surveys.Components.ReadOnly
{
	public class ListPicker : ComponentBase
	{
		[Parameter]
		public SurveyQuestionModel question { get; set; }
		[Parameter]
		public SurveyAnswerModel answer { get; set; }

		/// <summary>
		/// Both the config flag and a stored Value_Guid are required to take the data-bound path.
		/// </summary>
		private bool IsDataBound => question.Configuration.IsDataBound && answer.Value_Guid.HasValue;

		/// <summary>
		/// This is read only after IsDataBound has confirmed Value_Guid.HasValue, so .Value is safe
		/// here.
		/// </summary>
		private bool ValueExists => question.Configuration.ListPickerItems.Any(x => x.Value == answer.Value_Guid.Value.ToString());

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenComponent<Label>(0);
			builder.AddAttribute(1, "answer", answer);
			builder.AddAttribute(2, "question", question);
			builder.AddAttribute(3, "ChildContent", (RenderFragment)((RenderTreeBuilder childBuilder) =>
			{
				if (IsDataBound)
				{
					if (ValueExists)
					{
						childBuilder.OpenElement(4, "input");
						childBuilder.AddAttribute(5, "type", "text");
						childBuilder.AddAttribute(6, "class", "form-control");
						childBuilder.AddAttribute(7, "readonly");
						childBuilder.AddAttribute(8, "value", GetDataBoundValue());
						childBuilder.CloseElement();
						return;
					}
					childBuilder.AddMarkupContent(9, "<input type=\"text\" class=\"form-control text-danger\" readonly value=\"No Item Selected\">");
					return;
				}
				if (answer.Value_Int.HasValue)
				{
					childBuilder.OpenElement(10, "input");
					childBuilder.AddAttribute(11, "type", "text");
					childBuilder.AddAttribute(12, "class", "form-control");
					childBuilder.AddAttribute(13, "readonly");
					// Value_Int is 1-based, so a stored 2 shows Options[1].Text; when there are no
					// options, the box is empty.
					childBuilder.AddAttribute(14, "value", question.Configuration.Options.Any() ? question.Configuration.Options[answer.Value_Int.Value - 1].Text : string.Empty);
					childBuilder.CloseElement();
					return;
				}
				if (answer.Value != null && !string.IsNullOrWhiteSpace(answer.Value.ToString()))
				{
					childBuilder.OpenElement(15, "input");
					childBuilder.AddAttribute(16, "type", "text");
					childBuilder.AddAttribute(17, "class", "form-control");
					childBuilder.AddAttribute(18, "readonly");
					childBuilder.AddAttribute(19, "value", answer.Value.ToString());
					childBuilder.CloseElement();
					return;
				}
				childBuilder.AddMarkupContent(20, "<input type=\"text\" class=\"form-control text-danger\" readonly value=\"No Item Selected\">");
			}));
			builder.CloseComponent();
		}

		/// <summary>
		/// Names come out in configuration order, not answer order. For example, Value "b,a" with
		/// items a:"Red" and b:"Blue" yields "Red,Blue". Unmatched entries are dropped.
		/// </summary>
		private string GetDataBoundValue()
		{
			var guids = answer.Value.ToString().Split(',');
			var content = question.Configuration.ListPickerItems
					.Where(o => guids.Contains(o.Value))
					.Select(o => o.Name);

			return string.Join(",", content);
		}
	}
}
