/*
 * Shows work orders in a query grid configured from string parameters, with row actions that add
 * notes, photos or events through modals. OnInitialized turns comma-separated status names into
 * enum filters and builds the "This Month" and "This Year" date ranges. OnParametersSetAsync fills
 * in the default sort and page size, copies AllTasks onto the shared GetWorkOrders request that
 * the grid uses as its query, and refreshes the grid once a reference to it exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Velvobex.Portal.Blazor.Shared.Components.Grids;
using Velvobex.Portal.Blazor.Shared.Components.Inputs;
using Velvobex.Portal.Blazor.Shared.Components.Modals;
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Commands;
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Models;
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Queries;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types.WorkOrder;

namespace Velvobex.Portal.Blazor.Components.WorkOrder
{
    public partial class WorkOrdersComponent
    {
        [Parameter]
        public int DefaultPageSize { get; set; } = 10;

        [Parameter]
        public string StatusFilters { get; set; }

        [Parameter]
        public string DefaultSort { get; set; }

        [Parameter]
        public string AllTasks { get; set; }

        GetWorkOrders getClientRequests = new GetWorkOrders();

        [Inject] private NavigationManager NavigationManager { get; set; }

        InputDateRangeOptions queryDateRangePickerOptions = new InputDateRangeOptions();

        WorkOrderModel viewModel = new WorkOrderModel();

        List<WorkOrderStatus> statusFilters = new List<WorkOrderStatus>();

        private void OnShowTask(WorkOrderModel model)
        {
            ShowModelModal<WorkOrderModel>(model.Id);
        }

        protected override void OnInitialized()
        {
            // StatusFilters
            if (!string.IsNullOrWhiteSpace(StatusFilters))
            {
                // Empty or unrecognised entries fail TryParse and are skipped without error.
                foreach (var item in StatusFilters.Split(',', StringSplitOptions.None))
                {
                    if (Enum.TryParse(item, out WorkOrderStatus result))
                    {
                        statusFilters.Add(result);
                    }
                }
            }

            // QueryDateRangePicker
            var currentMonth = DateTime.Today.AddDays(-1 * DateTime.Today.Day);
            // Subtracting the day number lands on the last day of the previous month, so adding
            // one gives the first of this month: 17 March goes to 28 February, then to 1 March.
            currentMonth = currentMonth.AddDays(1);
            // The end date is the first of the following month, e.g. 1 April.
            queryDateRangePickerOptions.Ranges.Add(new DateRange("This Month", startDate: currentMonth, endDate: currentMonth.AddMonths(1)));

            // Subtracting DayOfYear from the first of the month gives 31 December of last year,
            // and adding one gives 1 January: 1 March (day 60) becomes 31 December, then 1
            // January. The end date is 1 January of next year.
            queryDateRangePickerOptions.Ranges.Add(new DateRange("This Year",
                startDate: currentMonth.AddDays(currentMonth.DayOfYear * -1).AddDays(1),
                endDate: currentMonth.AddDays(currentMonth.DayOfYear * -1).AddDays(1).AddMonths(12)));
        }


        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();

            // DefaultSort
            if (string.IsNullOrWhiteSpace(DefaultSort))
            {
                DefaultSort = "-DateLogged";
            }

            // DefaultPageSize
            DefaultPageSize = DefaultPageSize > 0 ? DefaultPageSize : 10;

            //AllTasks
            if (!string.IsNullOrWhiteSpace(AllTasks))
            {
                // Only "true", in any letter case, sets the flag, and any other non-blank text
                // clears it. A blank value leaves the request's flag unchanged.
                getClientRequests.AllTasks = AllTasks?.ToUpper() == "TRUE";
            }

            // The grid reference is captured only after the first render, so it is null on the
            // first call.
            if (grid != null)
            {
                await grid.Refresh();
            }
        }

        private async Task SetGridFilters(QueryGrid<WorkOrderModel> grid)
        {
            // Passed to the grid as its ResetFilters callback.
            await grid.FilterContext["StatusIn"].ToggleFilter(WorkOrderStatus.Completed.ToString(), false);
        }

        async Task AddNote(WorkOrderModel Model)
        {
            var result = await ShowModal<AddNotesModal<AddNoteToWorkOrder>>();
            if (result != null && !string.IsNullOrWhiteSpace((string)result.Data))
            {
                // Prefixes the note with the local time in short "g" format.
                var note = $"{DateTime.Now:g} - {result.Data}";
                if (!string.IsNullOrWhiteSpace(Model.Notes))
                {
                    Model.Notes += Environment.NewLine + note;
                }
                else
                {
                    Model.Notes = note;
                }
                // Sends the whole accumulated Notes text, not only the new entry.
                await Client.PostAsync(new AddNoteToWorkOrder { Id = Model.Id, Note = Model.Notes });
            }
        }

        async Task AddPhoto(WorkOrderModel Model)
        {
            var parameters = new AddPhotoToWorkOrder()
            {
                Id = Model.Id
            };
            var result = await ShowModal<AddPhotoModal<AddPhotoToWorkOrder>>((parameters, false));
        }

        async Task AddEvent(WorkOrderModel Model)
        {
            IEnumerable<IPickListEvent> pickList = await GetWorkOrderEventTypes();
            var result = await ShowModal<AddEventModal>((pickList.ToList(), new AddEventToWorkOrder { ObjectId = Model.Id }));
        }

        private async Task<IEnumerable<IPickListEvent>> GetWorkOrderEventTypes()
        {
            var result = await Client.GetAsync<QueryList<WorkOrderEventTypeModel>>(new GetWorkOrderEventTypes());
            // Results that do not implement IPickListEvent are dropped.
            return result.Results.OfType<IPickListEvent>();
        }
    }
}
