/*
 * Renders a collapsible card for editing one survey question, which arrives as a cascading
 * parameter, by building the render tree by hand. A header anchor toggles the collapsed state. The
 * body is a column of label-and-input rows, and which rows appear depends on the question's
 * runtime type and on its IsReadOnly and ShowEmptyMessage flags. Every row comes from
 * OpenRow/CloseRow plus an input, wrapped in its own region, so inner sequence numbers can repeat
 * across rows. Edits go straight back into the question or its Configuration through ValueChanged
 * callbacks or the select handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Velvobex.Portal.Blazor.Shared.Components.Inputs;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models.Questions;

namespace Velvobex.Portal.Blazor.Pages.Survey.Templates

{
	public class QuestionDetail : VelvobexComponentBase
	{
		[Inject] protected IStringLocalizer<QuestionDetail> T { get; set; }
		[CascadingParameter]
		public SurveyQuestionModel Question { get; set; }

		/// <summary>
		/// Shortcut used by the label and repeat rows; reading it throws NullReferenceException
		/// when Question is null.
		/// </summary>
		public SurveyQuestionConfiguration Configuration => Question.Configuration;

		/// <summary>
		/// Choices offered by the button-action select; OnSelectButtonAction stores the picked
		/// string verbatim in Configuration.ButtonAction.
		/// </summary>
		string[] _buttonActions = new [] { "Default", "Complete", "Complete Ignore Errors", "Delete", "Back" };

		/// <summary>
		/// Choices for the picture-notes select, stored verbatim in Configuration.PictureNotes by
		/// OnSelectPictureNotes.
		/// </summary>
		string[] _triState = new[] { "Hidden", "Optional", "Compulsory" };

		/// <summary>
		/// Static, so one flag is shared by every QuestionDetail instance in the process and is
		/// read by whichever instance renders next; it starts true, so cards first render
		/// collapsed.
		/// </summary>
		static bool _collapsed = true;

		void OnSelectButtonAction(String action)
		{
			Question.Configuration.ButtonAction = action;
		}

		void OnSelectPictureNotes(String triState)
		{
			Question.Configuration.PictureNotes = triState;
		}

		/// <summary>
		/// Top-level sequence numbers rise through the method (20, 35, 50, 72 ... 384), so the diff
		/// can match each row even when conditional rows appear or vanish between renders.
		/// </summary>
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "class", "card");

			builder.OpenElement(2, "div");
			builder.AddAttribute(3, "class", "card-header bg-transparent header-elements-inline");
			builder.OpenElement(4, "a");
			// The callback is created with this as receiver, so after the flag flips the component
			// re-renders and the icon and body class follow.
			builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _collapsed = !_collapsed));
			builder.OpenElement(6, "h6");
			builder.AddAttribute(7, "class", "card-title font-weight-semibold");
			builder.OpenElement(8, "span");
			builder.AddAttribute(9, "class", "dd-icon " + Question.Icon);
			builder.AddAttribute(10, "style", "float: left;");
			builder.CloseElement();
			builder.AddContent(12, Question.Label);
			builder.OpenElement(14, "i");
			// Shows "plus" while collapsed and "minus" while expanded.
			builder.AddAttribute(15, "class", "fas fa-" + (_collapsed ? "plus" : "minus") + " float-right");
			builder.AddAttribute(16, "style", "margin-top: 6px;margin-bottom: 0;margin-right: 16px;");
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();

			builder.OpenElement(18, "div");
			// Collapsing only adds the "collapse" class; the body and all its inputs are still
			// built on every render.
			builder.AddAttribute(19, "class", "card-body " + (_collapsed ? "collapse" : ""));

			AddTextRow(builder, 20, "QuestionLabel|Label:", "QuestionLabelPlaceholder|Label",
				Question.Label, v => Question.Label = v, () => Question.Label);

			// Link questions get Url and Show Viewed Timestamp rows in place of Name and Default
			// Value.
			if (!(Question is SurveyLinkQuestionModel))
			{
				AddTextRow(builder, 35, "QuestionName|Name:", "QuestionNamePlaceholder|Name",
					Question.Name, v => Question.Name = v, () => Question.Name);

				if (!Question.IsReadOnly)
				{
					// Date and time questions get a placeholder that mentions 'Now'; every other
					// type gets the plain default-value placeholder.
					var defaultValuePlaceholder = Question is SurveyDateQuestionModel || Question is SurveyTimeQuestionModel
						? "QuestionDefaultValueDateTimePlaceholder|Use pre-set date or time or 'Now' for current time"
						: "QuestionDefaultValuePlaceholder|Default Value";
					AddTextRow(builder, 50, "QuestionDefaultValue|Default Value:", defaultValuePlaceholder,
						Question.Configuration.DefaultValue, v => Question.Configuration.DefaultValue = v, () => Question.Configuration.DefaultValue);
				}
			}
			else
			{
				AddTextRow(builder, 72, "QuestionUrl|Url:", "QuestionUrlPlaceholder|Url",
					Question.Configuration.Url, v => Question.Configuration.Url = v, () => Question.Configuration.Url);
				AddSwitchRow(builder, 88, "QuestionShowViewedTimestamp|Show Viewed Timestamp:",
					Question.Configuration.ShowViewedTimestamp, v => Question.Configuration.ShowViewedTimestamp = v, () => Question.Configuration.ShowViewedTimestamp);
			}

			AddTextRow(builder, 106, "QuestionCode|Code:", "QuestionCodePlaceholder|Code",
				Question.Code, v => Question.Code = v, () => Question.Code);
			AddSwitchRow(builder, 138, "QuestionDisableAutoNumber|Disable Number:",
				Question.DisableAutoNumber, v => Question.DisableAutoNumber = v, () => Question.DisableAutoNumber);
			AddTextRow(builder, 157, "QuestionNumber|Question Number:", "QuestionNumberPlaceholder|Auto",
				Question.ManualNumber, v => Question.ManualNumber = v, () => Question.ManualNumber);

			// Button questions get two extra rows: this action select here, and a confirmation
			// message row further down, after the key, read-only and empty-message rows.
			if (Question is SurveyButtonQuestionModel)
			{
				AddSelectRow(builder, 172, "QuestionButtonAction|Button Action:", "ButtonAction",
					Question.Configuration.ButtonAction, _buttonActions, OnSelectButtonAction);
			}

			if (Question is SurveyLabelQuestionModel)
			{
				// The colour row is built inline because none of the three row helpers hosts
				// InputColor; it follows the same region pattern, so inner numbers 10–14 match
				// those the helpers use.
				builder.OpenRegion(187);
				OpenRow(builder, "QuestionColourKey|Colour:");
				builder.OpenComponent<InputColor>(10);
				builder.AddAttribute(11, "class", "form-control");
				builder.AddAttribute(12, "Value", Configuration.Colour);
				builder.AddAttribute(13, "ValueChanged", EventCallback.Factory.Create<string>(this, v => Configuration.Colour = v));
				// The cast is needed because a lambda passed as an object attribute must be typed
				// explicitly as an expression tree.
				builder.AddAttribute(14, "ValueExpression", (Expression<Func<string>>)(() => Configuration.Colour));
				builder.CloseComponent();
				CloseRow(builder);
				builder.CloseRegion();
			}

			if (Question is SurveyRepeatQuestionModel)
			{
				AddSwitchRow(builder, 200, "QuestionPassThroughNumberKey|Pass Through Number:",
					Configuration.PassThroughNumber, v => Configuration.PassThroughNumber = v, () => Configuration.PassThroughNumber);
			}

			AddTextRow(builder, 218, "QuestionKey|Key:", "KeyPlaceholder|Not displayed on screen, used for integration with other systems",
				Question.Key, v => Question.Key = v, () => Question.Key);

			// Questions that are read-only by type get no Read Only switch, so the flag can't be
			// set on them.
			if (!Question.IsReadOnly)
			{
				AddSwitchRow(builder, 233, "QuestionReadOnly|Read Only:",
					Question.Configuration.ReadOnly, v => Question.Configuration.ReadOnly = v, () => Question.Configuration.ReadOnly);
			}

			if (Question.ShowEmptyMessage)
			{
				AddTextRow(builder, 251, "QuestionEmptyMessage|Empty Message:", "QuestionEmptyMessagePlaceholder|Empty Message",
					Question.Configuration.EmptyMessage, v => Question.Configuration.EmptyMessage = v, () => Question.Configuration.EmptyMessage);
			}

			if (Question is SurveyButtonQuestionModel)
			{
				AddTextRow(builder, 266, "QuestionConfirmationMessage|Confirmation Message:", "QuestionConfirmationMessagePlaceholder|Confirmation Message",
					Question.Configuration.ConfirmationMessage, v => Question.Configuration.ConfirmationMessage = v, () => Question.Configuration.ConfirmationMessage);
			}

			// Every row in this block is skipped for read-only question types.
			if (!Question.IsReadOnly)
			{
				AddSwitchRow(builder, 281, "QuestionCompulsory|Compulsory:",
					Question.Compulsory, v => Question.Compulsory = v, () => Question.Compulsory);
				AddSelectRow(builder, 300, "QuestionPictureNotesCount|Picture Notes:", "Question.Configuration.PictureNotes",
					Question.Configuration.PictureNotes, _triState, OnSelectPictureNotes);
				AddSwitchRow(builder, 315, "QuestionProgressCount|Progress Count:",
					Question.ProgressCount, v => Question.ProgressCount = v, () => Question.ProgressCount);
				AddTextRow(builder, 333, "QuestionImportanceLabelMessage|Importance Label:", "QuestionImportanceLabelMessagePlaceholder|Importance Label",
					Question.ImportanceLabel, v => Question.ImportanceLabel = v, () => Question.ImportanceLabel);
				AddSwitchRow(builder, 348, "QuestionIncludeInCopy|Include In Copy:",
					Question.Configuration.IncludeInCopy, v => Question.Configuration.IncludeInCopy = v, () => Question.Configuration.IncludeInCopy);

				// Quick Photo appears only when PictureType equals "Photo" exactly; string == is
				// ordinal and case-sensitive.
				if (Question is SurveyPictureQuestionModel && Question.Configuration.PictureType == "Photo")
				{
					AddSwitchRow(builder, 366, "QuestionQuickPhoto|Quick Photo:",
						Question.Configuration.QuickPhoto, v => Question.Configuration.QuickPhoto = v, () => Question.Configuration.QuickPhoto);
				}

				if (Question is SurveyTxtQuestionModel)
				{
					AddSwitchRow(builder, 384, "QuestionIsEmailAddress|IsEmailAddress:",
						Question.Configuration.IsEmailAddress, v => Question.Configuration.IsEmailAddress = v, () => Question.Configuration.IsEmailAddress);
				}
			}

			// Closes the card-body div and then the outer card div, in that order.
			builder.CloseElement();
			builder.CloseElement();
		}

		/// <summary>
		/// Leaves two elements open, the form-group row and its col-lg-9 cell, so the caller adds
		/// its input next and must then call CloseRow, which closes exactly those two.
		/// </summary>
		void OpenRow(RenderTreeBuilder builder, string labelKey)
		{
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "class", "form-group row");
			builder.OpenElement(2, "label");
			builder.AddAttribute(3, "class", "col-form-label col-lg-3");
			builder.AddContent(4, (string)T[labelKey]);
			builder.CloseElement();
			builder.OpenElement(5, "div");
			builder.AddAttribute(6, "class", "col-lg-9");
		}

		void CloseRow(RenderTreeBuilder builder)
		{
			builder.CloseElement();
			builder.CloseElement();
		}

		/// <summary>
		/// Emits one InputText row inside a region keyed by sequence. value is what is displayed,
		/// setValue is wrapped into ValueChanged, and valueExpression is the ValueExpression that
		/// InputText requires to identify the bound field.
		/// </summary>
		void AddTextRow(RenderTreeBuilder builder, int sequence, string labelKey, string placeholderKey,
			string value, Action<string> setValue, Expression<Func<string>> valueExpression)
		{
			builder.OpenRegion(sequence);
			OpenRow(builder, labelKey);
			builder.OpenComponent<InputText>(10);
			builder.AddAttribute(11, "type", "text");
			builder.AddAttribute(12, "class", "form-control");
			builder.AddAttribute(13, "placeholder", (string)T[placeholderKey]);
			builder.AddAttribute(14, "Value", value);
			builder.AddAttribute(15, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
			builder.AddAttribute(16, "ValueExpression", valueExpression);
			builder.CloseComponent();
			CloseRow(builder);
			builder.CloseRegion();
		}

		/// <summary>
		/// Same row layout with an InputSwitch: localized On/Off texts, success/danger colours and
		/// label and handle widths of 90.
		/// </summary>
		void AddSwitchRow(RenderTreeBuilder builder, int sequence, string labelKey,
			bool value, Action<bool> setValue, Expression<Func<bool>> valueExpression)
		{
			builder.OpenRegion(sequence);
			OpenRow(builder, labelKey);
			builder.OpenComponent<InputSwitch>(10);
			builder.AddAttribute(11, "OnText", (string)T["On"]);
			builder.AddAttribute(12, "OffText", (string)T["Off"]);
			builder.AddAttribute(13, "OnColor", "success");
			builder.AddAttribute(14, "OffColor", "danger");
			builder.AddAttribute(15, "LabelWidth", 90);
			builder.AddAttribute(16, "HandleWidth", 90);
			builder.AddAttribute(17, "Value", value);
			builder.AddAttribute(18, "ValueChanged", EventCallback.Factory.Create<bool>(this, setValue));
			builder.AddAttribute(19, "ValueExpression", valueExpression);
			builder.CloseComponent();
			CloseRow(builder);
			builder.CloseRegion();
		}

		/// <summary>
		/// Unlike the other two row helpers, this one does not use two-way binding: a choice
		/// reaches the model only through onSelected, and the next render passes the stored value
		/// back as SelectedItem.
		/// </summary>
		void AddSelectRow(RenderTreeBuilder builder, int sequence, string labelKey, string fieldName,
			string selectedItem, IEnumerable<string> items, Action<string> onSelected)
		{
			// Item template that renders each option string as plain text content.
			RenderFragment<string> itemTemplate = item => itemBuilder => itemBuilder.AddContent(0, item);

			builder.OpenRegion(sequence);
			OpenRow(builder, labelKey);
			builder.OpenComponent<DynamicSelect<string>>(10);
			builder.AddAttribute(11, "FieldName", fieldName);
			builder.AddAttribute(12, "SelectedItem", selectedItem);
			builder.AddAttribute(13, "Items", items);
			builder.AddAttribute(14, "OnSelectedItemChanged", EventCallback.Factory.Create<string>(this, onSelected));
			builder.AddAttribute(15, "Item", itemTemplate);
			builder.CloseComponent();
			CloseRow(builder);
			builder.CloseRegion();
		}
	}
}
