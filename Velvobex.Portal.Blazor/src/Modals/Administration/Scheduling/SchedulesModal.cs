/*
 * Lists schedules in a paged grid driven by a GetSchedules query, with a row menu to edit a
 * schedule, change its status or delete it, and a filter bar above the grid. BuildRenderTree
 * builds the grid, and the grid calls BuildColumns and BuildFilter to draw its columns and filter
 * bar. The grid's FilterContext is shared state: filter buttons toggle named filters in it, and
 * the selection handlers change those same entries. selectedScheduleType records the one chosen
 * schedule type; it decides whether the building or the asset menu is drawn, and it is copied into
 * the query. After every edit, add, status change or delete the grid is refreshed, and after an
 * edit or add the building, asset and survey template lists are loaded again.
 */
using Humanizer;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Shared.Components.Administration;
using Velvobex.Portal.Blazor.Shared.Components.Buttons;
using Velvobex.Portal.Blazor.Shared.Components.Displays;
using Velvobex.Portal.Blazor.Shared.Components.Grids;
using Velvobex.Portal.Blazor.Shared.Components.Grids.Columns;
using Velvobex.Portal.Blazor.Shared.Components.Grids.Filters;
using Velvobex.Portal.Blazor.Shared.Components.Menus;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Command;
using Velvobex.Portal.Blazor.Shared.Components.Modals;
using Velvobex.Portal.Blazor.Shared.Components.Notification.Interfaces;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain.Asset.Models;
using Velvobex.Portal.ServiceModel.Domain.Location.Models;
using Velvobex.Portal.ServiceModel.Domain.Navigation.Commands;
using Velvobex.Portal.ServiceModel.Domain.Scheduling.Models;
using Velvobex.Portal.ServiceModel.Domain.Scheduling.Queries;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types.Scheduling;
using ServiceStack;

namespace Velvobex.Portal.Blazor.Modals.Administration.Scheduling;

[AdministrationModal("Scheduling", "Scheduling", "calendar-alt", ModalSize.FullSize, true, new string[] {"GodMode","Scheduling"}, true, false, HasSaveButton = false, Size = ModalSize.FullSize)]
[StringLocalizerKey("Schedules")]
[ModelsModal(typeof(SchedulesModel), "/Settings/Schedules")]
public class SchedulesModal : AdministrationComponent
{
    // Starts as a placeholder instance; the reference capture in BuildRenderTree replaces it with
    // the rendered grid, and the handlers read its FilterContext from then on.
    private QueryGrid<SchedulesModel> queryGrid = new();
    private List<BuildingModel>? _buildings { get; set; }
    private List<AssetModel>? _assets { get; set; }
    // Filled once in OnInitialized from StatusFilters; gives the status filter buttons in the bar
    // and their order.
    private List<ScheduleStatus> statusFilters = new();
    private string StatusFilters { get; set; } = "Active,Draft,Suspended";
    // The single schedule type chosen in the type menu, or null when none is chosen.
    // OnScheduleTypeFilterSelected keeps it in step with the grid's ScheduleItemTypeIn filter.
    private ScheduleItemTypes? selectedScheduleType { get; set; } = null;
    // The grid gets this object as its Query parameter. OnScheduleTypeFilterSelected swaps in a
    // new instance, and OnResetFilters clears itemType on the current one.
    private GetSchedules _query = new();

    [Inject] INotificationService NotificationService { get; set; } = null!;
    [Inject] IStringLocalizer<SchedulesModal> T { get; set; } = null!;

    private ErrorSummary _errorSummary;

    // Draws a hidden Block, the error summary and the grid, and captures a reference to each of
    // them. The grid receives BuildColumns as its column fragment and BuildFilter as its filter
    // bar.
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Block>(0);
        builder.AddAttribute(1, "ShowOnLoad", false);
        // Assigns the inherited Block property so that it points at the rendered component.
        builder.AddComponentReferenceCapture(2, value => Block = (Block)value);
        builder.CloseComponent();

        builder.OpenComponent<ErrorSummary>(3);
        builder.AddComponentReferenceCapture(4, value => _errorSummary = (ErrorSummary)value);
        builder.CloseComponent();

