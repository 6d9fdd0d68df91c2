/*
 * Renders a paged list of TModel as a table, as cards, or as both, with a toolbar, a pager and
 * optional multi-row selection. Rows come either from a server query sent through JsonHttpClient
 * or from an in-memory DataSource that is sorted and sliced locally. Whenever parameters are set,
 * a per-user column layout is fetched and applied to the registered columns, and it is written
 * back after a column is moved, hidden or resized. Every load goes through LoadDataAsync, which
 * turns HeaderContext sorting, FilterContext filters and paging state into request arguments and
 * then derives Offset, Total and TotalPages for the pager. A script-side grid is created after the
 * first render, told when server loads start and finish, and disposed with the component; server
 * refreshes are debounced by a 500 ms timer.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;
using System.Timers;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Velvobex.Portal.Blazor.Shared.Components.Draggable;
using Velvobex.Portal.Blazor.Shared.Components.Grids.Interfaces;
using Velvobex.Portal.Blazor.Shared.Components.Inputs;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;
using Velvobex.Portal.ServiceModel.Domain.Navigation.Commands;
using Velvobex.Portal.ServiceModel.Domain.Navigation.Models;
using Velvobex.Portal.ServiceModel.Domain.Navigation.Queries;
using Velvobex.Portal.ServiceModel.Infrastructure;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Utility;
using ServiceStack;

// ReSharper disable StatementIsNotTerminated
// ReSharper disable CognitiveComplexity

namespace Velvobex.Portal.Blazor.Shared.Components.Grids;

/// <summary>
/// Builds its own render tree in code, so the sequence numbers passed to the builder are fixed per
/// call site and must stay unique within each builder for diffing to pair up frames correctly.
/// </summary>
public class QueryGrid<TModel> : ComponentBase, IAsyncDisposable
{
    /// <summary>
    /// Identifies this instance to the script module; Create receives the Guid itself, and every
    /// later call receives its string form.
    /// </summary>
    private Guid _id = Guid.NewGuid();
    /// <summary>
    /// Registered columns in display order; LoadConfig reorders it, the toolbar Dropzone receives
    /// it as its item list, and SaveConfig stores it in this order.
    /// </summary>
    private List<IColumn<TModel>> _columns = new();
    /// <summary>
    /// Last layout parsed by LoadConfig; it is replaced by an empty layout when parsing or applying
    /// fails.
    /// </summary>
    private QueryGridCustomisation? _customisation;
    /// <summary>
    /// Current page of results; stays null until the first load, which GetSummaryText shows as the
    /// loading text and BuildCards as no output.
    /// </summary>
    private QueryList<TModel>? Data { get; set; }
    /// <summary>
    /// Debounce timer for server refreshes, created on the first Refresh call that happens without
    /// a DataSource.
    /// </summary>
    private System.Timers.Timer? _timer;
    private DotNetObjectReference<QueryGrid<TModel>>? _this;
    /// <summary>
    /// Root div of the grid, captured during rendering and handed to the script module on the first
    /// render.
    /// </summary>
    private ElementReference _element;


    /// <summary>
    /// Public properties of TModel, read by reflection once for each new instance.
    /// </summary>
    public List<PropertyInfo> Properties { get; set; } = new List<PropertyInfo>(typeof(TModel).GetProperties());

    [Inject] private JsonHttpClient Client { get; set; }
    [Inject] private IJSRuntime JsRuntime { get; set; }
    [Inject] private IStringLocalizer<QueryGrid<TModel>> T { get; set; }
    [CascadingParameter] protected IModalService Modal { get; set; }

    /// <summary>
    /// Defaults to the instance hash code; it makes the toolbar and footer navbar element ids
    /// unique on a page.
    /// </summary>
    public string Id { get; set; }
    /// <summary>
    /// Offset, Total and TotalPages are written only by LoadDataAsync from the data that was just
    /// loaded.
    /// </summary>
    public int Offset { get; private set; }
    public long Total { get; private set; }
    public int CurrentPage { get; set; }
    public int TotalPages { get; private set; }
    public bool Loading { get; private set; }

    /// <summary>
    /// AutoLoad defaults to true, so the first render calls Reset and loads the first page without
    /// the parent asking; both page sizes start at 10.
    /// </summary>
    public QueryGrid()
    {
        AutoLoad = true;
        Id = GetHashCode().ToString();
        DefaultPageSize = 10;
        PageSize = 10;
        HeaderContext = new HeaderContext<TModel>(this);
        FilterContext = new FilterContext<TModel>(this);
        PagerStyle = PagerStyle.Large;
    }

    /// <summary>
    /// On the first render the script side is created before _rendered is set, so the load started
    /// by Reset already brackets itself with StartLoad and FinishedLoad; AfterLoad then runs after
    /// every render, the first one included.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        if (firstRender)
        {
            _this = DotNetObjectReference.Create(this);
            await JsRuntime.InvokeVoidAsync("VelvobexQueryGrid.Create", _this, _id, _element);
            _rendered = true;
            if (AutoLoad)
                await Reset();
        }
        await JsRuntime.InvokeVoidAsync("VelvobexQueryGrid.AfterLoad", _id.ToString()!);
    }

    /// <summary>
    /// LoadConfig runs on every parameter update, not only the first, so the saved layout is
    /// fetched again each time and applied to whatever columns are registered at that moment.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();

        await LoadConfig();

        // Runs once: the parent's Initialized callback receives FilterContext between
        // BeginInitialize and EndInitialize.
        if (!_initialized)
        {
            _initialized = true;
            FilterContext.BeginInitialize();
            await Initialized.InvokeAsync(FilterContext);
            FilterContext.EndInitialize();
        }
    }

    /// <summary>The key of the grid's column layout: its request type's name, or its model's without one.</summary>
    private string CustomisationKey => "QueryGrid-" + (Query is null ? typeof(TModel).FullName : (Query as Type ?? Query.GetType()).FullName);

    /// <summary>
    /// Returns without changing anything when no layout is stored or its text is blank. When the
    /// layout names more columns than are registered, it is parsed but not applied, so a partial
    /// column set keeps its existing order.
    /// </summary>
    private async Task LoadConfig()
    {
        QuerySingleton<UserCustomisationModel>? customisation = await Client.GetAsync<QuerySingleton<UserCustomisationModel>>(new GetUserCustomisation
        {
            Key = CustomisationKey
        }, null);
        if (customisation is null) return;
        if (customisation.Item is null) return;
        if (string.IsNullOrWhiteSpace(customisation.Item.Customisation)) return;

        try
        {
            _customisation = customisation.Item.Customisation!.FromJson<QueryGridCustomisation>();
            if (_customisation is null) return;

            if (_columns.Count < _customisation.Columns.Count) return;

            // Walks the saved entries in saved order and collects every registered column whose
            // property name matches; saved names with no registered column add nothing. Example:
            // saved [B, A] with registered [A, B, C] gives configured [B, A], leftover [C], and a
            // final order of [B, A, C].
            IEnumerable<IColumn<TModel>> configuredColumns = _customisation.Columns.SelectMany(c =>
                _columns.Where(hc => hc.GetPropertyName() == c.Column)).ToList();

            foreach (IColumn<TModel> configuredColumn in configuredColumns)
            {
                // When the same name is saved more than once, the first saved entry supplies the
                // visibility and size.
                QueryGridColumnCustomisation config = _customisation.Columns.First(c =>
                    c.Column == configuredColumn.GetPropertyName());
                configuredColumn.Visible = config.Visible;
                configuredColumn.OverrideSize = config.Size;
            }

            // Both lists are materialised with ToList before _columns is cleared; a lazy query
            // over _columns would be evaluated after Clear and come back empty.
            IEnumerable<IColumn<TModel>> leftOver = _columns.Where(hc => !configuredColumns.Contains(hc)).ToList();
            _columns.Clear();
            _columns.AddRange(configuredColumns);

            if (leftOver.Any())
                _columns.AddRange(leftOver);

            StateHasChanged();
        }
        catch (Exception)
        {
            _customisation = new QueryGridCustomisation();
        }
    }

    /// <summary>
    /// Stores the name, visibility and size of every column in the current _columns order, under
    /// the same key that LoadConfig reads, so the next load restores exactly this order.
    /// </summary>
    private async Task SaveConfig()
    {
        QueryGridCustomisation customisation = new();
        customisation.Columns = _columns.Select(c => new QueryGridColumnCustomisation
        {
            Column = c.GetPropertyName(),
            Visible = c.Visible,
            Size = c.OverrideSize
        }).ToList();
        string config = customisation.ToJson();

        await Client.PostAsync(new CreateUserCustomisationCommand
        {
            Key = CustomisationKey,
            Customisation = config
        });
    }

    /// <summary>
    /// Drop callback from the column Dropzone; it saves the layout as _columns stands after the
    /// drop.
    /// </summary>
    protected async Task OnColumnsChanged(IColumn<TModel> column)
    {
        await SaveConfig();
    }

    /// <summary>
    /// The visibility switch in the column menu routes through here, so each toggle is stored
    /// immediately.
    /// </summary>
    protected async Task OnVisibilityChanged(IColumn<TModel> column, bool v)
    {
        column.Visible = v;
        await SaveConfig();
    }

    /// <summary>
    /// With a server query, Refresh only restarts the debounce timer, so the layout is saved before
    /// the delayed reload runs; with a DataSource, the reload finishes first.
    /// </summary>
    public async Task OnSizeChanged(IColumn<TModel> column, int? size)
    {
        column.OverrideSize = size;
        await Refresh();
        await SaveConfig();
    }

    /// <summary>
    /// Renders are refused until the one-time initialization in OnParametersSetAsync has finished.
    /// </summary>
    protected override bool ShouldRender() => _initialized;

    /// <summary>
    /// Returns the current page as it stands, without reloading; the result is null before the
    /// first load.
    /// </summary>
    public Task<QueryList<TModel>?> GetCurrentData() => Task.FromResult(Data);

    /// <summary>
    /// Invoked once with FilterContext during the first parameter update.
    /// </summary>
    [Parameter] public EventCallback<FilterContext<TModel>> Initialized { get; set; }
    /// <summary>
    /// Invoked on every Reset after the internal filters are cleared, so the parent can apply its
    /// own filters again before the reload.
    /// </summary>
    [Parameter] public EventCallback<QueryGrid<TModel>> ResetFilters { get; set; }
    /// <summary>
    /// Also changed internally by the page-size selector and by Reset, which restores
    /// DefaultPageSize.
    /// </summary>
    [Parameter] public int PageSize { get; set; }
    [Parameter] public string CssClass { get; set; }
    [Parameter] public string CssStyle { get; set; }
    [Parameter] public RenderFragment? Columns { get; set; }
    [Parameter] public RenderFragment<FilterContext<TModel>>? Filter { get; set; }
    [Parameter] public RenderFragment<HeaderContext<TModel>>? Header { get; set; }
    [Parameter] public RenderFragment<HeaderContext<TModel>>? CardHeader { get; set; }
    [Parameter] public RenderFragment? NoRows { get; set; }
    [Parameter] public RenderFragment<TModel>? Row { get; set; }
    [Parameter] public RenderFragment<TModel>? Card { get; set; }
    [Parameter] public bool AutoLoad { get; set; }
    [Parameter] public PagerStyle PagerStyle { get; set; }
    /// <summary>
    /// Either a request object sent as is, or a Type that is instantiated again for each load; its
    /// type also names the stored layout.
    /// </summary>
    [Parameter] public object? Query { get; set; }
    /// <summary>
    /// When non-null, it takes priority over Query: rows are sorted and paged in memory, and the
    /// script load notifications are skipped.
    /// </summary>
    [Parameter] public IEnumerable<TModel>? DataSource { get; set; }
    [Parameter] public int DefaultPageSize { get; set; }
    /// <summary>
    /// Used when the header gives no sort; it is a comma-separated list of property names, and a
    /// leading '-' marks a key as descending.
    /// </summary>
    [Parameter] public string? DefaultSort { get; set; }
    /// <summary>
    /// Query-string text whose pairs are added to every server request.
    /// </summary>
    [Parameter] public string? DefaultFilter { get; set; }
    [Parameter] public string? NoResultsMessage { get; set; }

    bool _showGridView;

    /// <summary>
    /// The setter calls StateHasChanged on every assignment, including the one made when parameters
    /// are applied.
    /// </summary>
    [Parameter]
    public bool ShowGridView
    {
        get => _showGridView;
        set { _showGridView = value; StateHasChanged(); }
    }

    /// <summary>
    /// Copied into ShowGridView once, in OnInitialized.
    /// </summary>
    [Parameter] public bool DefaultGridView { get; set; }
    [Parameter] public bool MultiRowSelection { get; set; }
    /// <summary>
    /// Decides row identity for selection, highlighting and range lookups; it must be supplied when
    /// MultiRowSelection is on.
    /// </summary>
    [Parameter] public Func<TModel, TModel, bool> IsInstance { get; set; }
    /// <summary>
    /// Raised when a row built by this grid is double-clicked.
    /// </summary>
    [Parameter] public EventCallback<TModel> DefaultAction { get; set; }

    public HeaderContext<TModel> HeaderContext { get; }
    public FilterContext<TModel> FilterContext { get; }

    protected override void OnInitialized()
    {
        ShowGridView = DefaultGridView;
    }

    private Task OnBodyScrolling()
    {
        return Task.CompletedTask;
    }

    private async Task OnRefresh()
    {
        await Refresh();
    }

    /// <summary>
    /// Opens the Filter fragment inside a modal; the button exists only in the toolbar, and the
    /// toolbar is built only when Filter is set.
    /// </summary>
    private Task OnSearch()
    {
        Modal.Show<QueryGridFilterModal>(T["FilterLabel|Filter"], new { ChildContent = Filter(FilterContext) },
            new ModalOptions {Size = ModalSize.Default});
        return Task.CompletedTask;
    }

    /// <summary>
    /// Returns to the first page, because the old page index may lie past the end at the new size.
    /// </summary>
    private async Task OnPageSizeChanged(int pageSize)
    {
        PageSize = pageSize;
        CurrentPage = 0;
        await Refresh();
    }

    /// <summary>
    /// Clamps the requested page to the valid range. Example: with TotalPages 5, page 7 becomes 4
    /// and page -1 becomes 0; with TotalPages 0 the upper clamp gives -1, and the lower clamp turns
    /// it back into 0.
    /// </summary>
    private async Task OnCurrentPageChanged(int page)
    {
        if (page > TotalPages - 1)
            page = TotalPages - 1;
        if (page < 0)
            page = 0;
        CurrentPage = page;
        await Refresh();
    }

    /// <summary>
    /// Clears the selection, paging, loaded data, header sort and filters, then lets the parent
    /// supply filters again. With refresh false, Data stays null, so the summary reads as loading
    /// until something else loads. The reload here is immediate, not debounced.
    /// </summary>
    public async Task Reset(bool refresh = true)
    {
        _selectedModels.Clear();
        Offset = 0;
        Total = 0;
        CurrentPage = 0;
        TotalPages = 0;
        PageSize = DefaultPageSize;
        Data = null;
        HeaderContext.Clear();
        await FilterContext.Clear(false);
        await ResetFilters.InvokeAsync(this);
        if (!refresh) return;
        await Reload();
        StateHasChanged();
    }

    /// <summary>
    /// Loads at once, bypassing the debounce timer, then re-renders.
    /// </summary>
    public async Task Reload()
    {
        await LoadDataAsync();
        StateHasChanged();
    }

    /// <summary>
    /// A DataSource is reloaded at once. A server query instead restarts a 500 ms countdown, so a
    /// burst of calls leads to a single Reload. Example: three calls 200 ms apart cause one load,
    /// 500 ms after the last call.
    /// </summary>
    public async Task Refresh()
    {
        if (DataSource != null)
        {
            await LoadDataAsync();
        }
        else
        {
            if (_timer != null)
            {
                _timer.Stop();
                _timer.Interval = 500;
                _timer.Start();
            }
            else
            {
                // The handler is attached only once, when the timer is created; later calls just
                // restart the same timer.
                _timer = new System.Timers.Timer(500);
                _timer.Elapsed += Timer_Elapsed;
                _timer.Start();
            }
        }
    }

    private void Timer_Elapsed(object sender, ElapsedEventArgs e)
    {
        // Stopping here makes the timer fire once for each Refresh burst instead of repeating.
        _timer?.Stop();
        // The timer fires off the renderer's thread; the reload renders, so it runs through it.
        _ = InvokeAsync(Reload);
    }

    /// <summary>
    /// Returns to the first page before reloading, so a narrower filter cannot leave the grid on a
    /// page past the end.
    /// </summary>
    public async Task UpdateFilter()
    {
        CurrentPage = 0;
        await Refresh();
    }

    /// <summary>
    /// Switches the grid to in-memory mode from then on and reloads.
    /// </summary>
    public async Task UpdateDataSource(List<TModel> data)
    {
        DataSource = data;
        await Refresh();
    }

    /// <summary>
    /// Three paths: a server query when there is no DataSource, an in-memory slice when there is
    /// one, and an empty result when neither applies. After any of them it derives the pager state,
    /// and the finally block clears Loading and signals the script side even when the load throws.
    /// </summary>
    private async Task LoadDataAsync()
    {
        try
        {
            Loading = true;
            if (_rendered && DataSource == null)
            {
                await JsRuntime.InvokeVoidAsync("VelvobexQueryGrid.StartLoad", _id.ToString()!);
            }

            // A sort from the column headers takes precedence; DefaultSort applies only when the
            // header sort is blank.
            string? sortExpression = HeaderContext.GetSortExpression();

            if (string.IsNullOrWhiteSpace(sortExpression))
            {
                sortExpression = DefaultSort;
            }

            if (DataSource is null && Query is not null)
            {
                // skip is the page start. Example: CurrentPage 2 with PageSize 25 sends skip=50
                // and take=25. include=Total asks the service to return the total count used by
                // the pager.
                NameValueCollection? args = new()
                {
                    {"skip", (PageSize * CurrentPage).ToString()},
                    {"take", PageSize.ToString()},
                    {"include", "Total"}
                };
                if (!string.IsNullOrWhiteSpace(sortExpression))
                {
                    args.Add("orderBy", sortExpression);
                }

                // Each parsed key is added once; several values for one key are joined with
                // commas, and a key without a value is sent as an empty string. Example:
                // "status=a&status=b" adds status=a,b.
                if (!string.IsNullOrWhiteSpace(DefaultFilter))
                {
                    var filtersInUrl = QueryHelpers.ParseQuery(DefaultFilter);
                    foreach (var filter in filtersInUrl)
                    {
                        args.Add(filter.Key,
                            filter.Value.Any() ? string.Join(',', (string[])filter.Value) : "");
                    }
                }

                // A context Name may list several comma-separated argument names, and each of them
                // receives the same filter values. Example: Name "FirstName,LastName" with Filter
                // "jo" sends both FirstName=jo and LastName=jo. Adding a key that already exists
                // appends to that key in the NameValueCollection.
                foreach (FilterColumnContext<TModel> fcontext in FilterContext.Contexts.Values)
                {
                    string[] names = fcontext.Name.Split(',');
                    foreach (string name in names)
                    {
                        if (!string.IsNullOrWhiteSpace(fcontext.Filter))
                        {
                            args.Add(name, fcontext.Filter);
                        }

                        if (fcontext.Filters.Any())
                        {
                            args.Add(name, string.Join<string>(',', fcontext.Filters));
                        }
                    }
                }

                // A Type yields a fresh request instance for each load; any other object is sent
                // again each time.
                object? request = Query;
                if (Query is Type t)
                    request = Activator.CreateInstance(t);
                // A null response is allowed here; it is replaced with an empty list further down.
                QueryList<TModel>? data = await Client.GetAsync<QueryList<TModel>>(request, args);
                Data = data;
            }
            else if (DataSource != null)
            {
                // Keys are applied one after another, each with its own OrderBy over the list the
                // previous key produced; the '-' prefix is stripped before the property is looked
                // up.
                Data = new QueryList<TModel>();

                List<TModel> items = DataSource.ToList();
                if (!string.IsNullOrWhiteSpace(sortExpression))
                    foreach (string s in sortExpression.Split(','))
                    {
                        string exp = s.Trim();
                        bool desc = false;
                        if (exp.StartsWith("-"))
                        {
                            exp = exp[1..];
                            desc = true;
                        }

                        // An unknown property name throws an ArgumentException from OrderBy, which
                        // leaves LoadDataAsync after the finally block has run.
                        items = OrderBy(items.AsQueryable(), exp, desc).ToList();
                    }

                // Example: 23 items, PageSize 10 and CurrentPage 2 give Offset 20, a Results list
                // of 3 items and Total 23.
                Data.Offset = PageSize * CurrentPage;
                Data.Results = items.Skip(PageSize * CurrentPage).Take(PageSize).ToList();
                Data.Total = items.Count;
            }

            // Ensures Data is non-null after any path, so the summary stops showing the loading
            // text; a result without a Results list sends the pager back to the first page.
            Data ??= new QueryList<TModel>();
            if (Data.Results == null)
                CurrentPage = 0;

            Offset = Data.Offset;
            Total = Data.Total;
            // Guards the division below; a page size of 0 becomes 10.
            if (PageSize == 0)
                PageSize = 10;
            // Ceiling division on the long Total. Example: Total 23 with PageSize 10 gives 2, then
            // 2 × 10 < 23 raises it to 3; Total 0 gives 0 pages.
            TotalPages = Convert.ToInt32(Total / PageSize);
            if ((TotalPages * PageSize) < Total)
                TotalPages += 1;
        }
        finally
        {
            // Uses the same condition as the StartLoad call, so the start and finish notifications
            // come in pairs.
            if (_rendered && DataSource == null)
            {
                await JsRuntime.InvokeVoidAsync("VelvobexQueryGrid.FinishedLoad", _id.ToString()!);
            }
            Loading = false;
        }
    }

    /// <summary>
    /// Builds the lambda p =&gt; p.Property at run time and calls Queryable.OrderBy or
    /// Queryable.OrderByDescending with TModel and the property's type as generic arguments. The
    /// property must be a public property matched by its exact name, or an ArgumentException is
    /// thrown.
    /// </summary>
    private IQueryable<TModel> OrderBy(IQueryable<TModel> source, string orderByProperty, bool desc)
    {
        string command = desc ? "OrderByDescending" : "OrderBy";

        Type type = typeof(TModel);
        PropertyInfo? property = type.GetProperty(orderByProperty);
        if (property == null)
            throw new ArgumentException("invalid Order By property", nameof(orderByProperty));


        ParameterExpression parameter = Expression.Parameter(type, "p");
        MemberExpression propertyAccess = Expression.MakeMemberAccess(parameter, property);
        LambdaExpression orderByExp = Expression.Lambda(propertyAccess, parameter);
        MethodCallExpression resultExp = Expression.Call(typeof(Queryable), command,
            new[] {type, property.PropertyType},
            source.Expression, Expression.Quote(orderByExp));

        return source.Provider.CreateQuery<TModel>(resultExp);
    }

    /// <summary>
    /// Set only after the script side exists, so load notifications are not sent before then.
    /// </summary>
    bool _rendered;
    bool _initialized;
    /// <summary>
    /// Modifier state is mirrored from script key events and cleared when the mouse leaves the
    /// grid.
    /// </summary>
    bool _ctrlDown;
    bool _shiftDown;
    /// <summary>
    /// Row from which shift ranges are measured; it is set by the first click and moved by plain
    /// clicks and ctrl-clicks.
    /// </summary>
    TModel? _shiftSelectAnchor = default;
    /// <summary>
    /// Membership is tested with IsInstance, not with reference equality.
    /// </summary>
    readonly List<TModel?> _selectedModels = new();

    /// <summary>
    /// Runs on row mousedown and does nothing unless MultiRowSelection is on. Ctrl alone toggles a
    /// row, ctrl with shift adds a range to the current selection, shift alone replaces the
    /// selection with the range, and a plain click selects only that row. Only one branch runs,
    /// because the two checks cover opposite ctrl states.
    /// </summary>
    private void SelectModel(TModel model)
    {
        if (!MultiRowSelection) return;
        if (_shiftSelectAnchor == null)
            _shiftSelectAnchor = model;

        if (_ctrlDown && !_shiftDown)
        {
            // Ctrl-clicking a row that is already selected removes it and leaves the anchor where
            // it was.
            if (_selectedModels.Exists(m => IsInstance(m!, model)))
            {
                _selectedModels.RemoveAll(x => IsInstance(x!, model));
                return;
            }

            _selectedModels.Add(model);
            _shiftSelectAnchor = model;
        }
        else if (_ctrlDown && _shiftDown)
        {
            ShiftSelect(true, model);
        }

        if (!_ctrlDown && !_shiftDown)
        {
            _selectedModels.Clear();
            _selectedModels.Add(model);
            _shiftSelectAnchor = model;
        }
        else if (!_ctrlDown && _shiftDown)
            ShiftSelect(false, model);
    }

    /// <summary>
    /// Unless the selection is kept, everything except the anchor is dropped first. Indices refer
    /// to the current page. Example: anchor at 2 and a click at 5 add rows 3, 4 and 5, because the
    /// anchor is already selected. If the anchor is not on this page, FindIndex returns -1 and the
    /// range starts at the first row.
    /// </summary>
    private void ShiftSelect(bool persistSelectList, TModel model)
    {
        if (!persistSelectList)
            _selectedModels.RemoveAll(x => !IsInstance(x!, _shiftSelectAnchor!));

        int anchorindex = Data!.Results!.FindIndex(x => IsInstance(x, _shiftSelectAnchor!));
        int modelindex = Data.Results.FindIndex(x => IsInstance(x, model));
        int startIndex;
        int endIndex;
        if (anchorindex < modelindex)
        {
            startIndex = anchorindex + 1;
            endIndex = modelindex;
        }
        else
        {
            startIndex = modelindex;
            endIndex = anchorindex;
        }

        for (int i = startIndex; i <= endIndex; i++)
        {
            _selectedModels.Add(Data.Results[i]);
        }
    }

    /// <summary>
    /// Key names are compared with the browser's "Control" and "Shift" values; other keys are
    /// ignored, and no render is requested.
    /// </summary>
    [JSInvokable]
    public void OnKeyDown(string key)
    {
        if (key == "Control")
        {
            _ctrlDown = true;
        }

        if (key == "Shift")
        {
            _shiftDown = true;
        }
    }

    [JSInvokable]
    public void OnKeyUp(string key)
    {
        if (key == "Control")
        {
            _ctrlDown = false;
        }

        if (key == "Shift")
        {
            _shiftDown = false;
        }
    }

    /// <summary>
    /// Clears both flags so that a key released outside the grid does not stay set.
    /// </summary>
    [JSInvokable]
    public void OnMouseLeave()
    {
        _ctrlDown = false;
        _shiftDown = false;
    }

    public void ClearSelectedModels()
    {
        _selectedModels.Clear();
    }

    /// <summary>
    /// Returns the live list itself, so callers see later changes and can change the selection
    /// through it.
    /// </summary>
    public List<TModel?> GetSelectedModels() => _selectedModels;

    public async ValueTask DisposeAsync()
    {
        // Lets the script side release what it holds for this id.
        await JsRuntime.InvokeVoidAsync("VelvobexQueryGrid.Dispose", _id.ToString()!);
    }

    /// <summary>
    /// A column already registered is ignored; a new one goes to the end, and the next LoadConfig
    /// can move it.
    /// </summary>
    public void AddQueryGridColumn(IColumn<TModel> column)
    {
        if (_columns.Contains(column)) return;
        _columns.Add(column);
    }

    /// <summary>
    /// Once any column has registered, headers and cells come from the columns rather than from the
    /// Header, CardHeader and Row fragments.
    /// </summary>
    bool HasColumnConfig() => (_columns is not null && _columns.Count > 0);

    private void OnDefaultAction(TModel model)
    {
        DefaultAction.InvokeAsync(model);
    }

    /// <summary>
    /// Cascades the grid itself and its localizer to all content inside, the Columns fragment
    /// included.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CascadingValue<QueryGrid<TModel>>>(0);
        builder.AddAttribute(1, "Value", this);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(gridBuilder =>
        {
            gridBuilder.OpenComponent<CascadingValue<IStringLocalizer<QueryGrid<TModel>>>>(3);
            gridBuilder.AddAttribute(4, "Value", T);
            gridBuilder.AddAttribute(5, "ChildContent", (RenderFragment)BuildGrid);
            gridBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// The Columns fragment is emitted before and outside the root div. Example: with Card set and
    /// ShowGridView false only the cards are built, with Card null only the table is built, and
    /// with both set both are built and CSS chooses between them by screen width.
    /// </summary>
    private void BuildGrid(RenderTreeBuilder builder)
    {
        if (Columns != null)
            builder.AddContent(6, Columns);

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "query-grid " + CssClass);
        builder.AddAttribute(9, "style", CssStyle);
        builder.AddElementReferenceCapture(10, value => _element = value);

        if (Filter != null)
            BuildToolbar(builder);

        if (Card != null)
            BuildCards(builder);

        if (ShowGridView || Card == null)
            BuildTable(builder);

        // The default PagerStyle value hides the pager.
        if (PagerStyle != default(PagerStyle))
            BuildPager(builder);

        builder.CloseElement();
    }

    /// <summary>
    /// Example: Offset 20, PageSize 10 and Total 23 give the arguments 21, 23 and 23; the end is
    /// capped at Total. The mobile text uses only two placeholders, and string.Format ignores the
    /// extra argument.
    /// </summary>
    private string GetSummaryText(string showingKey)
    {
        if (Data == null)
            return T["LoadingMessage|Loading"].Value;
        if (Total == 0)
            return T["NoResultMessage|No Results"].Value;
        return string.Format(T[showingKey].Value, Offset + 1, Offset + PageSize > Total ? Total : Offset + PageSize, Total);
    }

    /// <summary>
    /// Builds a column-settings dropdown, compact search, refresh and summary controls for small
    /// screens, and a collapsible bar with reset, optional deselect and the Filter fragment.
    /// </summary>
    private void BuildToolbar(RenderTreeBuilder builder)
    {
        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "navbar navbar-light navbar-expand-md navbar-component rounded " + (CardHeader != null ? "mb-2" : ""));

        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "m-1 btn-group show d-none d-md-block");
        // Carries both Bootstrap 4 and Bootstrap 5 toggle attributes; auto-close "outside" keeps
        // the menu open while switches inside it are clicked.
        builder.AddMarkupContent(15, "<a href=\"#\" class=\"btn dropdown-toggle pr-0\" data-toggle=\"dropdown\" aria-expanded=\"true\" data-bs-toggle=\"dropdown\" data-bs-auto-close=\"outside\"><i class=\"fas fa-cog\"></i></a>\n");
        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "dropdown-menu pt-2 keepOpen");
        builder.AddAttribute(18, "x-placement", "bottom-start");
        builder.AddAttribute(19, "style", "width:300px;width: 450px;height: 500px;overflow-y: scroll;");
        builder.OpenComponent<Dropzone<IColumn<TModel>>>(20);
        builder.AddAttribute(21, "Items", (IList<IColumn<TModel>>)_columns);
        builder.AddAttribute(22, "Edit", true);
        builder.AddAttribute(23, "OnItemDrop", EventCallback.Factory.Create<IColumn<TModel>>(this, OnColumnsChanged));
        // Each column entry is rendered by BuildColumnOption, which uses sequence numbers 25 to 48
        // in its own fragment.
        builder.AddAttribute(24, "ChildContent", (RenderFragment<IColumn<TModel>>)(column => itemBuilder => BuildColumnOption(itemBuilder, column)));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(49, "\n");
        builder.OpenElement(50, "div");
        builder.AddAttribute(51, "class", "d-md-none");
        builder.OpenElement(52, "button");
        builder.AddAttribute(53, "type", "button");
        builder.AddAttribute(54, "class", "btn btn-outline bg-primary border-primary text-primary-800 btn-icon");
        builder.AddAttribute(55, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSearch));
        builder.AddMarkupContent(56, "<i class=\"far fa-search\"></i>");
        builder.CloseElement();
        builder.AddMarkupContent(57, "\n");
        builder.OpenElement(58, "button");
        builder.AddAttribute(59, "type", "button");
        builder.AddAttribute(60, "class", "btn btn-outline bg-primary border-primary text-primary-800 btn-icon ml-1");
        builder.AddAttribute(61, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnRefresh));
        builder.OpenElement(62, "i");
        builder.AddAttribute(63, "class", "far fa-sync-alt " + (Loading ? "spinner" : ""));
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(64, "\n");
        builder.OpenElement(65, "span");
        builder.AddAttribute(66, "class", "navbar-text ml-1");
        builder.AddContent(67, GetSummaryText("ShowingMobileMessage|Showing {0} to {1}"));
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(68, "\n");
        builder.OpenElement(69, "div");
        builder.AddAttribute(70, "class", "navbar-collapse collapse");
        builder.AddAttribute(71, "id", "QueryGridHeaderNavBar" + Id);
        builder.OpenElement(72, "li");
        builder.AddAttribute(73, "class", "nav-item d-none d-md-block m-1");
        builder.OpenElement(74, "button");
        builder.AddAttribute(75, "type", "button");
        builder.AddAttribute(76, "class", "btn btn-outline alpha-primary text-primary-800 btn-icon mr-1 text-danger");
        builder.AddAttribute(77, "title", "Reset Grid Filters");
        // Reset(true) clears filters and sorting and reloads at once.
        builder.AddAttribute(78, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Reset(true)));
        builder.AddMarkupContent(79, "<i class=\"far fa-undo text-danger\"></i>");
        builder.CloseElement();
        builder.CloseElement();
        if (MultiRowSelection)
        {
            builder.OpenElement(80, "li");
            builder.AddAttribute(81, "class", "nav-item d-none d-md-block m-1");
            builder.OpenElement(82, "button");
            builder.AddAttribute(83, "type", "button");
            builder.AddAttribute(84, "class", "btn btn-outline alpha-primary text-primary-800 btn-icon mr-1 text-danger");
            builder.AddAttribute(85, "title", "De-select Rows");
            builder.AddAttribute(86, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ClearSelectedModels()));
            builder.AddMarkupContent(87, "<i class=\"far fa-align-slash text-danger\"></i>");
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.AddContent(88, Filter(FilterContext));
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Each entry is an EditForm over the column, because InputSwitch needs an EditContext;
    /// changing the switch goes through OnVisibilityChanged, which stores the layout.
    /// </summary>
    private void BuildColumnOption(RenderTreeBuilder builder, IColumn<TModel> column)
    {
        builder.OpenElement(25, "div");
        builder.OpenElement(26, "div");
        builder.AddAttribute(27, "class", "dropdown-item pb-0 pt-1");
        builder.OpenComponent<EditForm>(28);
        builder.AddAttribute(29, "Model", column);
        builder.AddAttribute(30, "class", "row ml-1");
        builder.AddEventPreventDefaultAttribute(31, "onclick", true);
        builder.AddAttribute(32, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
        {
            formBuilder.AddMarkupContent(33, "<a><i class=\"far fa-ellipsis-v mr-0\"></i></a>\n");
            formBuilder.OpenComponent<InputSwitch>(34);
            formBuilder.AddAttribute(35, "Css", "mb-0");
            formBuilder.AddAttribute(36, "OnColor", "success");
            formBuilder.AddAttribute(37, "OffColor", "danger");
            formBuilder.AddAttribute(38, "OnIcon", "fas fa-check");
            formBuilder.AddAttribute(39, "OffIcon", "fas fa-times");
            formBuilder.AddAttribute(40, "LabelWidth", 32);
            formBuilder.AddAttribute(41, "HandleWidth", 32);
            formBuilder.AddAttribute(42, "Height", 20);
            formBuilder.AddAttribute(43, "Value", column.Visible);
            formBuilder.AddAttribute(44, "ValueExpression", (Expression<Func<bool>>)(() => column.Visible));
            formBuilder.AddAttribute(45, "ValueChanged", EventCallback.Factory.Create<bool>(this, v => OnVisibilityChanged(column, v)));
            formBuilder.CloseComponent();
            formBuilder.AddMarkupContent(46, "\n");
            formBuilder.OpenElement(47, "span");
            // The localizer key is the column name, a '|', and the column name again.
            formBuilder.AddContent(48, T[column.GetName() + "|" + column.GetName()].Value);
            formBuilder.CloseElement();
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// The header strip appears only in card mode and requires CardHeader, even when registered
    /// columns supply the cells. The card container is hidden from the md breakpoint up when the
    /// table is also shown. The no-results text appears only after a load, not while Data is still
    /// null.
    /// </summary>
    private void BuildCards(RenderTreeBuilder builder)
    {
        if (CardHeader != null && !ShowGridView)
        {
            builder.OpenElement(89, "div");
            builder.AddAttribute(90, "class", "navbar navbar-card navbar-light navbar-expand-md navbar-component rounded mb-2 p-0");
            builder.AddAttribute(91, "style", "overflow-x: auto;");
            builder.OpenElement(92, "table");
            builder.AddAttribute(93, "class", "table dataTable no-footer");
            builder.OpenElement(94, "thead");
            if (HasColumnConfig())
            {
                builder.OpenElement(95, "tr");
                foreach (IColumn<TModel> column in _columns.Where(c => c.Visible))
                    builder.AddContent(96, column.GridHeader);
                builder.CloseElement();
            }
            else
            {
                builder.AddContent(97, CardHeader(HeaderContext));
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.OpenElement(98, "div");
        builder.AddAttribute(99, "class", "query-grid-container query-card mb-3 mr-0 " + (ShowGridView && Card != null ? "d-md-none" : "") + " query-grid-pager-" + PagerStyle.ToString().ToLower());
        if (Data?.Results != null && Data.Results.Any())
        {
            builder.OpenElement(100, "div");
            builder.AddAttribute(101, "class", "h-auto w-100 row");
            foreach (TModel item in Data.Results)
                builder.AddContent(102, Card(item));
            builder.CloseElement();
        }
        else if (Data != null && (Data.Results == null || Data.Results.Count == 0))
        {
            builder.OpenElement(103, "div");
            builder.AddAttribute(104, "class", "col-sm-12 h-100 d-table");
            builder.OpenElement(105, "h1");
            builder.AddAttribute(106, "class", "d-table-cell align-middle text-center font-weight-bold");
            builder.AddContent(107, NoResultsMessage ?? T["NoResultsFoundMessage|No Results Found"].Value);
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
    }

    /// <summary>
    /// The header and body are separate tables inside the scroll wrappers. When cards exist, the
    /// table is hidden below the md breakpoint. Unlike the cards, the no-results text also appears
    /// before the first load.
    /// </summary>
    private void BuildTable(RenderTreeBuilder builder)
    {
        builder.OpenElement(108, "div");
        builder.AddAttribute(109, "class", "query-grid-container card " + (Card != null ? "d-none d-md-block" : "") + " query-grid-pager-" + PagerStyle.ToString().ToLower() + " align-content-start");
        builder.OpenElement(110, "div");
        builder.AddAttribute(111, "class", "dataTables_scroll");
        builder.OpenElement(112, "div");
        builder.AddAttribute(113, "class", "dataTables_scrollHead");
        builder.OpenElement(114, "div");
        builder.AddAttribute(115, "class", "dataTables_scrollHeadInner");
        builder.OpenElement(116, "table");
        builder.AddAttribute(117, "class", "table dataTable no-footer");
        builder.OpenElement(118, "thead");
        if (HasColumnConfig())
        {
            builder.OpenElement(119, "tr");
            foreach (IColumn<TModel> column in _columns.Where(c => c.Visible))
                builder.AddContent(120, column.GridHeader);
            builder.CloseElement();
        }
        else if (Header != null)
        {
            builder.AddContent(121, Header(HeaderContext));
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        if (Data?.Results != null && Data.Results.Any())
        {
            builder.OpenElement(122, "div");
            // The body uses a different class when there is no pager below it.
            builder.AddAttribute(123, "class", PagerStyle != default(PagerStyle) ? "dataTables_scrollBody" : "dataTables_scrollBody_nopager");
            builder.AddAttribute(124, "onscroll", EventCallback.Factory.Create<EventArgs>(this, OnBodyScrolling));
            builder.OpenElement(125, "table");
            builder.AddAttribute(126, "class", "table dataTable no-footer");
            builder.OpenElement(127, "tbody");
            foreach (TModel model in Data.Results)
                BuildRow(builder, model);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(141, "div");
            builder.AddAttribute(142, "class", "row h-100");
            builder.OpenElement(143, "div");
            builder.AddAttribute(144, "class", "col-sm-12 h-100 d-table");
            builder.OpenElement(145, "h1");
            builder.AddAttribute(146, "class", "d-table-cell align-middle text-center font-weight-bold");
            builder.AddContent(147, NoResultsMessage ?? T["NoResultsFoundMessage|No Results Found"].Value);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// With multi-selection on, each row gets a highlight for selected rows, a mousedown handler
    /// for selecting and a double-click handler. Without it, rows built from registered columns get
    /// only the double-click handler. A Row fragment without registered columns is emitted bare, so
    /// it must supply its own tr, and no handlers are attached.
    /// </summary>
    private void BuildRow(RenderTreeBuilder builder, TModel model)
    {
        if (MultiRowSelection)
        {
            builder.OpenElement(128, "tr");
            // While ctrl is held, text selection is switched off so that ctrl-clicks do not
            // highlight cell text.
            builder.AddAttribute(129, "style", "cursor: " + (MultiRowSelection ? "pointer;" : "default;") + " " + (_ctrlDown ? "user-select: none;-moz-user-select: none;-webkit-text-select: none;-webkit-user-select: none;" : ""));
            builder.AddAttribute(130, "class", " " + (_selectedModels.Exists(x => IsInstance(x!, model)) ? "bg-primary bg-opacity-25" : ""));
            builder.AddAttribute(131, "onmousedown", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectModel(model)));
            builder.AddAttribute(132, "ondblclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnDefaultAction(model)));
            if (HasColumnConfig())
            {
                foreach (IColumn<TModel> column in _columns.Where(c => c.Visible))
                    builder.AddContent(134, column.GridRow(model));
            }
            else if (Row != null)
            {
                builder.AddContent(135, Row(model));
            }
            builder.CloseElement();
        }
        else if (HasColumnConfig())
        {
            builder.OpenElement(136, "tr");
            builder.AddAttribute(137, "style", "cursor:pointer;)");
            builder.AddAttribute(138, "ondblclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnDefaultAction(model)));
            foreach (IColumn<TModel> column in _columns.Where(c => c.Visible))
                builder.AddContent(139, column.GridRow(model));
            builder.CloseElement();
        }
        else if (Row != null)
        {
            builder.AddContent(140, Row(model));
        }
    }

    /// <summary>
    /// The pager sits inside an EditForm over the grid, because the InputSelect and InputSwitch
    /// inside need an EditContext.
    /// </summary>
    private void BuildPager(RenderTreeBuilder builder)
    {
        builder.OpenElement(148, "div");
        builder.AddAttribute(149, "class", "navbar navbar-light navbar-expand-md navbar-component rounded");
        builder.OpenComponent<EditForm>(150);
        builder.AddAttribute(151, "Model", this);
        builder.AddAttribute(152, "style", "width:100%;");
        builder.AddAttribute(153, "ChildContent", (RenderFragment<EditContext>)(context => pagerBuilder => BuildPagerContent(pagerBuilder)));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// The region gives the select its own sequence space, so it can be emitted twice, at 165 for
    /// small screens and at 217 for the desktop bar, with the same inner numbers 0 to 9.
    /// </summary>
    private void BuildPageSizeSelect(RenderTreeBuilder builder, int sequence, IEnumerable<int> pageSizes)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<InputSelect<int>>(0);
        builder.AddAttribute(1, "class", "form-control");
        builder.AddAttribute(2, "ValueChanged", EventCallback.Factory.Create<int>(this, OnPageSizeChanged));
        // InputSelect needs ValueExpression to identify the bound field; the actual update goes
        // through OnPageSizeChanged, which also returns to the first page.
        builder.AddAttribute(3, "ValueExpression", (Expression<Func<int>>)(() => PageSize));
        builder.AddAttribute(4, "Value", PageSize);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(optionBuilder =>
        {
            foreach (int size in pageSizes)
            {
                optionBuilder.OpenElement(6, "option");
                optionBuilder.AddAttribute(7, "value", size);
                optionBuilder.AddAttribute(8, "selected", PageSize == size);
                optionBuilder.AddContent(9, size);
                optionBuilder.CloseElement();
            }
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private void BuildPagerContent(RenderTreeBuilder builder)
    {
        IEnumerable<int> pageSizes = new[] {10, 25, 50, 75, 100, 150, 200, 250, 500, 1000}
            .Distinct()
            .Where(p => p > 0)
            .OrderBy(i => i);

        builder.OpenElement(154, "div");
        builder.AddAttribute(155, "class", "d-md-none");
        builder.OpenElement(156, "div");
        builder.AddAttribute(157, "class", "bg-white d-flex justify-content-between align-items-center");
        builder.OpenElement(158, "div");
        builder.OpenElement(159, "span");
        builder.AddAttribute(160, "class", "navbar-text mr-3");
        builder.AddContent(161, T["ShowMessage|Show:"].Value);
        builder.CloseElement();
        builder.AddMarkupContent(162, "\n");
        builder.OpenElement(163, "div");
        builder.AddAttribute(164, "class", "form-check form-check-inline form-check-light mb-0 mt-1");
        BuildPageSizeSelect(builder, 165, pageSizes);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(175, "\n");
        builder.OpenElement(176, "div");
        builder.AddAttribute(177, "class", "navbar-collapse collapse " + (PagerStyle == PagerStyle.Small ? "justify-content-md-center" : ""));
        builder.AddAttribute(178, "id", "QueryGridFooterNavBar" + Id);

        builder.OpenElement(179, "ul");
        builder.AddAttribute(180, "class", "nav navbar-nav");
        // The card/grid switch appears only when columns have registered, Card is set and the
        // pager is Large.
        if (_columns.Count > 0 && Card != null && PagerStyle == PagerStyle.Large)
        {
            builder.OpenElement(181, "li");
            builder.AddAttribute(182, "class", "nav-item mt-1 d-none d-md-block");
            builder.OpenComponent<InputSwitch>(183);
            builder.AddAttribute(184, "OnColor", "default");
            builder.AddAttribute(185, "OffColor", "primary");
            builder.AddAttribute(186, "OnText", T["InputSwitchCardLabel|Card"].Value);
            builder.AddAttribute(187, "OffText", T["InputSwitchGridLabel|Grid"].Value);
            builder.AddAttribute(188, "Value", ShowGridView);
            builder.AddAttribute(189, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => ShowGridView = value));
            builder.AddAttribute(190, "ValueExpression", (Expression<Func<bool>>)(() => ShowGridView));
            builder.CloseComponent();
            builder.CloseElement();
        }
        builder.OpenElement(191, "li");
        builder.AddAttribute(192, "class", "nav-item mt-1 d-none d-md-block mr-2");
        builder.OpenElement(193, "button");
        builder.AddAttribute(194, "type", "button");
        builder.AddAttribute(195, "class", "btn btn-outline bg-primary border-primary text-primary-800 btn-icon");
        builder.AddAttribute(196, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnRefresh));
        builder.OpenElement(197, "i");
        builder.AddAttribute(198, "class", "far fa-sync-alt " + (Loading ? "spinner" : ""));
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(199, "\n");
        builder.OpenElement(200, "li");
        builder.AddAttribute(201, "class", "nav-item d-none d-md-block");
        builder.OpenElement(202, "span");
        builder.AddAttribute(203, "class", "navbar-text mr-3");
        builder.AddContent(204, GetSummaryText("ShowingMessage|Showing {0} to {1} of {2} entries"));
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(205, "\n");
        builder.OpenElement(206, "ul");
        builder.AddAttribute(207, "class", "navbar-nav ml-auto");
        builder.AddAttribute(208, "style", "flex-direction:row;");
        // Only the Large pager shows the page-size selector on the desktop bar; the small-screen
        // selector is always shown.
        if (PagerStyle == PagerStyle.Large)
        {
            builder.OpenElement(209, "li");
            builder.AddAttribute(210, "class", "nav-item");
            builder.OpenElement(211, "span");
            builder.AddAttribute(212, "class", "navbar-text mr-3");
            builder.AddContent(213, T["ShowMessage|Show:"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(214, "\n");
            builder.OpenElement(215, "div");
            builder.AddAttribute(216, "class", "form-check form-check-inline form-check-light mb-0 mt-1");
            BuildPageSizeSelect(builder, 217, pageSizes);
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.OpenElement(227, "li");
        builder.AddAttribute(228, "class", "nav-item mt-1 mb-1");
        builder.OpenElement(229, "div");
        builder.AddAttribute(230, "class", "form-check form-check-inline form-check-light mb-0");
        builder.OpenElement(231, "a");
        // The link is styled as disabled on the first page; a click still goes through
        // OnCurrentPageChanged, which clamps the page.
        builder.AddAttribute(232, "class", "btn btn-white previous " + (CurrentPage == 0 ? "disabled" : ""));
        builder.AddAttribute(233, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnCurrentPageChanged(CurrentPage - 1)));
        builder.AddMarkupContent(234, "←");
        builder.CloseElement();
        builder.AddMarkupContent(235, "\n");

        builder.OpenElement(236, "span");
        // The window covers CurrentPage - 1 to CurrentPage + 2 on Large and to CurrentPage + 1 on
        // Small, and is shifted at the edges. Example on Large: page 0 gives pages 0 to 3; with
        // TotalPages 10 and page 9, last is capped at 9 and first becomes 6; with TotalPages 2,
        // pages 0 to 1; with TotalPages 0, no page links.
        int visiblePages = PagerStyle == PagerStyle.Small ? 3 : 4;
        int lastPage = CurrentPage + (PagerStyle == PagerStyle.Small ? 1 : 2);
        int firstPage = CurrentPage - 1;
        if (firstPage < 0)
        {
            lastPage += Math.Abs(firstPage);
            firstPage = 0;
        }
        if (lastPage > TotalPages - 1)
        {
            lastPage = TotalPages - 1;
            firstPage = lastPage - visiblePages + 1;
        }
        if (firstPage < 0)
            firstPage = 0;
        for (int i = firstPage; i <= lastPage; i++)
        {
            // The copy gives each click handler its own page number; capturing the shared for-loop
            // variable would make every link use its final value.
            int page = i;
            builder.OpenElement(237, "a");
            builder.AddAttribute(238, "class", CurrentPage == i ? "btn btn-primary text-white" : "btn btn-white");
            builder.AddAttribute(239, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnCurrentPageChanged(page)));
            // Page indices are zero-based inside the grid and are shown to the user starting at 1.
            builder.AddContent(240, i + 1);
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.AddMarkupContent(241, "\n");
        builder.OpenElement(242, "a");
        // The link is styled as disabled on the last page; with TotalPages 0 it stays enabled, but
        // OnCurrentPageChanged clamps the page back to 0.
        builder.AddAttribute(243, "class", "btn btn-white next " + (CurrentPage == TotalPages - 1 ? "disabled" : ""));
        builder.AddAttribute(244, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnCurrentPageChanged(CurrentPage + 1)));
        builder.AddMarkupContent(245, "→");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }
}
