/*
 * Renders one survey answer in read-only form as a Bootstrap row. The row holds a question-number
 * column, the answer label, a right-hand column filled by the caller's ChildContent and, in
 * approval mode, icon buttons that open a details modal. Tabbed and Repeat templates get a larger
 * heading framed by horizontal rules, plus click, hover, chevron and spinner behaviour that raises
 * OnClick. The _hovering and _clicked fields are set by the mouse handlers and read back when the
 * label style and chevron are built. The cascading factory, customer, survey config and header are
 * only forwarded into the details modal.
 */
using System.Threading.Tasks;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

using Velvobex.Portal.Blazor.Shared.Domain.Surveys.Components.AdditionalComponents;
using Velvobex.Portal.Blazor.Shared.Domain.Surveys.Factories;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Domain.Customer.Models;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;
using Velvobex.Portal.ServiceModel.Types;
using Velvobex.Portal.ServiceModel.Types.Surveys;

namespace Velvobex.Portal.Blazor.Shared.Domain.Surveys.Components.ReadOnly
{
	public class Label : VelvobexComponentBase
    {
		[CascadingParameter]
        public ISurveyComponentFactory componentFactory { get; set; }

		[CascadingParameter]
		public bool ApprovalMode { get; set; }

		[CascadingParameter]
        public CustomerModel Customer { get; set; }

        [CascadingParameter]
        public TemplateSurveyConfig SurveyConfig { get; set; }

        [CascadingParameter]
        public SurveyHeaderModel SurveyHeader { get; set; }

        [Parameter]
        public SurveyQuestionModel question { get; set; }

        [Parameter]
        public SurveyAnswerModel answer { get; set; }

		[Parameter]
		public RenderFragment ChildContent { get; set; }

		[Parameter]
		public EventCallback<bool> OnClick { get; set; }

		[Parameter]
		public bool ShowSpinner { get; set; }

		[Parameter]
		public bool AllowClick { get; set; }

