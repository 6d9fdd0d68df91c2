/*
 * Lists billing configurations in a QueryGrid that runs the GetBillingConfigurations query, sorted
 * by Name, 50 rows per page. BuildRenderTree defines four templates: a filter bar, a sortable
 * header, an empty-result cell and a per-row layout. It hands them to the grid and keeps a
 * reference to the grid instance. Clicking a row opens BillingConfigurationModal for that model,
 * and the grid reloads unless the dialog was cancelled. New parameters reset the grid once the
 * reference exists. OnInitializedAsync fills a set of date-range presets.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Velvobex.Portal.Blazor.Modals.Billing;
using Velvobex.Portal.Blazor.Shared.Components.Displays;
using Velvobex.Portal.Blazor.Shared.Components.Grids;
using Velvobex.Portal.Blazor.Shared.Components.Inputs;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain.Billing.Models;
using Velvobex.Portal.ServiceModel.Domain.Billing.Queries;
using Velvobex.Portal.ServiceModel.Infrastructure;

namespace Velvobex.Portal.Blazor.Components.Billing
{
    /// <summary>
    /// Only users in the "Self Service Work Orders" role are authorized for this component.
    /// </summary>
    [Authorize(Roles = "Self Service Work Orders")]
    public class BillingConfigurationComponent : VelvobexComponentBase
    {
         /// <summary>
         /// Filled by the reference capture in BuildRenderTree, so it stays null until the grid has
         /// rendered once.
         /// </summary>
         QueryGrid<BillingConfigurationModel> queryGrid;

        [Inject] private JsonHttpClient Client { get; set; }
        [Inject] private IJSRuntime JSRuntime { get; set; }
        [Inject] private NavigationManager NavigationManager { get; set; }

        /// <summary>
        /// Holds the preset ranges added in OnInitializedAsync.
        /// </summary>
        private InputDateRangeOptions queryDateRangePickerOptions = new InputDateRangeOptions();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The fragments continue the outer builder's sequence numbers, so each source location
            // keeps one stable number that Blazor uses to match frames between renders; f indexes
            // the grid's filter entries by name.
            RenderFragment<FilterContext<BillingConfigurationModel>> filter = f => filterBuilder =>
            {
                filterBuilder.OpenElement(6, "ul");
                filterBuilder.AddAttribute(7, "class", "navbar-nav");
                filterBuilder.OpenElement(8, "li");
                filterBuilder.AddAttribute(9, "class", "nav-item mr-3 mt-1");
                filterBuilder.OpenElement(10, "div");
                filterBuilder.AddAttribute(11, "class", "form-check form-check-inline form-check-light mb-0 form-group-feedback form-group-feedback-left ");
                filterBuilder.OpenElement(12, "input");
                filterBuilder.AddAttribute(13, "type", "search");
                filterBuilder.AddAttribute(14, "class", "form-control wmin-xl-200");
                filterBuilder.AddAttribute(15, "placeholder", "Type to filter...");
                // This and the next two calls hand-code two-way binding: the input shows the
                // current NameContains filter, each keystroke writes back to it, and
                // SetUpdatesAttributeName tells the renderer that the event already updates the
                // value attribute, so the renderer does not overwrite the user's input.
                filterBuilder.AddAttribute(16, "value", BindConverter.FormatValue(f["NameContains"].Filter));
                filterBuilder.AddAttribute(17, "oninput", EventCallback.Factory.CreateBinder(this, (string value) => f["NameContains"].Filter = value, f["NameContains"].Filter));
                filterBuilder.SetUpdatesAttributeName("value");
                filterBuilder.CloseElement();
                filterBuilder.AddMarkupContent(18, "\r\n                    ");
                filterBuilder.AddMarkupContent(19, "<div class=\"form-control-feedback\"><i class=\"far fa-search text-muted font-size-base\"></i></div>");
                filterBuilder.CloseElement();
                filterBuilder.CloseElement();
                filterBuilder.AddMarkupContent(20, "\r\n            <ul class=\"navbar-nav ml-md-auto\"></ul>");
                filterBuilder.CloseElement();
                filterBuilder.AddMarkupContent(21, "\r\n        ");
                filterBuilder.OpenElement(22, "ul");
                filterBuilder.AddAttribute(23, "class", "navbar-nav ml-md-auto");
                filterBuilder.OpenElement(24, "div");
                filterBuilder.AddAttribute(25, "class", "form-check form-check-inline form-check-light mb-0");
                filterBuilder.OpenElement(26, "button");
                filterBuilder.AddAttribute(27, "type", "button");
                filterBuilder.AddAttribute(28, "class", "btn btn-outline-primary border-transparent");
                filterBuilder.AddAttribute(29, "data-toggle", "button");
                // Each click calls ToggleFilter on the StatusFilter entry with "Deleted";
                // data-toggle="button" lets Bootstrap show the pressed state on the client.
                filterBuilder.AddAttribute(30, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => f["StatusFilter"].ToggleFilter("Deleted", true)));
                filterBuilder.AddContent(31, "Deleted");
                filterBuilder.CloseElement();
                filterBuilder.CloseElement();
                filterBuilder.CloseElement();
            };

            // Name, StartDate, IndustryClassification and PaymentMethod get their class and click
            // handler from the header context for sorting; Status, Project Name and Contact are
            // static markup.
            RenderFragment<HeaderContext<BillingConfigurationModel>> header = h => headerBuilder =>
            {
                headerBuilder.OpenElement(33, "tr");
                headerBuilder.AddMarkupContent(34, "<th class=\"cw-2\">Status</th>\r\n            ");
                headerBuilder.OpenElement(35, "th");
                headerBuilder.AddAttribute(36, "class", "cw-6 " + h["Name"].Class);
                headerBuilder.AddAttribute(37, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, h["Name"].OnClick));
                headerBuilder.AddContent(38, "Name");
                headerBuilder.CloseElement();
                headerBuilder.AddMarkupContent(39, "\r\n            ");
                headerBuilder.OpenElement(40, "th");
                headerBuilder.AddAttribute(41, "class", "cw-3 " + h["StartDate"].Class);
                headerBuilder.AddAttribute(42, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, h["StartDate"].OnClick));
                headerBuilder.AddContent(43, "Start Date");
                headerBuilder.CloseElement();
                headerBuilder.AddMarkupContent(44, "\r\n            ");
                headerBuilder.AddMarkupContent(45, "<th class=\"cw-6\">Project Name</th>\r\n            ");
                headerBuilder.OpenElement(46, "th");
                headerBuilder.AddAttribute(47, "class", "cw-6 " + h["IndustryClassification"].Class);
                headerBuilder.AddAttribute(48, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, h["IndustryClassification"].OnClick));
                headerBuilder.AddContent(49, "Industry Classification");
                headerBuilder.CloseElement();
                headerBuilder.AddMarkupContent(50, "\r\n            ");
                headerBuilder.AddMarkupContent(51, "<th class=\"cw-6\">Contact</th>\r\n            ");
                headerBuilder.OpenElement(52, "th");
                headerBuilder.AddAttribute(53, "class", "cw-4 " + h["PaymentMethod"].Class);
                headerBuilder.AddAttribute(54, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, h["PaymentMethod"].OnClick));
                headerBuilder.AddContent(55, "Payment Method");
                headerBuilder.CloseElement();
                headerBuilder.CloseElement();
            };

            // The grid renders this cell in place of rows when the query returns nothing.
            RenderFragment noRows = noRowsBuilder =>
                noRowsBuilder.AddMarkupContent(57, "<td class=\"d-inline-block col-12\">No Data Found</td>");

            RenderFragment<BillingConfigurationModel> row = context => rowBuilder =>
            {
                rowBuilder.OpenElement(59, "tr");
                rowBuilder.AddAttribute(60, "style", "cursor: pointer");
                // Each row's click handler captures that row's own model for Show.
                rowBuilder.AddAttribute(61, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Show(context)));
                rowBuilder.OpenElement(62, "td");
                rowBuilder.AddAttribute(63, "class", "cw-2");
                rowBuilder.OpenComponent<StatusBadge>(64);
                rowBuilder.AddAttribute(65, "Color", "info");
                // Any value in the nullable Deleted field marks the row as deleted, whatever that
                // value is.
                rowBuilder.AddAttribute(66, "ChildContent", (RenderFragment) (badge => badge.AddContent(67, context.Deleted.HasValue ? "Deleted" : "Active")));
                rowBuilder.CloseComponent();
                rowBuilder.CloseElement();
                rowBuilder.AddMarkupContent(68, "\r\n            ");
                rowBuilder.OpenElement(69, "td");
                rowBuilder.AddAttribute(70, "class", "cw-6 text-truncate");
                rowBuilder.AddContent(71, context.Name);
                rowBuilder.CloseElement();
                rowBuilder.AddMarkupContent(72, "\r\n            ");
                rowBuilder.OpenElement(73, "td");
                rowBuilder.AddAttribute(74, "class", "cw-3");
                // A row without a StartDate shows an empty cell.
                rowBuilder.AddContent(75, context.StartDate?.ToString("d"));
                rowBuilder.CloseElement();
                rowBuilder.AddMarkupContent(76, "\r\n            ");
                rowBuilder.OpenElement(77, "td");
                rowBuilder.AddAttribute(78, "class", "cw-6 text-truncate");
                // A configuration without a project shows an empty cell, and Contact below is
                // handled the same way.
                rowBuilder.AddContent(79, context.Project != null ? context.Project.Name : "");
                rowBuilder.CloseElement();
                rowBuilder.AddMarkupContent(80, "\r\n            ");
                rowBuilder.OpenElement(81, "td");
                rowBuilder.AddAttribute(82, "class", "cw-6 text-truncate");
                rowBuilder.AddContent(83, context.IndustryClassification);
                rowBuilder.CloseElement();
                rowBuilder.AddMarkupContent(84, "\r\n            ");
                rowBuilder.OpenElement(85, "td");
                rowBuilder.AddAttribute(86, "class", "cw-6 text-truncate");
                rowBuilder.AddContent(87, context.Contact != null ? context.Contact.OrgName : "");
                rowBuilder.CloseElement();
                rowBuilder.AddMarkupContent(88, "\r\n            ");
                rowBuilder.OpenElement(89, "td");
                rowBuilder.AddAttribute(90, "class", "cw-4 text-truncate");
                rowBuilder.AddContent(91, context.PaymentMethod);
                rowBuilder.CloseElement();
                rowBuilder.CloseElement();
            };

            // The grid receives the query as a Type, not as an instance.
            builder.OpenComponent<QueryGrid<BillingConfigurationModel>>(0);
            builder.AddAttribute(1, "Query", typeof(GetBillingConfigurations));
            builder.AddAttribute(2, "ResetFilters", EventCallback.Factory.Create<QueryGrid<BillingConfigurationModel>>(this, SetGridFilters));
            builder.AddAttribute(3, "DefaultSort", "Name");
            builder.AddAttribute(4, "DefaultPageSize", 50);
            builder.AddAttribute(5, "Filter", filter);
            builder.AddAttribute(32, "Header", header);
            builder.AddAttribute(56, "NoRows", noRows);
            builder.AddAttribute(58, "Row", row);
            // Stores the rendered grid instance so Show and OnParametersSetAsync can call Refresh
            // and Reset on it.
            builder.AddComponentReferenceCapture(92, grid => queryGrid = (QueryGrid<BillingConfigurationModel>) grid);
            builder.CloseComponent();
        }
        
        /// <summary>
        /// The presets come from the local DateTime.Today; on the 17th, going back 17 days lands on
        /// the previous month's last day, and adding one gives the 1st, which is startOfMonth.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            var startOfMonth = DateTime.Today.AddDays(-DateTime.Today.Day).AddDays(1);
            // Each range runs from midnight to the next boundary, so "Today" ends at tomorrow's
            // midnight.
            queryDateRangePickerOptions.Ranges.Add(new DateRange("Today", DateTime.Today, DateTime.Today.AddDays(1)));
            queryDateRangePickerOptions.Ranges.Add(new DateRange("Tomorrow", DateTime.Today.AddDays(1), DateTime.Today.AddDays(2)));
            // Subtracting DayOfWeek, where Sunday is 0, starts the week on Sunday; on a Wednesday
            // (3) it goes back three days and ends seven days later.
            queryDateRangePickerOptions.Ranges.Add(new DateRange("This Week", DateTime.Today.AddDays(-(int) DateTime.Today.DayOfWeek), DateTime.Today.AddDays(-(int) DateTime.Today.DayOfWeek).AddDays(7)));
            queryDateRangePickerOptions.Ranges.Add(new DateRange("This Month", startOfMonth, startOfMonth.AddMonths(1)));
        }

        /// <summary>
        /// Runs before the first render as well, when queryGrid is still null, so only later
        /// parameter changes reset the grid.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            if (queryGrid != null) await queryGrid.Reset();
        }

        private async Task SetGridFilters(QueryGrid<BillingConfigurationModel> grid)
        {
        }

        async Task Show(BillingConfigurationModel model)
        {
            // Modal comes from the base component; the anonymous object passes the clicked model
            // and marks it as an existing configuration, not a new one.
            var dialog = Modal.Show<BillingConfigurationModal>("Visitor Details", new
            {
                model = model,
                newBillingConfiguration = false
            });

            // Waits until the dialog closes, whether it is confirmed or cancelled.
            var result = await dialog.Result;

            // A confirmed dialog reloads the grid so that edits made in the modal appear in the
            // list.
            if (!result.Cancelled) await queryGrid.Refresh();
        }
    }
}
