/*
 * Renders the admin-only "Behaviour" card of the survey designer for one question: a collapsible
 * panel whose inputs edit that question's configuration in place. The question and the designer
 * arrive as cascading values, and the designer supplies the pool of questions offered as
 * dependency targets. BuildRenderTree writes the markup by hand with fixed sequence numbers. It
 * first adds the dependency and visibility rows shared by every question, then adds rows chosen by
 * the question's runtime type and by SupportsCallback. Each input's ValueChanged callback writes
 * straight into Question.Configuration, so this component has no separate apply or save step.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Velvobex.Portal.Blazor.Shared.Components.Inputs;
using Velvobex.Portal.Blazor.Shared.Extensions;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models.Questions;

namespace Velvobex.Portal.Blazor.Pages.Survey.Templates;

public partial class QuestionBehaviour: VelvobexComponentBase
{
	/// <summary>
	/// Labels use keys of the form "Name|Default text" and read .Value; the placeholders pass the
	/// LocalizedString itself, which renders through its ToString and so yields the same Value.
	/// </summary>
	[Inject] 
	protected IStringLocalizer<QuestionBehaviour> T { get; set; }

	/// <summary>
	/// Dereferenced on every render together with its Configuration and without a null check, so
	/// this component must sit under a cascading SurveyQuestionModel.
	/// </summary>
	[CascadingParameter]
	public SurveyQuestionModel  Question { get; set; }
	
	/// <summary>
	/// Only used to reach the designer's question collection through GlobalQuestions.
	/// </summary>
	[CascadingParameter]
	public SurveyDesigner  Designer { get; set; }
	
	/// <summary>
	/// Being static, this flag is shared by every instance of the component in the process rather
	/// than held per card. Toggling one card changes what all instances read on their next render.
	/// </summary>
	private static bool _collapsed = true;
	
	/// <summary>
	/// The same configuration object that all the inputs below bind to and mutate.
	/// </summary>
	public SurveyQuestionConfiguration Configuration => Question.Configuration;

	/// <summary>Every question of the survey being designed, nested ones included.</summary>
	public IEnumerable<SurveyQuestionModel> GlobalQuestions => Designer._questions.AllQuestions;
	/// <summary>
	/// Called by the dependency dropdown with the chosen question's name. Only the name is stored,
	/// not the model. DependencyValue and DependencyValueNeg are left as they are when the target
	/// changes.
	/// </summary>
	public void OnQuestionSelected(string name)
	{
		Question.Configuration.DependencyOf = name;
	}

	/// <summary>
	/// Sequence numbers are hard-coded literals, and the framework uses them to diff renders. Each
	/// call site needs its own constant number, so new rows should get fresh numbers rather than
	/// computed or reused ones. The conditional blocks below each use their own range: 89–106,
	/// 107–140, 141–155 and 156–202.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		// Without an authentication state or admin rights the method returns before opening any
		// element, so nothing at all is rendered.
		if (AuthenticationState == null || !AuthenticationState.User.IsVelvobexAdmin())
			return;

		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "card");

		builder.OpenElement(2, "div");
		builder.AddAttribute(3, "class", "card-header bg-transparent header-elements-inline");
		builder.OpenElement(4, "a");
		// The click handler only flips the shared flag. The plus/minus icon and the body's
		// collapse class are both derived from that flag when the markup is rebuilt.
		builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
		{
			_collapsed = !_collapsed;
		}));
		builder.OpenElement(6, "h6");
		builder.AddAttribute(7, "class", "card-title font-weight-semibold");
		builder.AddMarkupContent(8, "<i class=\"fas fa-cog mr-1\"></i>\r\n\t\t\t\t\t");
		builder.AddContent(9, T["BehaviourLabel|Behaviour"].Value);
		builder.OpenElement(11, "i");
		// Gives "fas fa-plus float-right" while collapsed and "fas fa-minus float-right" while
		// expanded.
		builder.AddAttribute(12, "class", "fas fa-" + (_collapsed ? "plus" : "minus") + " float-right");
		builder.AddAttribute(13, "style", "margin-top: 6px;margin-bottom: 0;margin-right: 16px;");
		// Closes the icon, the title, the link and the header div, in that order. The card (0) and
		// the body (15) stay open until the end of the method.
		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();

		builder.OpenElement(15, "div");
		// Gives "card-body collapse" while collapsed, so the body is hidden but still rendered,
		// and "card-body " when expanded.
		builder.AddAttribute(16, "class", "card-body " + (_collapsed ? "collapse" : ""));

		// Dependency of
		builder.OpenElement(17, "div");
		builder.AddAttribute(18, "class", "form-group row");
		builder.OpenElement(19, "label");
		builder.AddAttribute(20, "class", "col-form-label col-lg-3");
		builder.AddContent(21, T["QuestionDependencyOfMessage|Dependency Of:"].Value);
		builder.CloseElement();
		builder.OpenElement(23, "div");
		builder.AddAttribute(24, "class", "col-lg-9");
		builder.OpenComponent<DynamicSelect<SurveyQuestionModel>>(25);
		builder.AddAttribute(26, "FieldName", "DependencyOf");
		// Items count as the same when their names match, not when they are the same reference.
		// The selection therefore survives a rebuilt question list as long as the names stay the
		// same.
		builder.AddAttribute(27, "IsInstance", new Func<SurveyQuestionModel, SurveyQuestionModel, bool>((m1, m2) => m1.Name == m2.Name));
		// The first question whose name equals DependencyOf, or null when nothing matches, for
		// example when DependencyOf is empty. With duplicate names the first one in
		// GlobalQuestions wins.
		builder.AddAttribute(28, "SelectedItem", GlobalQuestions.Where(p => p.Name == Question.Configuration.DependencyOf).FirstOrDefault());
		builder.AddAttribute(29, "Items", GlobalQuestions);
		// Stores only the selected question's name, through OnQuestionSelected.
		builder.AddAttribute(30, "OnSelectedItemChanged", EventCallback.Factory.Create<SurveyQuestionModel>(this, n => OnQuestionSelected(n.Name)));
		builder.AddAttribute(31, "DisplayName", new Func<SurveyQuestionModel, string>(n => n.Name));
		builder.AddAttribute(32, "DefaultText", "Select Question...");
		// Case-insensitive substring match done by upper-casing both sides, so typing "ag" finds
		// "Age". Questions with a blank name never match.
		builder.AddAttribute(33, "SearchFilter", new Func<SurveyQuestionModel, string, bool>((i, t) =>
			!string.IsNullOrWhiteSpace(i.Name) && i.Name.ToUpper().Contains(t.ToUpper())));
		// The null-conditional lets the item template render an empty entry for a null item
		// instead of throwing.
		builder.AddAttribute(34, "Item", (RenderFragment<SurveyQuestionModel>)(n => itemBuilder => itemBuilder.AddContent(35, n?.Name)));
		builder.CloseComponent();
		builder.CloseElement();
		builder.CloseElement();

		// Dependency value
		builder.OpenElement(37, "div");
		builder.AddAttribute(38, "class", "form-group row");
		builder.OpenElement(39, "label");
		builder.AddAttribute(40, "class", "col-form-label col-lg-3");
		builder.AddContent(41, T["QuestionDependencyValueMessage|Has Value Of:"].Value);
		builder.CloseElement();
		builder.OpenElement(43, "div");
		builder.AddAttribute(44, "class", "col-lg-9");
		builder.OpenComponent<InputText>(45);
		builder.AddAttribute(46, "type", "text");
		builder.AddAttribute(47, "class", "form-control");
		builder.AddAttribute(48, "placeholder", T["QuestionDependencyValueMessagePlaceholder|Question Value or <NULL>"]);
		// A true boolean attribute is emitted as a bare readonly attribute and a false one is
		// omitted. The field therefore locks while no dependency target is chosen, but it keeps
		// any value it already had.
		builder.AddAttribute(49, "readonly", string.IsNullOrWhiteSpace(Question.Configuration.DependencyOf));
		builder.AddAttribute(50, "Value", Question.Configuration.DependencyValue);
		builder.AddAttribute(51, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Question.Configuration.DependencyValue = value));
		// InputText uses this expression to identify the bound field for the surrounding
		// EditContext. The component needs a cascading EditContext, such as an enclosing EditForm,
		// for these inputs to work.
		builder.AddAttribute(52, "ValueExpression", (Expression<Func<string>>)(() => Question.Configuration.DependencyValue));
		builder.CloseComponent();
		builder.CloseElement();
		builder.CloseElement();

		// Dependency value not equals
		builder.OpenElement(54, "div");
		builder.AddAttribute(55, "class", "form-group row");
		builder.OpenElement(56, "label");
		builder.AddAttribute(57, "class", "col-form-label col-lg-3");
		builder.AddContent(58, T["QuestionDependencyValueNegMessage|Or Not Equals"].Value);
		builder.CloseElement();
		builder.OpenElement(60, "div");
		builder.AddAttribute(61, "class", "col-lg-9");
		builder.OpenComponent<InputText>(62);
		builder.AddAttribute(63, "type", "text");
		builder.AddAttribute(64, "class", "form-control");
		builder.AddAttribute(65, "placeholder", T["QuestionDependencyValueNegMessagePlaceholder|Question Value or <NULL>"]);
		// Locked under the same condition as the equality value above, so both comparison values
		// are only editable once a dependency target is set.
		builder.AddAttribute(66, "readonly", string.IsNullOrWhiteSpace(Question.Configuration.DependencyOf));
		builder.AddAttribute(67, "Value", Question.Configuration.DependencyValueNeg);
		builder.AddAttribute(68, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Question.Configuration.DependencyValueNeg = value));
		builder.AddAttribute(69, "ValueExpression", (Expression<Func<string>>)(() => Question.Configuration.DependencyValueNeg));
		builder.CloseComponent();
		builder.CloseElement();
		builder.CloseElement();

		// Hidden by default
		builder.OpenElement(71, "div");
		builder.AddAttribute(72, "class", "form-group row");
		builder.OpenElement(73, "label");
		builder.AddAttribute(74, "class", "col-form-label col-lg-3");
		builder.AddContent(75, T["QuestionHiddenByDefaultLabel|Hidden By Default:"].Value);
		builder.CloseElement();
		builder.OpenElement(77, "div");
		builder.AddAttribute(78, "class", "col-lg-9");
		builder.OpenComponent<InputSwitch>(79);
		builder.AddAttribute(80, "OnText", T["On"].Value);
		builder.AddAttribute(81, "OffText", T["Off"].Value);
		builder.AddAttribute(82, "OnColor", "success");
		builder.AddAttribute(83, "OffColor", "danger");
		builder.AddAttribute(84, "LabelWidth", 90);
		builder.AddAttribute(85, "HandleWidth", 90);
		// Bound two-way like the text fields: the switch's ValueChanged writes HiddenByDefault
		// directly on the configuration.
		builder.AddAttribute(86, "Value", Question.Configuration.HiddenByDefault);
		builder.AddAttribute(87, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => Question.Configuration.HiddenByDefault = value));
		builder.AddAttribute(88, "ValueExpression", (Expression<Func<bool>>)(() => Question.Configuration.HiddenByDefault));
		builder.CloseComponent();
		builder.CloseElement();
		builder.CloseElement();

		// Each type check is a separate `is` test, so subclasses of these models match as well.
		// Each block adds its rows independently of the others.
		if (Question is SurveyListPickerQuestionModel)
		{
			builder.OpenElement(89, "div");
			builder.AddAttribute(90, "class", "form-group row");
			builder.OpenElement(91, "label");
			builder.AddAttribute(92, "class", "col-form-label col-lg-3");
			builder.AddContent(93, T["QuestionSelectSingleItemLabel|Preselect if one item:"].Value);
			builder.CloseElement();
			builder.OpenElement(95, "div");
			builder.AddAttribute(96, "class", "col-lg-9");
			builder.OpenComponent<InputSwitch>(97);
			builder.AddAttribute(98, "OnText", T["On"].Value);
			builder.AddAttribute(99, "OffText", T["Off"].Value);
			builder.AddAttribute(100, "OnColor", "success");
			builder.AddAttribute(101, "OffColor", "danger");
			builder.AddAttribute(102, "LabelWidth", 90);
			builder.AddAttribute(103, "HandleWidth", 90);
			builder.AddAttribute(104, "Value", Question.Configuration.SelectSingleItem);
			builder.AddAttribute(105, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => Question.Configuration.SelectSingleItem = value));
			builder.AddAttribute(106, "ValueExpression", (Expression<Func<bool>>)(() => Question.Configuration.SelectSingleItem));
			builder.CloseComponent();
			builder.CloseElement();
			builder.CloseElement();
		}

		if (Question is SurveyRepeatQuestionModel)
		{
			builder.OpenElement(107, "div");
			builder.AddAttribute(108, "class", "form-group row");
			builder.OpenElement(109, "label");
			builder.AddAttribute(110, "class", "col-form-label col-lg-3");
			builder.AddContent(111, T["QuestionIsNfcEnabledLabel|Add repeated answers as NFC tags scanned:"].Value);
			builder.CloseElement();
			builder.OpenElement(113, "div");
			builder.AddAttribute(114, "class", "col-lg-9");
			builder.OpenComponent<InputSwitch>(115);
			builder.AddAttribute(116, "OnText", T["On"].Value);
			builder.AddAttribute(117, "OffText", T["Off"].Value);
			builder.AddAttribute(118, "OnColor", "success");
			builder.AddAttribute(119, "OffColor", "danger");
			builder.AddAttribute(120, "LabelWidth", 90);
			builder.AddAttribute(121, "HandleWidth", 90);
			builder.AddAttribute(122, "Value", Question.Configuration.IsNfcEnabled);
			// Turning this switch on writes IsNfcEnabled first, and the NfcQuestion field below
			// reads it on the next render to drop its readonly state.
			builder.AddAttribute(123, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => Question.Configuration.IsNfcEnabled = value));
			builder.AddAttribute(124, "ValueExpression", (Expression<Func<bool>>)(() => Question.Configuration.IsNfcEnabled));
			builder.CloseComponent();
			builder.CloseElement();
			builder.CloseElement();

			builder.OpenElement(125, "div");
			builder.AddAttribute(126, "class", "form-group row");
			builder.OpenElement(127, "label");
			builder.AddAttribute(128, "class", "col-form-label col-lg-3");
			builder.AddContent(129, T["QuestionNfcQuestionLabel|NFC Question:"].Value);
			builder.CloseElement();
			builder.OpenElement(131, "div");
			builder.AddAttribute(132, "class", "col-lg-9");
			builder.OpenComponent<InputText>(133);
			builder.AddAttribute(134, "type", "text");
			builder.AddAttribute(135, "class", "form-control");
			builder.AddAttribute(136, "placeholder", T["QuestionNfcQuestionPlaceholder|Name of the question under repeat section that will have its values to NFC data"]);
			// Editable only while IsNfcEnabled is true. Switching NFC off locks the field but does
			// not clear NfcQuestion.
			builder.AddAttribute(137, "readonly", !Question.Configuration.IsNfcEnabled);
			builder.AddAttribute(138, "Value", Question.Configuration.NfcQuestion);
			builder.AddAttribute(139, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Question.Configuration.NfcQuestion = value));
			builder.AddAttribute(140, "ValueExpression", (Expression<Func<string>>)(() => Question.Configuration.NfcQuestion));
			builder.CloseComponent();
			builder.CloseElement();
			builder.CloseElement();
		}

		if (Question is SurveyScanQuestionModel)
		{
			builder.OpenElement(141, "div");
			builder.AddAttribute(142, "class", "form-group row");
			builder.OpenElement(143, "label");
			builder.AddAttribute(144, "class", "col-form-label col-lg-3");
			builder.AddContent(145, T["QuestionScanMatchLabel|NFC Question:"].Value);
			builder.CloseElement();
			builder.OpenElement(147, "div");
			builder.AddAttribute(148, "class", "col-lg-9");
			builder.OpenComponent<InputText>(149);
			builder.AddAttribute(150, "type", "text");
			builder.AddAttribute(151, "class", "form-control");
			builder.AddAttribute(152, "placeholder", T["QuestionScanMatchPlaceholder|If entered, the question will not be populated unless the scanned value matches entered value"]);
			// Unlike the dependency and NFC fields, this input carries no readonly condition and
			// is always editable.
			builder.AddAttribute(153, "Value", Question.Configuration.ScanMatch);
			builder.AddAttribute(154, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Question.Configuration.ScanMatch = value));
			builder.AddAttribute(155, "ValueExpression", (Expression<Func<string>>)(() => Question.Configuration.ScanMatch));
			builder.CloseComponent();
			builder.CloseElement();
			builder.CloseElement();
		}

		// Groups the expression, external-update and callback fields under an admin check of their
		// own.
		if (AuthenticationState.User.IsVelvobexAdmin())
		{
			builder.OpenElement(156, "div");
			builder.AddAttribute(157, "class", "form-group row");
			builder.OpenElement(158, "label");
			builder.AddAttribute(159, "class", "col-form-label col-lg-3");
			builder.AddContent(160, T["QuestionExpressionLabel|Expression:"].Value);
			builder.CloseElement();
			builder.OpenElement(162, "div");
			builder.AddAttribute(163, "class", "col-lg-9");
			builder.OpenComponent<InputText>(164);
			builder.AddAttribute(165, "type", "text");
			builder.AddAttribute(166, "class", "form-control");
			builder.AddAttribute(167, "Value", Question.Configuration.Expression);
			builder.AddAttribute(168, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Question.Configuration.Expression = value));
			builder.AddAttribute(169, "ValueExpression", (Expression<Func<string>>)(() => Question.Configuration.Expression));
			builder.CloseComponent();
			builder.CloseElement();
			builder.CloseElement();

			builder.OpenElement(171, "div");
			builder.AddAttribute(172, "class", "form-group row");
			builder.OpenElement(173, "label");
			// This row splits 6/6 instead of the 3/9 used elsewhere, which gives its longer label
			// more width.
			builder.AddAttribute(174, "class", "col-form-label col-lg-6");
			builder.AddContent(175, T["QuestionExternallyUpdatedLabel|Can be externally updated, always re-evaluate:"].Value);
			builder.CloseElement();
			builder.OpenElement(177, "div");
			builder.AddAttribute(178, "class", "col-lg-6");
			builder.OpenComponent<InputSwitch>(179);
			builder.AddAttribute(180, "OnText", T["On"].Value);
			builder.AddAttribute(181, "OffText", T["Off"].Value);
			builder.AddAttribute(182, "OnColor", "success");
			builder.AddAttribute(183, "OffColor", "danger");
			builder.AddAttribute(184, "LabelWidth", 90);
			builder.AddAttribute(185, "HandleWidth", 90);
			builder.AddAttribute(186, "Value", Question.Configuration.ExternallyUpdated);
			builder.AddAttribute(187, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => Question.Configuration.ExternallyUpdated = value));
			builder.AddAttribute(188, "ValueExpression", (Expression<Func<bool>>)(() => Question.Configuration.ExternallyUpdated));
			builder.CloseComponent();
			builder.CloseElement();
			builder.CloseElement();

			// The callback field appears only for questions whose model reports SupportsCallback.
			// For other questions an existing Callback value is kept but not shown.
			if (Question.SupportsCallback)
			{
				builder.OpenElement(189, "div");
				builder.AddAttribute(190, "class", "form-group row");
				builder.OpenElement(191, "label");
				builder.AddAttribute(192, "class", "col-form-label col-lg-3");
				builder.AddContent(193, T["QuestionCallbackLabel|Callback:"].Value);
				builder.CloseElement();
				builder.OpenElement(195, "div");
				builder.AddAttribute(196, "class", "col-lg-9");
				builder.OpenComponent<InputText>(197);
				builder.AddAttribute(198, "type", "text");
				builder.AddAttribute(199, "class", "form-control");
				builder.AddAttribute(200, "Value", Question.Configuration.Callback);
				builder.AddAttribute(201, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Question.Configuration.Callback = value));
				builder.AddAttribute(202, "ValueExpression", (Expression<Func<string>>)(() => Question.Configuration.Callback));
				builder.CloseComponent();
				builder.CloseElement();
				builder.CloseElement();
			}
		}

		// Closes the card body opened at sequence 15 and then the outer card opened at sequence 0.
		// Every other element is closed where it is opened, so this pair keeps the tree balanced.
		builder.CloseElement();
		builder.CloseElement();
	}
}
