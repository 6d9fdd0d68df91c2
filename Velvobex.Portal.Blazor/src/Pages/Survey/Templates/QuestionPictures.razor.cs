/*
 * Renders a collapsible "Pictures" card in the survey designer for the cascaded question. It edits
 * three picture settings: the values that require a picture, the values that do not, and whether
 * pictures stay hidden unless required. Every editor reads and writes `Question.Configuration`
 * directly, so edits land on the shared question object as the user types. Nothing is rendered
 * unless the question is editable and the designer's survey config enables pictures. Both
 * cascading parameters must be supplied by an ancestor, because the render path dereferences them
 * without null checks.
 */
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.Blazor.Shared.Components.Inputs;
using FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using System;
using System.Linq.Expressions;

namespace Velvobex.Portal.Blazor.Pages.Survey.Templates
{
    public class QuestionPictures : VelvobexComponentBase
    {
        /// <summary>
        /// The localizer is typed on `QuestionBehaviour`, so strings resolve against that resource
        /// set rather than one for this class. Casting each `LocalizedString` to `string` yields
        /// its `Value`.
        /// </summary>
        [Inject] protected IStringLocalizer<QuestionBehaviour> T { get; set; }
        [CascadingParameter] public SurveyQuestionModel Question { get; set; }
        [CascadingParameter] public SurveyDesigner Designer { get; set; }

        /// <summary>
        /// Shorthand for the cascaded question's configuration; it throws if `Question` is null.
        /// </summary>
        public SurveyQuestionConfiguration Configuration => Question.Configuration;

        /// <summary>
        /// Per-instance UI state that starts collapsed and is not stored anywhere, so a re-created
        /// component opens collapsed again.
        /// </summary>
        bool _collapsed = true;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Checked on every render, so switching the read-only flag or the survey setting shows
            // or hides the card on the next render. The early return produces an empty render
            // tree.
            if (Question.IsReadOnly || !Designer.SurveyTemplate.TemplateConfig.SurveyConfig.EnableSurveyPictures)
                return;

