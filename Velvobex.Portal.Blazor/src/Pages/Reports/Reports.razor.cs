/*
 * Lists the reports and dashboards a signed-in user can open, as a grid of cards with a search box
 * and toggle filters, and hosts a page that shows one report. The Reports component keeps every
 * active filter in the shared parms collection. The search submit and each filter button edit one
 * key there and then call RefreshResults, which sends _query with parms through Client and stores
 * the reply in _reports for the next render. Rendering is built by hand with RenderTreeBuilder,
 * and clicking a card navigates to a report or dashboard route chosen by the item's type.
 * ReportViewerPage only wraps a ReportViewer, passing its Id through as ReportId.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Domain.Resources.Models;
using Velvobex.Portal.ServiceModel.Domain.Resources.Queries;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;
using RouteAttribute = Microsoft.AspNetCore.Components.RouteAttribute;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Velvobex.Portal.Blazor.Pages.Reports
{
    [Route("/Reports")]
    [Authorize]
    public class Reports : VelvobexPageBase
    {
        /// <summary>
        /// Loading overlay, captured from the rendered Block component; it stays null until the
        /// first render, so every call on it uses ?. instead.
        /// </summary>
        private Block _block;

        /// <summary>
        /// Request object sent on every refresh and also used as the EditForm model; none of its
        /// properties are set here, because filters travel in parms.
        /// </summary>
        private readonly GetReportsAndDashboardsView _query = new();

        /// <summary>
        /// Bound to the search box as the user types, but it only reaches parms when the form is
        /// submitted.
        /// </summary>
        private string _search;

        #region Fields

        /// <summary>
        /// Query values sent with _query. The keys used are NameContains, TypeIn and
        /// SystemResourceFilter; the two filter keys hold comma-joined lists such as
        /// "report,dashboard".
        /// </summary>
        private NameValueCollection parms = new();

        private QueryList<ResourceModel> _reports;
        #endregion

        #region Initialization

        /// <summary>
        /// Runs before the first render and again whenever parameters change, so the list loads at
        /// least once without user input; on the first pass _block is still null, so no overlay
        /// shows then.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();

            await OnSearch(false);
        }
        #endregion

        #region Event Actions

        private async Task OnSearch(bool stateChanged = true)
        {
            // NameValueCollection.Add appends to an existing key, giving "old,new", so the old
            // term is removed first; a blank or whitespace search therefore clears the name filter
            // altogether.
            if (parms["NameContains"] != null)
                parms.Remove("NameContains");
            if (!string.IsNullOrWhiteSpace(_search)) parms.Add("NameContains", _search);
            await RefreshResults();
        }

        private Task OnShowReport(ResourceModel model)
        {
            // Any type other than exactly "report", compared case-sensitively, goes to the
            // dashboard route.
            if(model.Type=="report")
                Navigation.NavigateTo($"Reports/{model.Id}");
            else
                Navigation.NavigateTo($"Dashboards/{model.Id}");
            return Task.CompletedTask;
        }

        bool _reportFilter = false;
        bool _dashboardFilter = false;
        /// <summary>
        /// Toggles one type in the TypeIn list. Example: with TypeIn "report", clicking "dashboard"
        /// gives "report,dashboard"; clicking "report" then leaves "dashboard"; clicking
        /// "dashboard" empties the list, so the key is removed and no type filter is sent.
        /// </summary>
        private async Task OnClickTypeFilter(string type)
        {
            var types = parms["TypeIn"] != null ? parms["TypeIn"].Split(',').ToList() : new List<string>();
            if (types.Contains(type))
                types.Remove(type);
            else
                types.Add(type);

            // The indexer setter replaces the whole value, unlike Add, so the rebuilt list is
            // stored exactly as joined.
            if (types.Count > 0)
                parms["TypeIn"] = string.Join(",", types);
            else
                parms.Remove("TypeIn");

            await RefreshResults();
        }
        /// <summary>
        /// Same toggle as OnClickTypeFilter, but for the SystemResourceFilter key, whose items are
        /// SystemResourceFlag member names produced by ToString in BuildSearchForm.
        /// </summary>
        private async Task OnClickSystemResourceFilter(string systemResource)
        {
            var types = parms["SystemResourceFilter"] != null ? parms["SystemResourceFilter"].Split(',').ToList() : new List<string>();
            if (types.Contains(systemResource))
                types.Remove(systemResource);
            else
                types.Add(systemResource);

            if (types.Count > 0)
                parms["SystemResourceFilter"] = string.Join(",", types);
            else
                parms.Remove("SystemResourceFilter");

            await RefreshResults();
        }
        #endregion

        /// <summary>
        /// Shared by every search and filter action. The finally block hides the overlay even when
        /// the request throws; the exception still propagates, so _reports keeps its old value and
        /// StateHasChanged is skipped.
        /// </summary>
        private async Task RefreshResults(bool stateChanged = true)
        {
            try
            {
                _block?.Show();
                _reports = await Client.GetAsync<QueryList<ResourceModel>>(_query, parms);
            }
            finally
            {
                _block?.Hide();
            }

            if (stateChanged) StateHasChanged();
        }

        #region Render

        /// <summary>
        /// Substring test on the comma-joined value, so it is true when value appears anywhere in
        /// the stored text; for example, TypeIn "report,dashboard" makes both type buttons active.
        /// </summary>
        private bool IsFilterActive(string key, string value)
            => parms[key] != null && parms[key].Contains(value);

        /// <summary>
        /// Sequence numbers are fixed per source position so Blazor can diff renders. Numbers 14 to
        /// 67 belong to BuildSearchForm, which is why this method jumps from 13 to 68, and inside
        /// the loop the same numbers repeat for every card.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "content");

            builder.OpenComponent<Block>(2);
            builder.AddComponentReferenceCapture(3, value => _block = (Block)value);
            builder.CloseComponent();

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "card mb-3");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "card-body");
            builder.AddMarkupContent(9, "<h5 class=\"mb-3\">Reports</h5>");

            builder.OpenComponent<EditForm>(10);
            builder.AddAttribute(11, "Model", _query);
            builder.AddAttribute(12, "OnSubmit", EventCallback.Factory.Create<EditContext>(this, () => OnSearch(true)));
            // The EditContext argument is ignored; the lambda returns the BuildSearchForm method
            // as the form's content, so each render redraws it with the current _search and filter
            // state.
            builder.AddAttribute(13, "ChildContent", (RenderFragment<EditContext>)(context => BuildSearchForm));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(68, "div");
            builder.AddAttribute(69, "class", "card card-body");
            builder.OpenElement(70, "span");
            builder.AddAttribute(71, "class", "text-muted font-size-sm");
            // Before the first reply arrives _reports is null and the loading text shows; a Total
            // of zero shows the empty text; otherwise Total fills the {0} placeholder, so 12 gives
            // "Showing 12 reports." with the shown text.
            builder.AddContent(72, _reports == null
                ? (string)T["LoadingMessage|Loading"]
                : _reports.Total == 0
                    ? (string)T["NoResultMessage|No Reports"]
                    : string.Format((string)T["ShowingMessage|Showing {0} reports."], _reports.Total));
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(74, "div");
            builder.AddAttribute(75, "class", "row");
            // Cards are drawn only after a reply; until then the row stays empty.
            if (_reports != null)
            {
                foreach (var report in _reports.Results)
                {
                    builder.OpenElement(76, "div");
                    builder.AddAttribute(77, "class", "col-xl-2 col-lg-3 col-sm-6");
                    builder.OpenElement(78, "div");
                    builder.AddAttribute(79, "class", "card card-body");
                    builder.AddAttribute(80, "style", "height: 175px;");
                    builder.OpenElement(81, "div");
                    builder.AddAttribute(82, "class", "text-center");

                    // Font Awesome is used when there is no icon or it is not an IcoMoon icon.
                    // With no icon, or no Config, the class becomes "far fa-4x fa-file mb-3".
                    if (report.Config?.Icon == null || !report.Config.IsIcoMoon)
                    {
                        builder.OpenElement(83, "i");
                        builder.AddAttribute(84, "class", "far fa-4x fa-" + (report.Config?.Icon ?? "file") + " mb-3");
                        builder.CloseElement();
                    }
                    else
                    {
                        builder.OpenElement(85, "span");
                        builder.AddAttribute(86, "class", "icomoon large icon-make-group");
                        // IcoMoon glyphs are drawn as a character returned by GetUnicodeIcon
                        // inside the span, not through a class name as the Font Awesome branch
                        // does.
                        builder.AddContent(87, report.Config.GetUnicodeIcon());
                        builder.CloseElement();
                    }

                    builder.OpenElement(88, "button");
                    builder.AddAttribute(89, "type", "button");
                    builder.AddAttribute(90, "class", "btn btn-light w-100");
                    builder.AddAttribute(91, "style", "height: 65px;");
                    // The foreach variable is a fresh variable on each iteration, so each button's
                    // lambda opens its own report rather than the last one.
                    builder.AddAttribute(92, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnShowReport(report)));
                    builder.OpenElement(93, "h6");
                    // The title attribute carries the full name, because text-truncate can cut it
                    // off on screen.
                    builder.AddAttribute(94, "title", report.Name);
                    builder.AddAttribute(95, "class", "m-0 font-weight-semibold text-truncate");
                    builder.AddContent(96, report.Name);
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Builds the search row: a text box and submit button on the left, and on the right two
        /// type toggles followed by one toggle per SystemResourceFlag value. Each button gets
        /// "active" from IsFilterActive, so highlighting follows parms on every render rather than
        /// the click alone.
        /// </summary>
        private void BuildSearchForm(RenderTreeBuilder builder)
        {
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "row");

            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "col-8");
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "input-group mb-3");
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "form-group-feedback form-group-feedback-left");
            builder.OpenComponent<InputText>(22);
            builder.AddAttribute(23, "class", "form-control form-control-lg alpha-grey");
            builder.AddAttribute(24, "placeholder", "Search");
            // Manual two-way binding: ValueChanged only stores the text in _search, and InputText
            // needs ValueExpression to identify the bound field within the EditContext.
            builder.AddAttribute(25, "Value", _search);
            builder.AddAttribute(26, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _search = value));
            builder.AddAttribute(27, "ValueExpression", (Expression<Func<string>>)(() => _search));
            builder.CloseComponent();
            builder.AddMarkupContent(29, "<div class=\"form-control-feedback form-control-feedback-lg\"><i class=\"fas fa-search text-muted\"></i></div>");
            builder.CloseElement();
            // This submit button fires the EditForm OnSubmit, the only path that moves _search
            // into parms.
            builder.AddMarkupContent(31, "<div class=\"input-group-append\"><button type=\"submit\" class=\"btn btn-primary btn-lg\">Search</button></div>");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "col-4");
            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "row");

            builder.OpenElement(37, "div");
            builder.AddAttribute(38, "class", "navbar-nav m-1 w-auto ml-3");
            builder.OpenElement(39, "div");
            builder.AddAttribute(40, "class", "form-check form-check-inline form-check-light mb-0");
            builder.OpenElement(41, "button");
            builder.AddAttribute(42, "type", "button");
            builder.AddAttribute(43, "class", "btn btn-outline bg-purple text-purple " + (IsFilterActive("TypeIn", "report") ? "active" : ""));
            builder.AddAttribute(44, "data-toggle", "button");
            builder.AddAttribute(45, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClickTypeFilter("report")));
            builder.AddContent(46, (string)T["ReportToggle|Report"]);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(48, "div");
            builder.AddAttribute(49, "class", "navbar-nav m-1 w-auto");
            builder.OpenElement(50, "div");
            builder.AddAttribute(51, "class", "form-check form-check-inline form-check-light mb-0");
            builder.OpenElement(52, "button");
            builder.AddAttribute(53, "type", "button");
            builder.AddAttribute(54, "class", "btn btn-outline bg-pink text-pink " + (IsFilterActive("TypeIn", "dashboard") ? "active" : ""));
            builder.AddAttribute(55, "data-toggle", "button");
            builder.AddAttribute(56, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClickTypeFilter("dashboard")));
            builder.AddContent(57, (string)T["DashboardToggle|Dashboard"]);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // One button per enum value, in the order Enum.GetValues returns them; the stored
            // filter value is the member name, while the label uses its description.
            foreach (var filter in Enum.GetValues(typeof(SystemResourceFlag)).Cast<SystemResourceFlag>().ToList())
            {
                var color = GetHtmlColor<SystemResourceFlag>(filter);
                var description = filter.ToDescription();

                builder.OpenElement(58, "div");
                builder.AddAttribute(59, "class", "navbar-nav m-1 w-auto");
                builder.OpenElement(60, "div");
                builder.AddAttribute(61, "class", "form-check form-check-inline form-check-light mb-0");
                builder.OpenElement(62, "button");
                builder.AddAttribute(63, "type", "button");
                builder.AddAttribute(64, "class", "btn btn-outline bg-" + color + " text-" + color + " " + (IsFilterActive("SystemResourceFilter", filter.ToString()) ? "active" : ""));
                builder.AddAttribute(65, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClickSystemResourceFilter(filter.ToString())));
                // The localizer key is built from the description text, so changing a description
                // also changes the key looked up.
                builder.AddContent(66, (string)T["SystemResource" + description + "|" + description]);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        #endregion
    }

    /// <summary>
    /// Shows one report by passing its Id parameter on to ReportViewer as ReportId, inside a
    /// container that fills the available width and height.
    /// </summary>
    [Authorize]
    public class ReportViewerPage : VelvobexComponentBase
    {
        [Parameter]
        public string Id { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "content pb-0");
            builder.OpenComponent<ReportViewer>(2);
            builder.AddAttribute(3, "CssClass", "w-100 h-100");
            builder.AddAttribute(4, "ReportId", Id);
            builder.CloseComponent();
            builder.CloseElement();
        }
    }
}
