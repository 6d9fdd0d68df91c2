/*
 * Renders a modal showing a survey item's approval history as a paged grid, with a filter button
 * that switches answer comments on or off. OnParametersSetAsync builds a
 * GetSurveyAuthorisationTrail query from Id when isFirstRender is set. The render tree passes that
 * query to the grid and keeps a reference to the grid. ToggleCommentFilter flips the query's flag
 * and asks that grid reference to reload. The footer button closes the modal by cancelling the
 * cascaded ModalInstance.
 */
#pragma warning disable 1591

namespace Velvobex.Portal.Blazor.Modals.Administration.Surveys
{
    using System;
    using System.Linq.Expressions;
    using System.Net.Http;
    using System.Threading.Tasks;
    using Microsoft.Extensions.Localization;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Forms;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Routing;
    using Microsoft.AspNetCore.Components.Web;
    using Velvobex.Portal.Blazor;
    using Velvobex.Portal.Blazor.Shared.Infrastructure;
    using Velvobex.Portal.Blazor.Shared.Components;
    using Velvobex.Portal.Blazor.Shared.Components.Administration;
    using Velvobex.Portal.Blazor.Shared.Components.Buttons;
    using Velvobex.Portal.Blazor.Shared.Components.Grids;
    using Velvobex.Portal.Blazor.Shared.Components.Grids.Columns;
    using Velvobex.Portal.Blazor.Shared.Components.Modal;
    using ServiceStack.Blazor;
    using Velvobex.Portal.ServiceModel;
    using Velvobex.Portal.ServiceModel.Types;
    using Velvobex.Portal.ServiceModel.Domain.Survey.Queries;
    using Velvobex.Portal.ServiceModel.Domain.Survey.Models;

    [Modal("SurveyAuthorisationTrails", ModalSize.ExtraLarge)]
    public class SurveyAuthorisationTrailModal : VelvobexComponentBase
    {
        /// <summary>
        /// Supplied by the enclosing modal host; the footer's Close button uses it to dismiss the
        /// dialog.
        /// </summary>
        [CascadingParameter]
        private ModalInstance ModalInstance { get; set; }

        [Parameter]
        public string Id { get; set; }

        private QueryGrid<SurveyAuthorisationTrailModel> _queryGrid;
        /// <summary>
        /// Built once in OnParametersSetAsync, handed to the grid as its Query, and mutated by
        /// ToggleCommentFilter before each reload.
        /// </summary>
        private GetSurveyAuthorisationTrail _query;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed per call site so Blazor's diff can match frames between
            // renders; when editing, keep each number unique and stable rather than renumbering by
            // position.
            builder.OpenComponent<ModalComponent>(0);

            builder.AddAttribute(1, "Header", (RenderFragment)(header =>
            {
                header.OpenElement(2, "h5");
                header.AddAttribute(3, "class", "modal-title");
                header.AddContent(4, (string)T["SurveyAuthorisationTrailsLabel|Survey Approval History"]);
                header.CloseElement();
            }));