            // Sequence numbers are literal constants that rise in source order; Blazor's diffing
            // matches frames by them, so they should stay fixed rather than computed.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "card");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "card-header bg-transparent header-elements-inline");
            builder.OpenElement(4, "a");
            // Creating the callback with `this` as receiver makes the component re-render after
            // the toggle. That re-render flips both the header icon and the body's collapse class.
            builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _collapsed = !_collapsed));
            builder.OpenElement(6, "h6");
            builder.AddAttribute(7, "class", "card-title font-weight-semibold");
            builder.AddMarkupContent(8, "<i class=\"fas fa-image mr-1\"></i>\r\n\t\t\t\t\t");
            builder.AddContent(9, (string)T["PicturesLabel|Pictures"]);
            builder.AddMarkupContent(10, "\r\n\t\t\t\t\t");
            builder.OpenElement(11, "i");
            // For example, `_collapsed == true` gives "fas fa-plus float-right", and after one
            // click it gives "fas fa-minus float-right".
            builder.AddAttribute(12, "class", "fas fa-" + (_collapsed ? "plus" : "minus") + " float-right");
            builder.AddAttribute(13, "style", "margin-top: 6px;margin-bottom: 0;margin-right: 16px;");
            // These four closes end the `i`, `h6`, `a` and header `div` in that order.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(14, "\r\n\r\n\t\t");

            builder.OpenElement(15, "div");
            // When collapsed, the class is "card-body collapse", which hides the body with CSS
            // while its inputs stay in the render tree. When expanded, it is "card-body " with a
            // trailing space.
            builder.AddAttribute(16, "class", "card-body " + (_collapsed ? "collapse" : ""));

            // Values that require a picture
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "form-group row");
            builder.OpenElement(19, "label");
            builder.AddAttribute(20, "class", "col-form-label col-lg-6");
            builder.AddContent(21, (string)T["QuestionPictureTriggerValueLabel|Require picture if value is (one of):"]);
            builder.CloseElement();
            builder.AddMarkupContent(22, "\r\n\t\t\t\t");
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "col-lg-6");
            // `InputText` derives from `InputBase`, which needs a cascaded `EditContext` from an
            // enclosing form. `ValueExpression` names the field that validation messages attach
            // to.
            builder.OpenComponent<InputText>(25);
            builder.AddAttribute(26, "type", "text");
            builder.AddAttribute(27, "class", "form-control");
            builder.AddAttribute(28, "placeholder", (object)T["QuestionPictureTriggerValuePlaceholder|Comma separated list of value or <NULL>"]);
            builder.AddAttribute(29, "Value", Question.Configuration.PictureTriggerValue);
            // Writes straight into the shared configuration with no copy or confirmation step.
            builder.AddAttribute(30, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Question.Configuration.PictureTriggerValue = value));
            builder.AddAttribute(31, "ValueExpression", (Expression<Func<string>>)(() => Question.Configuration.PictureTriggerValue));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(32, "\r\n\t\t\t");

            // Values that do not require a picture
            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "form-group row");
            builder.OpenElement(35, "label");
            builder.AddAttribute(36, "class", "col-form-label col-lg-6");
            builder.AddContent(37, (string)T["QuestionPictureTriggerValueNegLabel|Or not (one of):"]);
            builder.CloseElement();
            builder.AddMarkupContent(38, "\r\n\t\t\t\t");
            builder.OpenElement(39, "div");
            builder.AddAttribute(40, "class", "col-lg-6");
            // Same binding pattern as above, but against `PictureTriggerValueNeg`.
            builder.OpenComponent<InputText>(41);
            builder.AddAttribute(42, "type", "text");
            builder.AddAttribute(43, "class", "form-control");
            builder.AddAttribute(44, "placeholder", (object)T["QuestionPictureTriggerValueNegPlaceholder|Comma separated list of value or <NULL>"]);
            builder.AddAttribute(45, "Value", Question.Configuration.PictureTriggerValueNeg);
            builder.AddAttribute(46, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Question.Configuration.PictureTriggerValueNeg = value));
            builder.AddAttribute(47, "ValueExpression", (Expression<Func<string>>)(() => Question.Configuration.PictureTriggerValueNeg));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(48, "\r\n\t\t\t");

            // Hide pictures unless required
            builder.OpenElement(49, "div");
            builder.AddAttribute(50, "class", "form-group row");
            builder.OpenElement(51, "label");
            builder.AddAttribute(52, "class", "col-form-label col-lg-7");
            builder.AddContent(53, (string)T["QuestionPicturesHiddenIfNotRequiredLabel|Hide pictures unless required:"]);
            builder.CloseElement();
            builder.AddMarkupContent(54, "\r\n\t\t\t\t");
            builder.OpenElement(55, "div");
            builder.AddAttribute(56, "class", "col-lg-5");
            // `InputSwitch` binds a `bool` through the same
            // `Value`/`ValueChanged`/`ValueExpression` triple that the text inputs use.
            builder.OpenComponent<InputSwitch>(57);
            builder.AddAttribute(58, "OnText", (string)T["On"]);
            builder.AddAttribute(59, "OffText", (string)T["Off"]);
            builder.AddAttribute(60, "OnColor", "success");
            builder.AddAttribute(61, "OffColor", "danger");
            // The width values are passed boxed as `object`, matching how the other attributes are
            // added.
            builder.AddAttribute(62, "LabelWidth", (object)90);
            builder.AddAttribute(63, "HandleWidth", (object)90);
            builder.AddAttribute(64, "Value", Question.Configuration.PicturesHiddenIfNotRequired);
            builder.AddAttribute(65, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => Question.Configuration.PicturesHiddenIfNotRequired = value));
            builder.AddAttribute(66, "ValueExpression", (Expression<Func<bool>>)(() => Question.Configuration.PicturesHiddenIfNotRequired));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            // Closes the card body and then the outer card `div` opened at the top.
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
