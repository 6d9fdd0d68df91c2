/*
 * Renders a collapsible card of corrective-action settings for one survey question, and its inputs
 * write straight into the question's configuration object through value-changed callbacks. Nothing
 * is rendered when the question is read-only or when corrective actions are switched off for the
 * template. When the template leaves that switch unset, the customer's survey feature flag decides
 * instead. OnInitialized fills one option list, and both picker dropdowns share it. Each picker
 * finds its selected entry by matching the stored code against the second tuple item, and writes
 * that code back when the selection changes.
 */
#pragma warning disable IL2026,IL3050
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Velvobex.Portal.Blazor.Shared.Components.Inputs;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;

namespace Velvobex.Portal.Blazor.Pages.Survey.Templates
{
	public class QuestionCorrectiveActions : VelvobexComponentBase
	{
		[Inject]
		protected IStringLocalizer<QuestionScoring> T { get; set; }
		[CascadingParameter]
		public SurveyQuestionModel Question { get; set; }
		[CascadingParameter]
		public SurveyDesigner Designer { get; set; }
		public SurveyQuestionConfiguration Configuration { get => Question.Configuration; }

		/// <summary>
		/// Being static, this flag is shared by every instance of the component in the process, so
		/// expanding one card expands any other on its next render. It starts true, which means the
		/// body begins collapsed.
		/// </summary>
		private static bool _collapsed = true;		
		/// <summary>
		/// Each entry pairs the text shown in the dropdown (Item1) with the code stored on the
		/// configuration (Item2). The list is filled once in OnInitialized and then only read.
		/// </summary>
		private List<Tuple<string, string>> _correctiveActionFieldType = new List<Tuple<string, string>>();

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			// A read-only question renders an empty fragment, not a disabled form.
			if (Question.IsReadOnly)
				return;

			// The template's setting is a nullable bool, and GetValueOrDefault uses the customer
			// feature flag only when it is null. For example, template null and customer true
			// shows the card, while template false hides it whatever the customer flag says.
			if (!Designer.SurveyTemplate.TemplateConfig.SurveyConfig.EnableCorrectiveActions.GetValueOrDefault(Designer.Customer.Features.Survey.I.EnableCorrectiveActions))
				return;

			// The sequence numbers are fixed literals so the renderer's diff can match frames
			// between renders. Gaps such as 14 and 22 are harmless, but each number must stay
			// unique within this method.
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "class", "card");