		private bool _clicked = false, _hovering = false;

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			// Nothing at all is rendered while answer is null, so a parent can mount this before
			// the answer arrives.
			if (answer != null)
			{
				// Tabbed and Repeat questions are framed by one rule here and another after the
				// row closes.
				if (IsTabbedOrRepeatQuestion())
				{
					builder.AddMarkupContent(0, "<hr>");
				}
				builder.OpenElement(1, "div");
				builder.AddAttribute(2, "class", "row mb-2");
				builder.OpenElement(3, "div");
				builder.AddAttribute(4, "class", "col");
				builder.OpenElement(5, "div");
				// The heading size also separates the two cases: h4 for Tabbed or Repeat headings,
				// h5 for ordinary questions.
				builder.AddAttribute(6, "class", IsTabbedOrRepeatQuestion() ? "h4" : "h5");
				builder.AddAttribute(7, "style", GetColour());
				if (IsTabbedOrRepeatQuestion())
				{
					builder.OpenElement(8, "div");
					// The muted colour signals a header that LabelClicked will ignore because
					// AllowClick is false.
					builder.AddAttribute(9, "class", $"row {(AllowClick ? "text-primary" : "text-muted")}");
					builder.AddAttribute(10, "onmouseover", EventCallback.Factory.Create<MouseEventArgs>(this, OnMouseOver));
					builder.AddAttribute(11, "onmouseout", EventCallback.Factory.Create<MouseEventArgs>(this, OnMouseOut));
					builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, LabelClicked));
					builder.AddAttribute(13, "style", GetLabelStyle());
					builder.OpenElement(14, "div");
					builder.AddAttribute(15, "class", "col-auto text-center");
					builder.AddContent(16, RenderQuestionNumber());
					builder.CloseElement();
					// This raw whitespace sits between the number and label columns; it mirrors
					// the spacing of the markup in the other branch.
					builder.AddMarkupContent(17, "\r\n                        ");
					builder.OpenElement(18, "div");
					builder.AddAttribute(19, "class", "col text-justify");
					builder.AddContent(20, answer.Label);
					// The scoring suffix is appended directly after the label, so Label "Safety"
					// with SectionScoringLabel "80%" shows as "Safety- 80%".
					if (question.ScoringEnabled && !string.IsNullOrWhiteSpace(answer.SectionScoringLabel))
					{
						builder.AddContent(21, $"- {answer.SectionScoringLabel}");
					}
					if (AllowClick)
					{
						// Repeat questions get an empty fragment here, because only Tabbed
						// questions draw a chevron.
						builder.AddContent(22, RenderTabbedChevronIcon());
					}
					if (ShowSpinner)
					{
						builder.AddContent(23, RenderSpinnerIcon());
					}
					builder.CloseElement();
					builder.CloseElement();
				}
				else
				{
					builder.OpenElement(24, "div");
					builder.AddAttribute(25, "class", "row");
					builder.OpenElement(26, "div");
					builder.AddAttribute(27, "class", "col-auto text-center");
					builder.AddContent(28, RenderQuestionNumber());
					builder.CloseElement();
					builder.AddMarkupContent(29, "\r\n                        ");
					builder.OpenElement(30, "div");
					builder.AddAttribute(31, "class", "col text-justify");
					builder.AddContent(32, answer.Label);
					if (ShowSpinner)
					{
						builder.AddContent(33, RenderSpinnerIcon());
					}
					builder.CloseElement();
					builder.CloseElement();
				}
				// These two closes end the heading div and the col div, so the ChildContent column
				// below becomes a sibling inside the same row.
				builder.CloseElement();
				builder.CloseElement();
				builder.AddMarkupContent(34, "\r\n        ");
				builder.OpenElement(35, "div");
				builder.AddAttribute(36, "class", "col text-right");
				builder.AddContent(37, ChildContent);
				builder.CloseElement();
				// Approval mode adds a narrow column; for Tabbed questions, or when ShowDetails is
				// false, the column stays empty but keeps the layout aligned.
				if (ApprovalMode)
				{
					builder.OpenElement(38, "div");
					builder.AddAttribute(39, "class", "col-md-1");
					builder.OpenElement(40, "span");
					builder.AddAttribute(41, "class", "d-flex justify-content-center");
					if (!IsTabbedQuestion() && ShowDetails())
					{
						builder.OpenElement(42, "button");
						builder.AddAttribute(43, "type", "button");
						builder.AddAttribute(44, "class", "btn btn-outline-secondary border-transparent btn-icon mr-1");
						builder.AddAttribute(45, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowQuestionDetails(AnswerDetailsDefaultTab.Notes)));
						builder.AddMarkupContent(46, "<i class=\"far fa-bars fa-lg\" style=\"font-size:20px;\"></i>");
						builder.CloseElement();
						if (ShowPictures())
						{
							builder.OpenElement(47, "button");
							builder.AddAttribute(48, "type", "button");
							builder.AddAttribute(49, "class", "btn btn-outline-secondary border-transparent btn-icon mr-1");
							builder.AddAttribute(50, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowQuestionDetails(AnswerDetailsDefaultTab.Picture)));
							builder.AddMarkupContent(51, "<i class=\"far fa-image fa-lg\" style=\"font-size:20px;\"></i>");
							builder.CloseElement();
						}
						// The notes button appears only when the answer carries notes, and it
						// opens the same Notes tab as the first button.
						if (!string.IsNullOrWhiteSpace(answer.Notes))
						{
							builder.OpenElement(52, "button");
							builder.AddAttribute(53, "type", "button");
							builder.AddAttribute(54, "class", "btn btn-outline-secondary border-transparent btn-icon mr-1");
							builder.AddAttribute(55, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowQuestionDetails(AnswerDetailsDefaultTab.Notes)));
							builder.AddMarkupContent(56, "<i class=\"far fa-comment-alt-lines fa-lg\" style=\"font-size:20px;\"></i>");
							builder.CloseElement();
						}
						builder.OpenElement(57, "button");
						builder.AddAttribute(58, "type", "button");
						// The approval button turns to the warning outline once approval notes
						// exist, and shows those notes as its tooltip.
						builder.AddAttribute(59, "class", $"btn btn-outline-{(string.IsNullOrWhiteSpace(answer.ApprovalNotes) ? "primary" : "warning")} border-transparent btn-icon mr-1");
						builder.AddAttribute(60, "title", answer.ApprovalNotes);
						builder.AddAttribute(61, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowQuestionDetails(AnswerDetailsDefaultTab.ApprovalNotes)));
						builder.AddMarkupContent(62, "<i class=\"far fa-comments fa-lg \" style=\"font-size:20px;\"></i>");
						builder.CloseElement();
					}
					builder.CloseElement();
					builder.CloseElement();
				}
				// This closes the outer row opened with sequence 1.
				builder.CloseElement();
				if (IsTabbedOrRepeatQuestion())
				{
					builder.AddMarkupContent(63, "<hr>");
				}
			}
		}

		#region helper methods
		private bool IsTabbedQuestion() => question.Template == SurveyQuestionTemplate.Tabbed;
		private bool IsRepeatQuestion() => question.Template == SurveyQuestionTemplate.Repeat;
		private bool IsLabelQuestion() => question.Template == SurveyQuestionTemplate.Label;
		private bool IsButtonQuestion() => question.Template == SurveyQuestionTemplate.Button;
		private bool IsLinkQuestion() => question.Template == SurveyQuestionTemplate.Link;
		private bool IsTabbedOrRepeatQuestion() => IsTabbedQuestion() || IsRepeatQuestion();
		/// <summary>
		/// Details are offered only for answerable templates, and only when both the customer
		/// feature flag and the survey config enable them. A null SurveyConfig yields false through
		/// the ?. and == true comparison.
		/// </summary>
		private bool ShowDetails() => !IsTabbedQuestion() && !IsRepeatQuestion() && !IsLabelQuestion() && !IsLinkQuestion() && !IsButtonQuestion() && Customer.Features.Survey.I.EnableAnswerDetails && SurveyConfig?.EnableAnswerDetails == true;
		/// <summary>
		/// Because ShowDetails is evaluated first and short-circuits, SurveyConfig is known to be
		/// non-null before EnableSurveyPictures is read.
		/// </summary>
		private bool ShowPictures() => ShowDetails() && SurveyConfig.EnableSurveyPictures && answer.Pictures > 0;
		/// <summary>
		/// The cursor fragments are appended in order. ShowSpinner with AllowClick produces
		/// "cursor: wait;cursor: pointer; ...", and the later declaration wins in CSS. The
		/// underline applies only while hovering over a clickable Tabbed header.
		/// </summary>
		private string GetLabelStyle()
		{
			var style = string.Empty;

			if (ShowSpinner) style += "cursor: wait;";
			if (!ShowSpinner && !AllowClick) style += "cursor: default;";
			if (AllowClick) style += $"cursor: pointer; text-decoration: {(_hovering && question.Template == SurveyQuestionTemplate.Tabbed && AllowClick ? "underline" : "")}";

			return style;
		}

		private string GetColour()
		{
			var style = string.Empty;
			// The question's colour applies only when no ChildContent is supplied; for example,
			// Colour "#c00" gives "color:#c00;".
			if (!string.IsNullOrWhiteSpace(question.Configuration.Colour) && ChildContent == null) style = ($"color:{question.Configuration.Colour};");
			return style;
		}

		//visual feedback

		private void OnMouseOver() => _hovering = true;
		/// <summary>
		/// Clearing the flag removes the hover underline the next time GetLabelStyle runs.
		/// </summary>
		private void OnMouseOut() => _hovering = false;

		/// <summary>
		/// Each accepted click flips _clicked, which swaps the chevron between down and up, and
		/// always reports true to the parent.
		/// </summary>
		private async Task LabelClicked()
		{
			if (!AllowClick) return; 

			_clicked = !_clicked;
			await OnClick.InvokeAsync(true);
		}

		/// <summary>
		/// Compulsory questions are coloured info. A compulsory question with a blank number shows
		/// a red asterisk in place of the number.
		/// </summary>
		private RenderFragment RenderQuestionNumber() => (RenderTreeBuilder builder) =>
		{
			builder.OpenElement(0, "span");
			builder.AddAttribute(1, "class", $"text-{(question.Compulsory ? "info" : "dark")}");
			if (question.Compulsory && string.IsNullOrWhiteSpace(answer.QuestionNumber))
			{
				builder.AddContent(2, GetIconFragment("asterisk", "danger"));
			}
			else
			{
				builder.AddContent(2, GetQuestionNumber(answer.QuestionNumber));
			}
			builder.CloseElement();
		};
		
		/// <summary>
		/// A blank number becomes six spaces, which keeps the column occupied.
		/// </summary>
		private string GetQuestionNumber(string questionNumber)
		{
			if (!string.IsNullOrWhiteSpace(questionNumber))
			{
				return answer.QuestionNumber;
			}

			return new string(' ', 6);
		}

		/// <summary>
		/// For example, ("asterisk", "danger") yields the class "far fa-asterisk text-danger".
		/// </summary>
		private RenderFragment GetIconFragment(string icon, string colour) => (RenderTreeBuilder builder) =>
		{
			builder.OpenElement(0, "i");
			builder.AddAttribute(1, "class", $"far fa-{icon} text-{colour}");
			builder.CloseElement();
		};

		/// <summary>
		/// Returning an empty fragment rather than null lets the caller add it unconditionally.
		/// </summary>
		private RenderFragment RenderTabbedChevronIcon()
		{
			if (question.Template == SurveyQuestionTemplate.Tabbed)
			{
				return (RenderTreeBuilder builder) =>
				{
					builder.OpenElement(0, "i");
					builder.AddAttribute(1, "class", $"fas fa-chevron-{(_clicked ? "up" : "down")} ml-1 mt-1");
					builder.CloseElement();
				};
			}
			return (RenderTreeBuilder builder) => { };
		}

		private RenderFragment RenderSpinnerIcon() => (RenderTreeBuilder builder) =>
		{
			builder.OpenElement(0, "i");
			builder.AddAttribute(1, "class", "fas fa-circle-notch fa-spin ml-1 mt-1 text-primary");
			builder.CloseElement();
		};

		/// <summary>
		/// Once the awaited modal call completes, the component re-renders.
		/// </summary>
		private async void ShowApproverNotes()
		{
			await ShowModal<ApprovalNotesModal>(new
			{
				Answer = answer
			});

			StateHasChanged();
		}

		/// <summary>
		/// The modal receives the answer, question, starting tab and all cascading context. After
		/// the awaited call returns, StateHasChanged re-renders, so the buttons re-evaluate
		/// answer.Notes and ApprovalNotes.
		/// </summary>
		private async void ShowQuestionDetails(AnswerDetailsDefaultTab defaultTab)
		{
			await ShowModal<SurveyAnswerDetailsModal>(new
			{
				Answer = answer,
				Question = question,
				DefaultTab = defaultTab,
				ComponentFactory = componentFactory,
				Customer,
				SurveyConfig,
				SurveyHeader
			});
			StateHasChanged();
		}
		#endregion
	}
}