        builder.OpenComponent<QueryGrid<SchedulesModel>>(5);
        builder.AddAttribute(6, "Query", (object)_query);
        builder.AddAttribute(7, "DefaultSort", "Description");
        builder.AddAttribute(8, "PageSize", 50);
        builder.AddAttribute(9, "DefaultPageSize", 50);
        builder.AddAttribute(10, "DefaultGridView", true);
        // Activating a row by default opens the same editor as the menu's Edit item.
        builder.AddAttribute(11, "DefaultAction", EventCallback.Factory.Create<SchedulesModel>(this, i => OnEditSchedule(i.Id)));
        builder.AddAttribute(12, "ResetFilters", EventCallback.Factory.Create<QueryGrid<SchedulesModel>>(this, OnResetFilters));
        builder.AddAttribute(13, "Columns", (RenderFragment)BuildColumns);
        // The grid provides the filter context f, and BuildFilter draws the bar against it.
        builder.AddAttribute(14, "Filter", (RenderFragment<FilterContext<SchedulesModel>>)(f => filter => BuildFilter(filter, f)));
        builder.AddComponentReferenceCapture(15, value => queryGrid = (QueryGrid<SchedulesModel>)value);
        builder.CloseComponent();
    }

    // Columns appear in the order they are opened here. The menu column comes first, then status,
    // code, description, survey template, frequency, occurrences, release period, start date and
    // finish date.
    private void BuildColumns(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MenuColumn<SchedulesModel>>(0);
        // The localizer key carries a fallback after the bar, as in the other T lookups in this
        // class.
        builder.AddAttribute(1, "Name", (string)T["Global_ButtonEdit|Edit"]);
        builder.AddAttribute(2, "Size", 1);
        builder.AddAttribute(3, "Menu", (RenderFragment<SchedulesModel>)(i => menu => BuildScheduleMenu(menu, i)));
        builder.CloseComponent();

        builder.OpenComponent<CustomColumn<SchedulesModel, ScheduleStatus>>(4);
        builder.AddAttribute(5, "Property", (Expression<Func<SchedulesModel, ScheduleStatus>>)(t => t.Status));
        builder.AddAttribute(6, "Size", 2);
        // Status and frequency are drawn as coloured badges. The colour comes from GetHtmlColor
        // for the enum value, and the text from its description.
        builder.AddAttribute(7, "Custom", (RenderFragment<SchedulesModel>)(schedule => badge =>
            BuildStatusBadge(badge, GetHtmlColor<ScheduleStatus>(schedule.Status), schedule.Status.ToDescription())));
        builder.CloseComponent();

        builder.OpenComponent<PropertyColumn<SchedulesModel, string>>(8);
        builder.AddAttribute(9, "Property", (Expression<Func<SchedulesModel, string>>)(t => t.Code));
        builder.AddAttribute(10, "Size", 2);
        builder.CloseComponent();

        builder.OpenComponent<PropertyColumn<SchedulesModel, string>>(11);
        builder.AddAttribute(12, "Property", (Expression<Func<SchedulesModel, string>>)(t => t.Description));
        builder.AddAttribute(13, "Size", 4);
        builder.CloseComponent();

        builder.OpenComponent<PropertyColumn<SchedulesModel, string>>(14);
        builder.AddAttribute(15, "Property", (Expression<Func<SchedulesModel, string>>)(t => t.SurveyTemplateName));
        builder.AddAttribute(16, "Size", 8);
        builder.AddAttribute(17, "Name", (string)T["SurveyTemplateFieldLabel|Survey Template"]);
        builder.CloseComponent();

        builder.OpenComponent<CustomColumn<SchedulesModel, RecurrenceInterval>>(18);
        builder.AddAttribute(19, "Property", (Expression<Func<SchedulesModel, RecurrenceInterval>>)(t => t.Frequency));
        builder.AddAttribute(20, "Size", 2);
        builder.AddAttribute(21, "Custom", (RenderFragment<SchedulesModel>)(schedule => badge =>
            BuildStatusBadge(badge, GetHtmlColor<RecurrenceInterval>(schedule.Frequency), schedule.Frequency.ToDescription())));
        builder.CloseComponent();

        builder.OpenComponent<PropertyColumn<SchedulesModel, int?>>(22);
        builder.AddAttribute(23, "Property", (Expression<Func<SchedulesModel, int?>>)(t => t.Occurrences));
        builder.AddAttribute(24, "Size", 2);
        builder.CloseComponent();

        builder.OpenComponent<PropertyColumn<SchedulesModel, int>>(25);
        builder.AddAttribute(26, "Property", (Expression<Func<SchedulesModel, int>>)(t => t.ReleasePeriod));
        builder.AddAttribute(27, "Size", 2);
        builder.CloseComponent();

        builder.OpenComponent<CustomColumn<SchedulesModel, DateTimeOffset?>>(28);
        builder.AddAttribute(29, "Property", (Expression<Func<SchedulesModel, DateTimeOffset?>>)(t => t.StartDate));
        builder.AddAttribute(30, "Size", 4);
        // The start and finish columns render through BuildDate, so a schedule with no date shows
        // an empty cell.
        builder.AddAttribute(31, "Custom", (RenderFragment<SchedulesModel>)(scheduleModel => date => BuildDate(date, scheduleModel.StartDate)));
        builder.CloseComponent();

        builder.OpenComponent<CustomColumn<SchedulesModel, DateTimeOffset?>>(32);
        builder.AddAttribute(33, "Property", (Expression<Func<SchedulesModel, DateTimeOffset?>>)(t => t.FinishDate));
        builder.AddAttribute(34, "Size", 4);
        builder.AddAttribute(35, "Custom", (RenderFragment<SchedulesModel>)(scheduleModel => date => BuildDate(date, scheduleModel.FinishDate)));
        builder.CloseComponent();
    }

    // The row menu always holds Edit and Delete. Each of the three status items appears only when
    // the schedule is not already in that status, so an Active schedule offers Suspended and Draft
    // but not Active.
    private void BuildScheduleMenu(RenderTreeBuilder builder, SchedulesModel schedule)
    {
        builder.OpenComponent<DropdownMenu>(0);
        builder.AddAttribute(1, "Icon", "bars");
        builder.AddAttribute(2, "DropdownDirection", "left");
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(items =>
        {
            // The sequence starts are 0, 5, 10, 15 and 20 because each item uses five sequence
            // numbers (start to start+4). An item that is left out keeps its slot, so the numbers
            // stay the same when items come and go.
            AddMenuItem(items, 0, "edit", "warning", () => OnEditSchedule(schedule.Id), T["GridEdit|Edit"]);
            if (schedule.Status != ScheduleStatus.Active)
                AddMenuItem(items, 5, "check", "success", () => SetScheduleStatus(ScheduleStatus.Active, schedule.Id), T["GridActive|Set as Active"]);
            if (schedule.Status != ScheduleStatus.Suspended)
                AddMenuItem(items, 10, "ban", "danger", () => SetScheduleStatus(ScheduleStatus.Suspended, schedule.Id), T["GridSuspended|Set as Suspended"]);
            if (schedule.Status != ScheduleStatus.Draft)
                AddMenuItem(items, 15, "pencil-ruler", "info", () => SetScheduleStatus(ScheduleStatus.Draft, schedule.Id), T["GridDraft|Set as Draft"]);
            AddMenuItem(items, 20, "trash-alt", "danger", () => OnDeleteSchedule(schedule.Id), T["GridDelete|Delete"]);
        }));
        builder.CloseComponent();
    }

    // Emits one DropdownItem that uses sequence numbers from sequence to sequence + 4. The caller
    // must space its starts at least five apart.
    private void AddMenuItem(RenderTreeBuilder builder, int sequence, string icon, string colour, Func<Task> onClick, string text)
    {
        builder.OpenComponent<DropdownItem>(sequence);
        builder.AddAttribute(sequence + 1, "Icon", icon);
        builder.AddAttribute(sequence + 2, "OnClick", EventCallback.Factory.Create(this, onClick));
        builder.AddAttribute(sequence + 3, "IconColour", colour);
        builder.AddAttribute(sequence + 4, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
        builder.CloseComponent();
    }

    // Static helper shared by the status and frequency columns; the text is used both as the badge
    // title and as its content.
    private static void BuildStatusBadge(RenderTreeBuilder builder, string colour, string text)
    {
        builder.OpenComponent<StatusBadge>(0);
        builder.AddAttribute(1, "class", "ml-2 mr-auto align-self-center");
        builder.AddAttribute(2, "style", "font-size: 100% !important;");
        builder.AddAttribute(3, "Colour", colour);
        builder.AddAttribute(4, "Title", text);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
        builder.CloseComponent();
    }

    // A null date writes nothing. Otherwise the DateTime part of the offset value is shown as
    // day/month/year with 24-hour time, and no time-zone conversion is done.
    private static void BuildDate(RenderTreeBuilder builder, DateTimeOffset? date)
    {
        if (date.HasValue)
        {
            builder.OpenElement(0, "span");
            builder.AddContent(1, date.Value.DateTime.ToString("dd/MM/yyyy HH:mm"));
            builder.CloseElement();
        }
    }

    // Draws the filter bar: search box, status buttons, survey template dropdown, schedule type
    // menu, an optional building or asset menu, and the Add Schedule button. Each control reads
    // and writes a named entry in the grid's filter context f.
    private void BuildFilter(RenderTreeBuilder builder, FilterContext<SchedulesModel> f)
    {
        // The text box writes to a single filter entry whose key lists three Contains filters, so
        // one search string is applied to code, description and survey template name.
        const string searchColumns = "CodeContains,DescriptionContains,SurveyTemplateNameContains";

        builder.OpenElement(0, "ul");
        builder.AddAttribute(1, "class", "navbar-nav w-100");
        builder.AddAttribute(2, "style", "flex-direction: row;");

        builder.OpenElement(3, "li");
        builder.AddAttribute(4, "class", "nav-item m-1 ml-3 w-auto");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "form-check form-check-inline form-check-light mb-0 form-group-feedback form-group-feedback-left ");
        builder.OpenElement(7, "input");
        builder.AddAttribute(8, "type", "search");
        builder.AddAttribute(9, "class", "form-control wmin-xl-200");
        builder.AddAttribute(10, "placeholder", (string)T["Global_SearchFilterLabel|Type to filter..."]);
        builder.AddAttribute(11, "value", BindConverter.FormatValue(f[searchColumns].Filter));
        // The binder writes the typed text into the filter on each input event, not on change, so
        // the grid filters while the user types.
        builder.AddAttribute(12, "oninput", EventCallback.Factory.CreateBinder(this, (string? value) => f[searchColumns].Filter = value, f[searchColumns].Filter));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.AddMarkupContent(13, "<div class=\"form-control-feedback\"><i class=\"far fa-search text-muted font-size-base\"></i></div>");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "d-none d-md-flex justify-content-between align-items-center d-md-none w-100");
        // Draws one button per entry in statusFilters, which by default gives Active, Draft and
        // Suspended. A button is marked active while its status name is toggled on in the StatusIn
        // filter.
        foreach (var filter in statusFilters)
        {
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "nav-item m-1");
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "form-check form-check-inline form-check-light");
            builder.OpenComponent<FilterButton>(20);
            builder.AddAttribute(21, "Colour", GetHtmlColor<ScheduleStatus>(filter));
            builder.AddAttribute(22, "CustomClass", f["StatusIn"].HasToggleFilter(filter.ToString()) ? "active" : "");
            builder.AddAttribute(23, "OnClick", EventCallback.Factory.Create(this, () => f["StatusIn"].ToggleFilter(filter.ToString(), true)));
            builder.AddAttribute(24, "ChildContent", (RenderFragment)(content => content.AddContent(0, filter.ToDescription())));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.OpenComponent<DropDownFilter<SurveyTemplateModel, SchedulesModel>>(25);
        builder.AddAttribute(26, "QueryGrid", queryGrid);
        builder.AddAttribute(27, "Name", "SurveyTemplate");
        builder.AddAttribute(28, "T", (IStringLocalizer)T);
        builder.AddAttribute(29, "GetId", (Func<SurveyTemplateModel, string>)(s => s.Id));
        builder.AddAttribute(30, "GetName", (Func<SurveyTemplateModel, string>)(s => s.Name));
        // The ids argument is ignored, so every request sends a new GetSurveyTemplatesBySchedules
        // query.
        builder.AddAttribute(31, "OnGetRequest", (Func<List<string>, IQuery<QueryList<SurveyTemplateModel>>>)(ids => new GetSurveyTemplatesBySchedules()));
        // LoadFilters relies on this captured reference to refresh the dropdown.
        builder.AddComponentReferenceCapture(32, value => _surveyTemplateFilter = (DropDownFilter<SurveyTemplateModel, SchedulesModel>)value);
        builder.CloseComponent();

        builder.OpenComponent<FilterButtonDropdownMenu>(33);
        builder.AddAttribute(34, "Colour", "primary");
        builder.AddAttribute(35, "Title", (string)T["ScheduleTypeFilterButtonLabel|Schedule Type"]);
        builder.AddAttribute(36, "KeepOpen", true);
        // The type menu button shows as active while ScheduleItemTypeIn holds any value.
        builder.AddAttribute(37, "Class", f["ScheduleItemTypeIn"].HasFilters() ? "active" : "");
        builder.AddAttribute(38, "ChildContent", (RenderFragment)(menu =>
        {
            menu.OpenComponent<FilterButtonDropdownItems<ScheduleItemTypes>>(0);
            // No Association is never offered as a schedule type filter.
            menu.AddAttribute(1, "Items", Enum.GetValues(typeof(ScheduleItemTypes)).Cast<ScheduleItemTypes>().Where(si => si != ScheduleItemTypes.NoAssociation).ToList());
            menu.AddAttribute(2, "CustomStyle", "min-width: 150px;");
            // Each type is labelled through the localizer. The key is "ScheduleItemTypes" followed
            // by the value's description, and the fallback is that description humanized into
            // title case. For a description of Building the lookup is
            // "ScheduleItemTypesBuilding|Building".
            menu.AddAttribute(3, "Item", (RenderFragment<ScheduleItemTypes>)(p => item =>
                AddFilterButton(item,
                    f["ScheduleItemTypeIn"].HasToggleFilter(p.ToString()),
                    () => OnScheduleTypeFilterSelected(p),
                    T["ScheduleItemTypes" + p.ToDescription() + "|" + p.ToDescription().Humanize().ToTitleCase()])));
            menu.CloseComponent();
        }));
        builder.CloseComponent();

        // A building or asset menu is drawn only when that type is the selected one and its list
        // has loaded, so at most one of the two appears.
        if (selectedScheduleType == ScheduleItemTypes.Building && _buildings != null)
        {
            // The building menu takes sequence numbers 39 to 44 and the asset menu takes 45 to 50.
            // The Add Schedule button then continues from 51.
            AddObjectFilterMenu(builder, 39, f, T["BuildingFilterButtonLabel|Building"], _buildings, b => b.Id, b => b.DisplayName);
        }
        if (selectedScheduleType == ScheduleItemTypes.Asset && _assets != null)
        {
            AddObjectFilterMenu(builder, 45, f, T["AssetFilterButtonLabel|Asset"], _assets, a => a.Id, a => a.ScheduleName);
        }

        builder.OpenElement(51, "div");
        builder.AddAttribute(52, "class", "nav-item m-1 ml-auto");
        builder.OpenElement(53, "div");
        builder.AddAttribute(54, "class", "form-check form-check-inline form-check-light");
        builder.OpenElement(55, "button");
        builder.AddAttribute(56, "type", "button");
        builder.AddAttribute(57, "class", "btn btn-primary");
        builder.AddAttribute(58, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnAddSchedule));
        builder.AddMarkupContent(59, "<i class=\"far fa-plus mr-2\"></i> ");
        builder.AddContent(60, (string)T["AddScheduleButton|Add Schedule"]);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }

    // Builds a searchable dropdown of objects that toggles ids in the ObjectIds filter. Buildings
    // and assets share that filter key, and this method uses sequence numbers from sequence to
    // sequence + 5.
    private void AddObjectFilterMenu<TItem>(RenderTreeBuilder builder, int sequence, FilterContext<SchedulesModel> f, string title,
        IEnumerable<TItem> items, Func<TItem, string> getId, Func<TItem, string> getName)
    {
        builder.OpenComponent<FilterButtonDropdownMenu>(sequence);
        builder.AddAttribute(sequence + 1, "Colour", "primary");
        builder.AddAttribute(sequence + 2, "Title", title);
        builder.AddAttribute(sequence + 3, "KeepOpen", true);
        builder.AddAttribute(sequence + 4, "Class", f["ObjectIds"].HasFilters() ? "active" : "");
        builder.AddAttribute(sequence + 5, "ChildContent", (RenderFragment)(menu =>
        {
            menu.OpenComponent<FilterButtonDropdownItems<TItem>>(0);
            menu.AddAttribute(1, "Items", items);
            menu.AddAttribute(2, "CustomStyle", "min-width: 350px;");
            // The search is case-insensitive because both strings are upper-cased. An item whose
            // name is null or blank never matches a search term.
            menu.AddAttribute(3, "SearchFilter", (Func<TItem, string, bool>)((i, t) =>
                !string.IsNullOrWhiteSpace(getName(i)) && getName(i).ToUpper().Contains(t.ToUpper())));
            // Clicks go to OnObjectFilterSelected and not straight to ToggleFilter, so that
            // selecting one object clears the others.
            menu.AddAttribute(4, "Item", (RenderFragment<TItem>)(p => item =>
                AddFilterButton(item,
                    f["ObjectIds"].HasToggleFilter(getId(p).ToString()),
                    () => OnObjectFilterSelected(getId(p).ToString()),
                    getName(p))));
            menu.CloseComponent();
        }));
        builder.CloseComponent();
    }

    // One filter button, highlighted through CustomClass when active is true; it is used for both
    // the schedule type items and the object items.
    private void AddFilterButton(RenderTreeBuilder builder, bool active, Action onClick, string text)
    {
        builder.OpenComponent<FilterButton>(0);
        builder.AddAttribute(1, "Class", "mr-2 py-0 text-left");
        builder.AddAttribute(2, "Colour", "primary");
        builder.AddAttribute(3, "CustomClass", active ? "active" : "");
        builder.AddAttribute(4, "OnClick", EventCallback.Factory.Create(this, onClick));
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
        builder.CloseComponent();
    }

    // Parses each comma-separated name in StatusFilters into ScheduleStatus. Names that do not
    // parse are skipped without an error.
    protected override void OnInitialized()
    {
        base.OnInitialized();
        foreach (var filter in StatusFilters.Split(","))
        {
            if (Enum.TryParse<ScheduleStatus>(filter, out var status))
            {
                statusFilters.Add(status);
            }
        }
    }

    // Runs each time parameters are set, so the building, asset and survey template lists are
    // loaded again every time.
    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
        await LoadFilters();
    }

    // Loads buildings and then assets, one after the other, then refreshes the survey template
    // dropdown captured in BuildFilter. The building and asset menus read the stored lists when
    // the filter bar next renders.
    private async Task LoadFilters()
    {
        var buildings = await Client.GetAsync<QueryList<BuildingModel>>(new GetBuildingsBySchedules());
        _buildings = buildings.Results;
        var assets = await Client.GetAsync<QueryList<AssetModel>>(new GetAssetsBySchedules());
        _assets = assets.Results;
        await _surveyTemplateFilter!.Refresh();
    }

    // Opens the schedule editor for an existing Id and waits for it to close. It then refreshes
    // the grid and reloads the filter lists, all inside the spinner.
    private async Task OnEditSchedule(string Id) =>
        await ExecuteWithSpinner(async () =>
        {
            await ShowModal<ScheduleModal>(new { Id, IsNew = false });
            await queryGrid.Refresh();
            await LoadFilters();
        });

    // Works like editing, but the editor gets a new GUID string as the Id and IsNew set to true.
    private async Task OnAddSchedule() =>
        await ExecuteWithSpinner(async () =>
        {
            await ShowModal<ScheduleModal>(new { Id = Guid.NewGuid().ToString(), IsNew = true });
            await queryGrid.Refresh();
            await LoadFilters();
        });

    // Clears old errors before posting the status change. A WebServiceException is shown in the
    // error summary and does not propagate. The grid is refreshed whether the post succeeds or
    // fails.
    private async Task SetScheduleStatus(ScheduleStatus status, string id) =>
        await ExecuteWithSpinner(async () =>
        {
            _errorSummary.ClearErrors();
            try
            {
                await Client.PostAsync(new UpdateScheduleStatus { ScheduleId = id, Status = status });
            }
            catch (WebServiceException ex)
            {
                _errorSummary.DisplayErrors(ex);
            }
            await queryGrid.Refresh();
        });

    // Asks for confirmation, then posts the delete. Errors go to the summary, and the grid is
    // refreshed afterwards. Unlike the status change, this runs without the spinner.
    private async Task OnDeleteSchedule(string id)
    {
        // The dialog result is read as a bool. With UseStandardModal set, the only answers are
        // yes and no.
        var result = await Modal.Show<ConfirmModal>("Confirm Cancellation", new
        {
            Title = (string)T["DeleteScheduleWarning|Are you sure you want to do this?"],
            Message = (string)T["DeleteScheduleWarningMessage|This will be permanently deleted and cannot be recovered"],
            UseStandardModal = true
        }).Result;
        // Any answer other than a boxed true, including null, leaves without deleting.
        if (result.Data is not true) return;
        _errorSummary.ClearErrors();
        try
        {
            await Client.PostAsync(new DeleteSchedule { ScheduleId = id});
        }
        catch (WebServiceException ex)
        {
            _errorSummary.DisplayErrors(ex);
        }
        await queryGrid.Refresh();
    }

    private DropDownFilter<SurveyTemplateModel, SchedulesModel>? _surveyTemplateFilter;

    // Makes the object filter single-select. Say ObjectIds holds b1 and b2 is clicked: toggled is
    // true, the refresh turns b1 off, and then b2 is turned on. Clicking b1 while it is on gives
    // toggled false, so the refresh just turns it off.
    private async void OnObjectFilterSelected(string id)
    {
        var context = queryGrid.FilterContext["ObjectIds"];

        // Read before the refresh, because the refresh turns this id off if it was on.
        var toggled = !context.HasToggleFilter(id);
        // Only the ids in the currently selected type's list are cleared. With no type selected
        // nothing is cleared, and the id is just toggled on if it was off.
        switch (this.selectedScheduleType)
        {
            case ScheduleItemTypes.Building:
                RefreshBuildingFilters();
                break;
            case ScheduleItemTypes.Asset:
                RefreshAssetFilters();
                break;
        }
        if (toggled)
        {
            await context.ToggleFilter(id, true);
        }
    }

    // Makes the schedule type filter single-select with deselect. With Building selected, clicking
    // Asset turns Building off and Asset on. Clicking Asset again turns it off and sets the
    // selection back to null.
    private async void OnScheduleTypeFilterSelected(ScheduleItemTypes type)
    {
        var context = queryGrid.FilterContext["ScheduleItemTypeIn"];
        if (selectedScheduleType != null)
        {
            await context.ToggleFilter(selectedScheduleType.ToString(), true);
            if (selectedScheduleType != type)
            {
                await context.ToggleFilter(type.ToString(), true);
                selectedScheduleType = type;
            }
            else
            {
                selectedScheduleType = null;
            }
        }
        else
        {
            await context.ToggleFilter(type.ToString(), true);
            selectedScheduleType = type;
        }
        // Whatever the outcome, every building and asset id is cleared from ObjectIds, because the
        // object menu on screen changes with the type.
        RefreshBuildingFilters();
        RefreshAssetFilters();
        // A new query object carries the selected type, and it reaches the grid as its Query
        // parameter on the next render.
        _query = new() { itemType = selectedScheduleType };
    }

    // Turns off every building id that is currently on in ObjectIds and leaves other ids
    // untouched. Nothing happens before the building list has loaded.
    private void RefreshBuildingFilters()
    {
        var context = queryGrid.FilterContext["ObjectIds"];
        if (_buildings != null)
        {
            _buildings.Select(b => b.Id).ToList().ForEach(async id =>
            {
                if (context.HasToggleFilter(id))
                    await context.ToggleFilter(id, true);
            });
        }
    }

    // Does the same as RefreshBuildingFilters but for asset ids. Nothing happens before the asset
    // list has loaded.
    private void RefreshAssetFilters()
    {
        var context = queryGrid.FilterContext["ObjectIds"];
        if (_assets != null)
        {
            _assets.Select(a => a.Id).ToList().ForEach(async id =>
            {
                if (context.HasToggleFilter(id))
                    await context.ToggleFilter(id, true);
            });
        }
    }

    // Runs on the grid's ResetFilters callback. Clearing the selected type hides the building and
    // asset menus, and clearing itemType removes the type from the current query.
    private void OnResetFilters()
    {
       selectedScheduleType = null;
       _query.itemType = null;
    }
}