            builder.AddAttribute(5, "Body", (RenderFragment)(body =>
            {
                body.OpenComponent<Block>(6);
                body.AddAttribute(7, "ShowOnLoad", false);
                // Stores the rendered Block in the inherited Block property; ShowOnLoad false
                // keeps it hidden until shown elsewhere.
                body.AddComponentReferenceCapture(8, value => Block = (Block)value);
                body.CloseComponent();

                body.OpenComponent<QueryGrid<SurveyAuthorisationTrailModel>>(10);
                body.AddAttribute(11, "Query", (object)_query);
                body.AddAttribute(12, "PageSize", (object)10);
                body.AddAttribute(13, "DefaultPageSize", (object)10);
                body.AddAttribute(14, "DefaultSort", "-Created");
                body.AddAttribute(15, "DefaultGridView", true);
                body.AddAttribute(16, "Filter", (RenderFragment<FilterContext<SurveyAuthorisationTrailModel>>)(context => filter =>
                {
                    filter.OpenElement(17, "div");
                    filter.AddAttribute(18, "class", "navbar-nav");
                    filter.OpenElement(19, "div");
                    filter.AddAttribute(20, "class", "nav-item m-1");
                    filter.OpenElement(21, "div");
                    filter.AddAttribute(22, "class", "form-check form-check-inline form-check-light");

                    filter.OpenComponent<FilterButton>(23);
                    filter.AddAttribute(24, "Colour", "primary");
                    // The button's active class follows the current flag, so after a toggle and
                    // re-render it appears pressed exactly when comments are included.
                    filter.AddAttribute(25, "CustomClass", _query.IncludeAnswerComments ? "active" : string.Empty);
                    // Creating the callback with this as receiver makes Blazor re-render this
                    // component after ToggleCommentFilter finishes, which refreshes both the
                    // active class and the label.
                    filter.AddAttribute(26, "OnClick", EventCallback.Factory.Create(this, new Func<Task>(ToggleCommentFilter)));
                    filter.AddAttribute(27, "ChildContent", (RenderFragment)(content =>
                    {
                        // The label names the action the next click will perform: with comments
                        // included it offers to hide them, otherwise to show them.
                        content.AddContent(28, _query.IncludeAnswerComments
                            ? (string)T["HideAnswerCommentsFilterLabel|Hide Answer Comments"]
                            : (string)T["ShowAnswerCommentsFilterLabel|Show Answer Comments"]);
                    }));
                    filter.CloseComponent();

                    filter.CloseElement();
                    filter.CloseElement();
                    filter.CloseElement();
                }));
                body.AddAttribute(29, "Columns", (RenderFragment)(columns =>
                {
                    columns.OpenComponent<PropertyColumn<SurveyAuthorisationTrailModel, string>>(30);
                    columns.AddAttribute(31, "Property", (Expression<Func<SurveyAuthorisationTrailModel, string>>)(item => item.Description));
                    columns.AddAttribute(32, "Size", (object)11);
                    columns.CloseComponent();

                    columns.OpenComponent<PropertyColumn<SurveyAuthorisationTrailModel, DateTime>>(34);
                    columns.AddAttribute(35, "Property", (Expression<Func<SurveyAuthorisationTrailModel, DateTime>>)(item => item.Date.DateTime));
                    columns.AddAttribute(36, "Size", (object)3);
                    columns.CloseComponent();
                }));
                // The grid reference is only set once the body has rendered; ToggleCommentFilter
                // relies on it. The button that calls it lives inside this grid's filter, so it is
                // set by the time that button can be clicked.
                body.AddComponentReferenceCapture(37, value => _queryGrid = (QueryGrid<SurveyAuthorisationTrailModel>)value);
                body.CloseComponent();
            }));

            builder.AddAttribute(38, "Footer", (RenderFragment)(footer =>
            {
                footer.OpenElement(39, "button");
                footer.AddAttribute(40, "type", "button");
                footer.AddAttribute(41, "class", "btn btn-danger text-white");
                // Cancelling rather than closing with a result tells the caller that nothing was
                // chosen.
                footer.AddAttribute(42, "onclick", (Func<Task>)(() => ModalInstance.CancelAsync()));
                footer.AddContent(43, (string)T["Global_Close|Close"]);
                footer.CloseElement();
            }));

            builder.CloseComponent();
        }

        protected override Task OnParametersSetAsync() {
            // Building the query only on first render keeps later parameter updates from resetting
            // a toggled IncludeAnswerComments; it also means a later change to Id does not reach
            // the query.
            if(isFirstRender)
            {
                _query = new GetSurveyAuthorisationTrail
                {
                    ItemId = Id,
                    IncludeAnswerComments = false
                };
            }

            return base.OnParametersSetAsync();
        }

        /// <summary>
        /// The flag must flip before the reload so the grid fetches with the new value. For
        /// example, a first click sets IncludeAnswerComments from false to true, then Reload asks
        /// for the trail with answer comments.
        /// </summary>
        private async Task ToggleCommentFilter()
        {
            _query.IncludeAnswerComments = !_query.IncludeAnswerComments;
            await _queryGrid.Reload();
        }
    }
}
