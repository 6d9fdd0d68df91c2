/*
 * Renders a collapsible "Scoring" card that edits one survey question's scoring settings directly
 * on the cascaded question object. BuildRenderTree builds the markup by hand and returns early
 * when the question's Supports* flags rule the card out. Otherwise it emits an enable switch, a
 * visibility score range, weight, max and ignore rows, and a summary switch, each gated by those
 * flags. The helpers wrap every control in its own region so their sequence numbers can restart at
 * zero, and every change callback assigns straight into Question or Question.Configuration. The
 * header link flips a static collapse flag that decides which icon and CSS class are rendered.
 */
#pragma warning disable 1591

namespace Velvobex.Portal.Blazor.Pages.Survey.Templates
{
    using System;
    using System.Linq.Expressions;
    using Velvobex.Portal.Blazor.Shared.Infrastructure;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Web;
    using Microsoft.AspNetCore.Components.Forms;
    using Microsoft.AspNetCore.Components.Routing;
    using Microsoft.AspNetCore.Components.Authorization;
    using Microsoft.AspNetCore.Components.Web.Virtualization;
    using Microsoft.Extensions.Localization;
    using Microsoft.JSInterop;
    using Velvobex.Portal.Blazor;
    using Velvobex.Portal.Blazor.Shared;
    using Velvobex.Portal.Blazor.Shared.Components.Inputs;
    using Velvobex.Portal.ServiceInterface;
    using Velvobex.Portal.ServiceModel;
    using Velvobex.Portal.ServiceModel.Extensions;
    using Velvobex.Portal.FrameworkModel;
    using Velvobex.Portal.Blazor.Shared.Services;
    using ServiceStack;
    using Velvobex.Portal.ServiceModel.Domain.Survey.Models;

    public class QuestionScoring : VelvobexComponentBase
    {
        /// <summary>
        /// Static, so one flag is shared by every QuestionScoring instance in the process. Toggling
        /// one card changes the collapsed state each other instance shows the next time it renders.
        /// It starts true, so cards first render collapsed.
        /// </summary>
        private static bool _collapsed = true;

        [Inject]
        protected IStringLocalizer<QuestionScoring> T { get; set; }

        /// <summary>
        /// Dereferenced throughout BuildRenderTree with no null check, so a question must be
        /// cascaded before the first render.
        /// </summary>
        [CascadingParameter]
        public SurveyQuestionModel Question { get; set; }

        [CascadingParameter]
        public SurveyDesigner Designer { get; set; }