			builder.OpenElement(2, "div");
			builder.AddAttribute(3, "class", "card-header bg-transparent header-elements-inline");
			builder.OpenElement(4, "a");
			// The handler only flips the static flag. An EventCallback created with this as
			// receiver re-renders the component afterwards, which updates both the icon and the
			// body's class.
			builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _collapsed = !_collapsed; }));
			builder.OpenElement(6, "h6");
			builder.AddAttribute(7, "class", "card-title font-weight-semibold");
			builder.AddMarkupContent(8, "<i class=\"fas fa-check mr-1\"></i> ");
			builder.AddContent(9, (string)T["CorrectiveActionsLabel|Corrective Actions"]);
			builder.AddMarkupContent(10, " ");
			builder.OpenElement(11, "i");
			// Shows a plus while collapsed and a minus while expanded, read from the same flag as
			// the body class.
			builder.AddAttribute(12, "class", "fas fa-" + (_collapsed ? "plus" : "minus") + " float-right");
			builder.AddAttribute(13, "style", "margin-top: 6px;margin-bottom: 0;margin-right: 16px;");
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();

			builder.OpenElement(15, "div");
			// Collapsing only adds a CSS class, so the inputs stay in the render tree and keep
			// their bindings while hidden.
			builder.AddAttribute(16, "class", "card-body " + (_collapsed ? "collapse" : ""));

			builder.OpenElement(17, "div");
			builder.AddAttribute(18, "class", "form-group row");
			builder.OpenElement(19, "label");
			builder.AddAttribute(20, "class", "col-form-label col-lg-6");
			builder.AddContent(21, (string)T["QuestionCorrectiveActionTriggerValueLabel|Require corrective action if value is (one of):"]);
			builder.CloseElement();
			builder.OpenElement(23, "div");
			builder.AddAttribute(24, "class", "col-lg-6");
			builder.OpenComponent<InputText>(25);
			builder.AddAttribute(26, "type", "text");
			builder.AddAttribute(27, "class", "form-control");
			// Value, ValueChanged and ValueExpression together form the two-way binding that
			// InputText, as an InputBase, expects. The expression names the same property the
			// callback assigns.
			builder.AddAttribute(28, "Value", Question.Configuration.CorrectiveActionTriggerValue);
			// The raw text is stored as typed; any splitting of the "one of" list happens
			// elsewhere, not here.
			builder.AddAttribute(29, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { Question.Configuration.CorrectiveActionTriggerValue = value; }));
			builder.AddAttribute(30, "ValueExpression", (Expression<Func<string>>)(() => Question.Configuration.CorrectiveActionTriggerValue));
			builder.CloseComponent();
			builder.CloseElement();
			builder.CloseElement();

			builder.OpenElement(32, "div");
			builder.AddAttribute(33, "class", "form-group row");
			builder.OpenElement(34, "label");
			builder.AddAttribute(35, "class", "col-form-label col-lg-6");
			builder.AddContent(36, (string)T["QuestionCorrectiveActionTriggerValueNegLabel|Or not (one of):"]);
			builder.CloseElement();
			builder.OpenElement(38, "div");
			builder.AddAttribute(39, "class", "col-lg-6");
			builder.OpenComponent<InputText>(40);
			builder.AddAttribute(41, "type", "text");
			builder.AddAttribute(42, "class", "form-control");
			builder.AddAttribute(43, "Value", Question.Configuration.CorrectiveActionTriggerValueNeg);
			// Mirrors the field above but for the negated trigger, held in its own configuration
			// property.
			builder.AddAttribute(44, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { Question.Configuration.CorrectiveActionTriggerValueNeg = value; }));
			builder.AddAttribute(45, "ValueExpression", (Expression<Func<string>>)(() => Question.Configuration.CorrectiveActionTriggerValueNeg));
			builder.CloseComponent();
			builder.CloseElement();
			builder.CloseElement();

			builder.OpenElement(47, "div");
			builder.AddAttribute(48, "class", "form-group row");
			builder.OpenElement(49, "label");
			builder.AddAttribute(50, "class", "col-form-label col-lg-7");
			builder.AddContent(51, (string)T["QuestionRequireCorrectiveActionPictureLabel|Require at least one picture for corrective actions:"]);
			builder.CloseElement();
			builder.OpenElement(53, "div");
			builder.AddAttribute(54, "class", "col-lg-5");
			builder.OpenComponent<InputSwitch>(55);
			builder.AddAttribute(56, "OnText", (string)T["On"]);
			builder.AddAttribute(57, "OffText", (string)T["Off"]);
			builder.AddAttribute(58, "OnColor", "success");
			builder.AddAttribute(59, "OffColor", "danger");
			builder.AddAttribute(60, "LabelWidth", 90);
			builder.AddAttribute(61, "HandleWidth", 90);
			// The switch's value is a non-nullable bool, so the configuration property must be a
			// plain bool for this binding.
			builder.AddAttribute(62, "Value", Question.Configuration.RequireCorrectiveActionPicture);
			builder.AddAttribute(63, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => { Question.Configuration.RequireCorrectiveActionPicture = value; }));
			builder.AddAttribute(64, "ValueExpression", (Expression<Func<bool>>)(() => Question.Configuration.RequireCorrectiveActionPicture));
			builder.CloseComponent();
			builder.CloseElement();
			builder.CloseElement();

			builder.OpenElement(66, "div");
			builder.AddAttribute(67, "class", "form-group row");
			builder.OpenElement(68, "label");
			builder.AddAttribute(69, "class", "col-form-label col-lg-7");
			builder.AddContent(70, (string)T["QuestionCorrectiveActionHiddenIfNotRequiredLabel|Hide corrective action unless required:"]);
			builder.CloseElement();
			builder.OpenElement(72, "div");
			builder.AddAttribute(73, "class", "col-lg-5");
			builder.OpenComponent<InputSwitch>(74);
			builder.AddAttribute(75, "OnText", (string)T["On"]);
			builder.AddAttribute(76, "OffText", (string)T["Off"]);
			builder.AddAttribute(77, "OnColor", "success");
			builder.AddAttribute(78, "OffColor", "danger");
			builder.AddAttribute(79, "LabelWidth", 90);
			builder.AddAttribute(80, "HandleWidth", 90);
			builder.AddAttribute(81, "Value", Question.Configuration.CorrectiveActionHiddenIfNotRequired);
			builder.AddAttribute(82, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => { Question.Configuration.CorrectiveActionHiddenIfNotRequired = value; }));
			builder.AddAttribute(83, "ValueExpression", (Expression<Func<bool>>)(() => Question.Configuration.CorrectiveActionHiddenIfNotRequired));
			builder.CloseComponent();
			builder.CloseElement();
			builder.CloseElement();

			builder.OpenElement(85, "div");
			builder.AddAttribute(86, "class", "form-group row");
			builder.OpenElement(87, "label");
			builder.AddAttribute(88, "class", "col-form-label col-lg-7");
			builder.AddContent(89, (string)T["QuestionCorrectiveActionDescriptionTypeLabel|Description Picker Type:"]);
			builder.CloseElement();
			builder.OpenElement(91, "div");
			builder.AddAttribute(92, "class", "col-lg-5");
			builder.OpenComponent<DynamicSelect<Tuple<string, string>>>(93);
			builder.AddAttribute(94, "FieldName", "CaDescription");
			// The selected item is looked up by code on every render. For example, CaDescription
			// "template" selects "Lookup Filtered by Template Name". A null code matches nothing,
			// because the first entry holds "" rather than null, so SelectedItem is then null.
			builder.AddAttribute(95, "SelectedItem", _correctiveActionFieldType.FirstOrDefault(i => i.Item2 == Question.Configuration.CaDescription));
			builder.AddAttribute(96, "Items", (IEnumerable<Tuple<string, string>>)_correctiveActionFieldType);
			builder.AddAttribute(97, "OnSelectedItemChanged", EventCallback.Factory.Create<Tuple<string, string>>(this, n => OnCorrectiveActionDescriptionTypeSelected(n)));
			// Each option renders the tuple itself through AddContent, which uses Tuple's
			// ToString, so the dropdown text is "(Free Text, text)" rather than just the label.
			builder.AddAttribute(98, "Item", (RenderFragment<Tuple<string, string>>)(n => itemBuilder => itemBuilder.AddContent(99, n)));
			builder.CloseComponent();
			builder.CloseElement();
			builder.CloseElement();

			builder.OpenElement(101, "div");
			builder.AddAttribute(102, "class", "form-group row");
			builder.OpenElement(103, "label");
			builder.AddAttribute(104, "class", "col-form-label col-lg-7");
			builder.AddContent(105, (string)T["QuestionCorrectiveActionRequiredActionTypeLabel|Required Action Picker Type:"]);
			builder.CloseElement();
			builder.OpenElement(107, "div");
			builder.AddAttribute(108, "class", "col-lg-5");
			builder.OpenComponent<DynamicSelect<Tuple<string, string>>>(109);
			builder.AddAttribute(110, "FieldName", "CaRequiredAction");
			// Uses the same option list and lookup as the description picker, but against
			// CaRequiredAction.
			builder.AddAttribute(111, "SelectedItem", _correctiveActionFieldType.FirstOrDefault(i => i.Item2 == Question.Configuration.CaRequiredAction));
			builder.AddAttribute(112, "Items", (IEnumerable<Tuple<string, string>>)_correctiveActionFieldType);
			builder.AddAttribute(113, "OnSelectedItemChanged", EventCallback.Factory.Create<Tuple<string, string>>(this, n => OnCorrectiveActionRequiredSelected(n)));
			builder.AddAttribute(114, "Item", (RenderFragment<Tuple<string, string>>)(n => itemBuilder => itemBuilder.AddContent(115, n)));
			builder.CloseComponent();
			builder.CloseElement();
			builder.CloseElement();

			// Closes the card body and then the outer card opened at the start.
			builder.CloseElement();
			builder.CloseElement();
		}

		protected override void OnInitialized()
		{
			// The base initialisation runs before the option list is loaded.
			base.OnInitialized();

			// The options are added once per instance. Calling LoadCorrectiveActionOptions again
			// would append a second copy of all five entries, because it never clears the list.
			LoadCorrectiveActionOptions();
		}
		public void OnCorrectiveActionDescriptionTypeSelected(Tuple<string, string> item)
		{
			// Only the code is stored, never the display text. A null item would throw here on
			// reading Item2.
			Question.Configuration.CaDescription = item.Item2;
		}

		public void OnCorrectiveActionRequiredSelected(Tuple<string, string> item)
		{
			// Stores the chosen code for the required-action picker. The next render re-selects
			// the entry by that code.
			Question.Configuration.CaRequiredAction = item.Item2;
		}

		/// <summary>
		/// Appends five entries in a fixed order, which becomes the dropdown order. The empty code
		/// marks "Use Template Setting", and the other codes are the values the pickers write to
		/// the configuration.
		/// </summary>
		public void LoadCorrectiveActionOptions()
		{
			_correctiveActionFieldType.Add(new Tuple<string, string>("Use Template Setting", ""));
			_correctiveActionFieldType.Add(new Tuple<string, string>("Free Text", "text"));
			_correctiveActionFieldType.Add(new Tuple<string, string>("Lookup Filtered by Specified Value", "hardcoded"));
			_correctiveActionFieldType.Add(new Tuple<string, string>("Lookup Filtered by Template Name", "template"));
			_correctiveActionFieldType.Add(new Tuple<string, string>("Lookup Filtered by Question Name", "question"));
		}	
	}
}