        /// <summary>
        /// Reads through Question on every access, so it always reflects the question's current
        /// Configuration object.
        /// </summary>
        public SurveyQuestionConfiguration Configuration => Question.Configuration;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // && binds tighter than ||, so this reads as SupportsScoring || (SupportsAutoFill &&
            // !SupportsScoringSummary). For example, with SupportsScoring false, SupportsAutoFill
            // true and SupportsScoringSummary true, the condition is false and the component
            // renders nothing.
            if (!(Question.SupportsScoring || Question.SupportsAutoFill && !Question.SupportsScoringSummary))
            {
                return;
            }

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "card");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "card-header bg-transparent header-elements-inline");
            builder.OpenElement(4, "a");
            // Creating the callback with this as receiver makes Blazor re-render this component
            // after ToggleCollapsed runs, so the new icon and body class appear without an
            // explicit StateHasChanged.
            builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleCollapsed));
            builder.OpenElement(6, "h6");
            builder.AddAttribute(7, "class", "card-title font-weight-semibold");
            builder.AddMarkupContent(8, "<i class=\"fas fa-tally mr-1\"></i> ");
            builder.AddContent(9, T["ScoringLabel|Scoring"].Value);
            builder.OpenElement(10, "i");
            // Shows a plus icon while collapsed and a minus icon while expanded.
            builder.AddAttribute(11, "class", "fas fa-" + (_collapsed ? "plus" : "minus") + " float-right");
            builder.AddAttribute(12, "style", "margin-top: 6px;margin-bottom: 0;margin-right: 16px;");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(13, "div");
            // Collapsed gives "card-body collapse", which the CSS framework hides. Expanded leaves
            // "card-body " with a trailing space and the body visible.
            builder.AddAttribute(14, "class", "card-body " + (_collapsed ? "collapse" : ""));

            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "form-group row");
            builder.OpenElement(17, "label");
            builder.AddAttribute(18, "class", "col-form-label col-lg-3");
            builder.AddContent(19, T["QuestionScoringEnabledLabel|Enable Scoring:"].Value);
            builder.CloseElement();
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "col-lg-9");
            // The helper opens a region at sequence 22, so its internal sequence numbers restart
            // at 0 and cannot clash with the literals used here.
            AddScoringSwitch(builder, 22);
            builder.CloseElement();
            builder.CloseElement();

            // The range and the three number rows appear only for scoring-capable questions. The
            // auto-fill-only case reaches here with just the enable switch.
            if (Question.SupportsScoring)
            {
                builder.OpenElement(23, "div");
                builder.AddAttribute(24, "class", "form-group row");
                builder.OpenElement(25, "label");
                builder.AddAttribute(26, "class", "col-form-label col-lg-4");
                builder.AddContent(27, T["QuestionVisibleScoreMinLabel|Visible if score between:"].Value);
                builder.CloseElement();
                builder.OpenElement(28, "div");
                builder.AddAttribute(29, "class", "col-lg-3");
                // Passes the current value for display, a setter that writes the edit back into
                // Configuration, and an expression InputNumber uses to identify the field for
                // validation.
                AddNumberInput(builder, 30, Question.Configuration.VisibleScoreMin,
                    value => Question.Configuration.VisibleScoreMin = value,
                    () => Question.Configuration.VisibleScoreMin);
                builder.CloseElement();
                builder.OpenElement(31, "label");
                builder.AddAttribute(32, "class", "col-form-label");
                builder.AddContent(33, T["QuestionVisibleScoreMaxLabel|and:"].Value);
                builder.CloseElement();
                builder.OpenElement(34, "div");
                builder.AddAttribute(35, "class", "col-lg-3");
                AddNumberInput(builder, 36, Question.Configuration.VisibleScoreMax,
                    value => Question.Configuration.VisibleScoreMax = value,
                    () => Question.Configuration.VisibleScoreMax);
                builder.CloseElement();
                builder.CloseElement();

                // Each row gets its own outer sequence (37, 38, 39) and a region. Adding or
                // removing rows therefore keeps the other rows' sequence numbers stable for
                // diffing.
                AddNumberRow(builder, 37, T["QuestionScoringWeightLabel|Scoring Weight:"].Value, Question.ScoringWeight,
                    value => Question.ScoringWeight = value,
                    () => Question.ScoringWeight);
                AddNumberRow(builder, 38, T["QuestionScoringMaxValueLabel|Max Scoring Value:"].Value, Question.ScoringMaxValue,
                    value => Question.ScoringMaxValue = value,
                    () => Question.ScoringMaxValue);
                AddNumberRow(builder, 39, T["QuestionScoringIgnoreValueLabel|Ignore scoring if value is:"].Value, Question.ScoringIgnoreValue,
                    value => Question.ScoringIgnoreValue = value,
                    () => Question.ScoringIgnoreValue);
            }

            if (Question.SupportsScoringSummary)
            {
                builder.OpenElement(40, "div");
                builder.AddAttribute(41, "class", "form-group row");
                builder.OpenElement(42, "label");
                builder.AddAttribute(43, "class", "col-form-label col-lg-4");
                builder.AddContent(44, T["QuestionShowScoringSummaryLabel|Show Scoring Summary:"].Value);
                builder.CloseElement();
                builder.OpenElement(45, "div");
                builder.AddAttribute(46, "class", "col-lg-8");
                // Same switch helper as the enable row, opened under its own sequence 47.
                AddScoringSwitch(builder, 47);
                builder.CloseElement();
                builder.CloseElement();
            }

            // Closes the card body opened at sequence 13, then the outer card opened at sequence
            // 0.
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Only flips the shared static flag. The re-render comes from the EventCallback created in
        /// BuildRenderTree.
        /// </summary>
        private void ToggleCollapsed()
        {
            _collapsed = !_collapsed;
        }

        private void AddScoringSwitch(RenderTreeBuilder builder, int sequence)
        {
            // The region isolates the 0–9 numbering below, which is what lets this helper be
            // called from more than one place in the tree.
            builder.OpenRegion(sequence);
            builder.OpenComponent<InputSwitch>(0);
            builder.AddAttribute(1, "OnText", T["On"].Value);
            builder.AddAttribute(2, "OffText", T["Off"].Value);
            builder.AddAttribute(3, "OnColor", "success");
            builder.AddAttribute(4, "OffColor", "danger");
            builder.AddAttribute(5, "LabelWidth", 90);
            builder.AddAttribute(6, "HandleWidth", 90);
            builder.AddAttribute(7, "Value", Question.ScoringEnabled);
            // Writes the switch's new value straight into Question.ScoringEnabled. Because the
            // callback is tied to this, the component re-renders afterwards.
            builder.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => Question.ScoringEnabled = value));
            builder.AddAttribute(9, "ValueExpression", (Expression<Func<bool>>)(() => Question.ScoringEnabled));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// TValue is inferred from the question property passed in. The row is a label in a
        /// four-column cell and the input in an eight-column cell, inside a region at the caller's
        /// sequence.
        /// </summary>
        private void AddNumberRow<TValue>(RenderTreeBuilder builder, int sequence, string label, TValue value,
            Action<TValue> setValue, Expression<Func<TValue>> valueExpression)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "form-group row");
            builder.OpenElement(2, "label");
            builder.AddAttribute(3, "class", "col-form-label col-lg-4");
            builder.AddContent(4, label);
            builder.CloseElement();
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "col-lg-8");
            // Nested AddNumberInput opens a second region, so its own 0–5 numbering is separate
            // from this row's 0–6.
            AddNumberInput(builder, 7, value, setValue, valueExpression);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void AddNumberInput<TValue>(RenderTreeBuilder builder, int sequence, TValue value,
            Action<TValue> setValue, Expression<Func<TValue>> valueExpression)
        {
            builder.OpenRegion(sequence);
            // InputNumber<TValue> accepts only numeric types and their nullable forms. Each
            // property bound through this helper must therefore be one of those.
            builder.OpenComponent<InputNumber<TValue>>(0);
            builder.AddAttribute(1, "type", "text");
            builder.AddAttribute(2, "class", "form-control");
            builder.AddAttribute(3, "Value", value);
            // Wraps the plain setter in an EventCallback tied to this, so every numeric edit
            // triggers a re-render of this component.
            builder.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<TValue>(this, setValue));
            builder.AddAttribute(5, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseRegion();
        }
    }
}
