/*
 * Lists buildings in a full-size administration modal, as rows in a query grid or as cards.
 * BuildRenderTree places a Block, an ErrorSummary and the grid, and captures references to each so
 * later handlers can use them. The grid draws its columns, filter bar, empty message and cards
 * through the Render methods here, which share one row menu and one status badge. Create, edit and
 * delete each open a further modal and then refresh the captured grid. OnInitialized fills the
 * status filter list before any render, and OnParametersSetAsync loads areas on each parameter
 * set.
 */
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
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;
using Velvobex.Portal.Blazor.Shared.Components.Modals;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain.Location.Commands;
using Velvobex.Portal.ServiceModel.Domain.Location.Models;
using Velvobex.Portal.ServiceModel.Domain.Location.Queries;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;
using System.Linq.Expressions;

namespace Velvobex.Portal.Blazor.Modals.Administration.Settings;

[AdministrationModal("Buildings",
                     "Configuration",
                     "building",
                     ModalSize.ExtraLarge,
                     true,
                     new[] { "Administrator", "Data Administrator", "GodMode", "Location Editor" },
                     true,
                     false,
                     HasSaveButton = false,
                     Size = ModalSize.FullSize
                    )]
[ModelsModal(typeof(BuildingsModel), "/Settings/Buildings")]
[StringLocalizerKey("Buildings")]
public class BuildingsModal : AdministrationComponent
{
    // The whole comma-joined string is one key into the grid's filter context. The search input
    // reads and writes under this exact key, so both sides must use the same constant.
    private const string SearchFilterKey = "NameContains,CodeContains,UPRNContains,AliasContains,AddressContains,PostcodeContains,ContactNameContains,ContactNumberContains,AreaNameContains,DataGroupNameContains";

    [Inject] IStringLocalizer<BuildingsModal> T { get; set; } = null!;

    // Handed to the grid as its Query. Its AllBuildings flag decides whether the status filter
    // buttons are drawn.
    private GetBuildings getClientRequests = new ();

    // Replaced by the captured grid instance during rendering. Create, edit and delete all refresh
    // through this field, and the area dropdown receives it.
    private QueryGrid<BuildingsModel> queryGrid = new ();

    // Filled once in OnInitialized, in the order Enum.GetNames returns. That order is ascending
    // underlying value.
    private List<BuildingStatus> statusFilters = new ();

    // Loaded again from the service each time parameters are set.
    private QueryList<AreaModel> _areas = new ();

    private List<string> _areaFilters = new ();

    private BuildingsModel selectedBuildingModel = null;
    // Assigned by the reference capture in BuildRenderTree. The delete handler uses it to clear
    // and show errors.
    private ErrorSummary? _errorSummary = null!;

    // Fixed sequence literals let the renderer match each frame across renders. The grid is wired
    // with edit as its default row action and SetGridFilters as its filter reset.
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Block>(0);
        builder.AddAttribute(1, "ShowOnLoad", false);
        // Block is a member of the base component. The capture hands it the rendered instance.
        builder.AddComponentReferenceCapture(2, value => Block = (Block)value);
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\r\n");
        builder.OpenComponent<ErrorSummary>(4);
        builder.AddComponentReferenceCapture(5, value => _errorSummary = (ErrorSummary)value);
        builder.CloseComponent();
        builder.AddMarkupContent(6, "\r\n");
        builder.OpenComponent<QueryGrid<BuildingsModel>>(7);
        builder.AddAttribute(8, "Query", getClientRequests);
        builder.AddAttribute(9, "DefaultSort", "Code");
        builder.AddAttribute(10, "PageSize", 50);
        builder.AddAttribute(11, "DefaultPageSize", 50);
        builder.AddAttribute(12, "DefaultAction", EventCallback.Factory.Create<BuildingsModel>(this, OnEditBuilding));
        builder.AddAttribute(13, "DefaultGridView", true);
        builder.AddAttribute(14, "ResetFilters", EventCallback.Factory.Create<QueryGrid<BuildingsModel>>(this, SetGridFilters));
        builder.AddAttribute(15, "Columns", new RenderFragment(RenderColumns));
        builder.AddAttribute(16, "Filter", new RenderFragment<FilterContext<BuildingsModel>>(RenderFilter));
        builder.AddAttribute(17, "NoRows", new RenderFragment(RenderNoRows));
        // The card header fragment ignores its context and renders nothing.
        builder.AddAttribute(18, "CardHeader", new RenderFragment<HeaderContext<BuildingsModel>>(cardHeader => _ => { }));
        builder.AddAttribute(19, "Card", new RenderFragment<BuildingsModel>(RenderCard));
        builder.AddComponentReferenceCapture(20, value => queryGrid = (QueryGrid<BuildingsModel>)value);
        builder.CloseComponent();
    }

    // Draws the row menu column and the status badge column. The plain property columns follow
    // through AddPropertyColumn.
    private void RenderColumns(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MenuColumn<BuildingsModel>>(0);
        builder.AddAttribute(1, "Name", T["Global_ButtonEdit|Edit"].Value);
        builder.AddAttribute(2, "Size", 1);
        builder.AddAttribute(3, "Menu", new RenderFragment<BuildingsModel>(building =>
            RenderRowMenu(building, T["GridEdit|Edit"].Value, T["GridDelete|Delete"].Value)));
        builder.CloseComponent();
        builder.AddMarkupContent(4, "\r\n\r\n");
        builder.OpenComponent<CustomColumn<BuildingsModel, string>>(5);
        builder.AddAttribute(6, "Property", (Expression<Func<BuildingsModel, string>>)(item => item.BuildingStatus));
        builder.AddAttribute(7, "Size", 2);
        builder.AddAttribute(8, "Name", T["BuildingStatusFieldLabel|Building Status"].Value);
        builder.AddAttribute(9, "Custom", new RenderFragment<BuildingsModel>(building =>
            RenderStatusBadge(building.GetBuildingStatus(), building.GetBuildingStatus())));
        builder.CloseComponent();

        // Each helper call uses six sequence numbers, from sequence to sequence+5. Starting at 10
        // and stepping by 6 keeps every call's range apart: Code uses 10–15, Name 16–21, and so on
        // up to DataGroupName at 88–93. A new column must keep this spacing.
        AddPropertyColumn(builder, 10, t => t.Code, 2);
        AddPropertyColumn(builder, 16, t => t.Name, 4);
        AddPropertyColumn(builder, 22, t => t.AreaName, 4, T["AreaNameFieldLabel|Area"].Value);
        AddPropertyColumn(builder, 28, t => t.Address, 8);
        AddPropertyColumn(builder, 34, t => t.Postcode, 2);
        AddPropertyColumn(builder, 40, t => t.ContactName, 2);
        AddPropertyColumn(builder, 46, t => t.ContactNumber, 2);
        AddPropertyColumn(builder, 52, t => t.Alias, 4, initialVisible: false);
        AddPropertyColumn(builder, 58, t => t.UPRN, 2, initialVisible: false);
        AddPropertyColumn(builder, 64, t => t.GIA, 2, initialVisible: false);
        AddPropertyColumn(builder, 70, t => t.NIA, 2, initialVisible: false);
        AddPropertyColumn(builder, 76, t => t.Longitude, 2, initialVisible: false);
        AddPropertyColumn(builder, 82, t => t.Latitude, 2, initialVisible: false);
        AddPropertyColumn(builder, 88, t => t.DataGroupName, 4, T["DataGroupFieldLabel|Data Group"].Value, false);
    }

    // Adds a newline, then a PropertyColumn for the given expression. Name and InitialVisible are
    // only set when they differ from their defaults here, so a column without a name gets no Name
    // attribute at all.
    private static void AddPropertyColumn<TValue>(RenderTreeBuilder builder, int sequence, Expression<Func<BuildingsModel, TValue>> property, int size, string? name = null, bool initialVisible = true)
    {
        builder.AddMarkupContent(sequence, "\r\n");
        builder.OpenComponent<PropertyColumn<BuildingsModel, TValue>>(sequence + 1);
        builder.AddAttribute(sequence + 2, "Property", property);
        builder.AddAttribute(sequence + 3, "Size", size);
        // Sequence+4 and sequence+5 are reserved even when skipped, so the frame numbers stay
        // stable whichever optional attributes appear.
        if (name != null)
        {
            builder.AddAttribute(sequence + 4, "Name", name);
        }
        if (!initialVisible)
        {
            builder.AddAttribute(sequence + 5, "InitialVisible", false);
        }
        builder.CloseComponent();
    }

    // Shared by the grid's menu column and each card. The labels come in as arguments, so each
    // view can use its own localizer keys.
    private RenderFragment RenderRowMenu(BuildingsModel building, string editLabel, string deleteLabel) => builder =>
    {
        builder.OpenComponent<DropdownMenu>(0);
        builder.AddAttribute(1, "Icon", "bars");
        builder.AddAttribute(2, "DropdownDirection", "left");
        builder.AddAttribute(3, "ChildContent", new RenderFragment(items =>
        {
            items.OpenComponent<DropdownItem>(4);
            items.AddAttribute(5, "Icon", "edit");
            // Each lambda captures its own building, so a row's items act on that row's model and
            // not on the last one rendered.
            items.AddAttribute(6, "OnClick", EventCallback.Factory.Create(this, () => OnEditBuilding(building)));
            items.AddAttribute(7, "IconColour", "warning");
            items.AddAttribute(8, "ChildContent", new RenderFragment(content => content.AddContent(9, editLabel)));
            items.CloseComponent();
            items.AddMarkupContent(10, "\r\n");
            items.OpenComponent<DropdownItem>(11);
            items.AddAttribute(12, "Icon", "trash-alt");
            items.AddAttribute(13, "OnClick", EventCallback.Factory.Create(this, () => OnDeleteBuilding(building)));
            items.AddAttribute(14, "IconColour", "danger");
            items.AddAttribute(15, "ChildContent", new RenderFragment(content => content.AddContent(16, deleteLabel)));
            items.CloseComponent();
        }));
        builder.CloseComponent();
    };

    // Enum.Parse<BuildingStatus> is case-sensitive and throws when the status is not a member
    // name, including null. Any caller must pass a valid name.
    private RenderFragment RenderStatusBadge(string status, string label) => builder =>
    {
        builder.OpenComponent<StatusBadge>(0);
        builder.AddAttribute(1, "Colour", GetHtmlColor<BuildingStatus>(Enum.Parse<BuildingStatus>(status)));
        builder.AddAttribute(2, "Title", label);
        builder.AddAttribute(3, "ChildContent", new RenderFragment(content =>
        {
            content.OpenElement(4, "span");
            content.AddAttribute(5, "style", "font-size: .8125rem;");
            content.AddContent(6, label);
            content.CloseElement();
        }));
        builder.CloseComponent();
    };

    // Builds the filter bar: a free-text search, status toggles, an area dropdown, and two add
    // buttons. All filter state lives in the FilterContext passed in by the grid.
    private RenderFragment RenderFilter(FilterContext<BuildingsModel> filters) => builder =>
    {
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
        builder.AddAttribute(10, "placeholder", T["Global_SearchFilterLabel|Type to filter..."].Value);
        // Shows the current text stored under the search key, formatted for the input.
        builder.AddAttribute(11, "value", BindConverter.FormatValue(filters[SearchFilterKey].Filter));
        // The binder writes each input event straight into the filter, so the grid sees every
        // keystroke. SetUpdatesAttributeName tells the renderer that this event changes the value
        // attribute.
        builder.AddAttribute(12, "oninput", EventCallback.Factory.CreateBinder(this, value => filters[SearchFilterKey].Filter = value, filters[SearchFilterKey].Filter));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.AddMarkupContent(13, "\r\n");
        builder.AddMarkupContent(14, "<div class=\"form-control-feedback\"><i class=\"far fa-search text-muted font-size-base\"></i></div>");
        builder.CloseElement();
        builder.CloseElement();

        // Status buttons are left out when the query covers all buildings.
        if (getClientRequests != null && !getClientRequests.AllBuildings)
        {
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "d-none d-md-flex justify-content-between align-items-center d-md-none");
            // One FilterButton per status, in statusFilters order. Each button is coloured by
            // GetHtmlColor for its status.
            foreach (var status in statusFilters)
            {
                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "nav-item m-1");
                builder.OpenElement(19, "div");
                builder.AddAttribute(20, "class", "form-check form-check-inline form-check-light");
                builder.OpenComponent<FilterButton>(21);
                builder.AddAttribute(22, "Colour", GetHtmlColor<BuildingStatus>(status));
                // Marks the button active while its status name is among the toggled values of
                // BuildingStatusFilter.
                builder.AddAttribute(23, "CustomClass", filters["BuildingStatusFilter"].HasToggleFilter(status.ToString()) ? "active" : "");
                builder.AddAttribute(24, "OnClick", EventCallback.Factory.Create(this, () => filters["BuildingStatusFilter"].ToggleFilter(status.ToString(), true)));
                builder.AddAttribute(25, "ChildContent", new RenderFragment(content =>
                    content.AddContent(26, T["BuildingStatus" + status.ToDescription() + "|" + status.ToDescription()].Value)));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        // The Area dropdown lists AreasModel items by Id and Name. OnGetRequest ignores the ids it
        // receives and always builds a fresh GetAreas query.
        builder.OpenComponent<DropDownFilter<AreasModel, BuildingsModel>>(27);
        builder.AddAttribute(28, "QueryGrid", queryGrid);
        builder.AddAttribute(29, "Name", "Area");
        builder.AddAttribute(30, "T", T);
        builder.AddAttribute(31, "GetId", new Func<AreasModel, string>(area => area.Id));
        builder.AddAttribute(32, "GetName", new Func<AreasModel, string>(area => area.Name));
        builder.AddAttribute(33, "OnGetRequest", new Func<List<string>, IQuery<QueryList<AreasModel>>>(ids => new GetAreas()));
        builder.CloseComponent();
        builder.AddMarkupContent(34, "\r\n\r\n");

        builder.OpenElement(35, "li");
        builder.AddAttribute(36, "class", "nav-item m-1 w-auto ml-auto");
        // Two add buttons share OnCreateBuilding. The wide one with text shows from the md
        // breakpoint up, and the icon-only one shows below it.
        builder.OpenElement(37, "button");
        builder.AddAttribute(38, "type", "button");
        builder.AddAttribute(39, "class", "btn btn-primary d-none d-md-inline");
        builder.AddAttribute(40, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCreateBuilding));
        builder.AddMarkupContent(41, "<i class=\"far fa-plus mr-2\"></i> ");
        builder.AddContent(42, T["AddBuildingButton|Add Building"].Value);
        builder.CloseElement();
        builder.AddMarkupContent(43, "\r\n");
        builder.OpenElement(44, "button");
        builder.AddAttribute(45, "type", "button");
        builder.AddAttribute(46, "class", "btn btn-primary d-inline d-md-none");
        builder.AddAttribute(47, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCreateBuilding));
        builder.AddMarkupContent(48, "<i class=\"far fa-plus\"></i>");
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    };

    // Shown by the grid in place of rows when there is no data. The cell spans the full width with
    // col-12.
    private void RenderNoRows(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "td");
        builder.AddAttribute(1, "class", "d-inline-block col-12");
        builder.AddContent(2, T["Global_NoDataFoundMessage|No Data Found"].Value);
        builder.CloseElement();
    }

    // A clickable card that opens the edit modal. Code and name are at the top, with the badge and
    // row menu on the right and contact details below.
    private RenderFragment RenderCard(BuildingsModel building) => builder =>
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "col-sm-12 col-md-6 col-lg-6 col-xl-3");
        builder.AddAttribute(2, "style", "margin-bottom:10px; margin-top:10px;");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "card card-body cursor-pointer");
        // A click anywhere on the card edits this building, the same action as the grid's default
        // row action.
        builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnEditBuilding(building)));

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "d-flex row justify-content-between");
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "col-5");
        builder.OpenElement(10, "h6");
        builder.AddAttribute(11, "class", "text-truncate");
        builder.AddAttribute(12, "title", building.Code);
        builder.AddContent(13, building.Code);
        builder.CloseElement();
        builder.AddMarkupContent(14, "\r\n");
        builder.OpenElement(15, "strong");
        builder.AddAttribute(16, "class", "text-truncate");
        builder.AddAttribute(17, "title", building.Name);
        builder.AddContent(18, building.Name);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(19, "\r\n");
        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "col-5");
        builder.AddAttribute(22, "style", "text-align: end;");
        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "class", "row justify-content-end align-items-center");
        // The badge is skipped when BuildingStatus is null. Its colour comes from
        // GetBuildingStatus(), while its label is the raw BuildingStatus value.
        if (building.BuildingStatus != null)
        {
            builder.AddContent(25, RenderStatusBadge(building.GetBuildingStatus(), building.BuildingStatus));
        }
        builder.AddContent(26, RenderRowMenu(building, T["EditOptionLabel|Edit"].Value, T["DeleteOptionLabel|Delete"].Value));
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // A thin rule separates the header from the details.
        builder.AddMarkupContent(27, "\r\n<hr class=\"m-0 mb-1 mt-1\">\r\n");
        builder.OpenElement(28, "div");
        builder.AddAttribute(29, "class", "overflow-hidden");
        // A fixed 3em height with overflow hidden cuts long addresses, so cards stay the same
        // height. The title attribute still holds the full text.
        builder.AddAttribute(30, "style", "height: 3em;");
        builder.OpenElement(31, "p");
        builder.AddAttribute(32, "class", "text-muted text-wrap");
        builder.AddAttribute(33, "title", building.Address);
        builder.AddContent(34, "Address: ");
        builder.AddContent(35, building.Address);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(36, "\r\n");
        builder.OpenElement(37, "p");
        builder.AddAttribute(38, "class", "text-muted text-truncate");
        builder.AddAttribute(39, "title", building.Postcode);
        builder.AddContent(40, "Postcode: ");
        builder.AddContent(41, building.Postcode);
        builder.CloseElement();
        builder.AddMarkupContent(42, "\r\n");
        builder.OpenElement(43, "p");
        builder.AddAttribute(44, "class", "text-muted text-truncate");
        builder.AddAttribute(45, "title", building.ContactName);
        builder.AddContent(46, "Contact Name: ");
        builder.AddContent(47, building.ContactName);
        builder.CloseElement();
        builder.AddMarkupContent(48, "\r\n");
        builder.OpenElement(49, "p");
        builder.AddAttribute(50, "class", "text-muted text-truncate");
        builder.AddAttribute(51, "title", building.ContactNumber);
        builder.AddContent(52, "Contact No.: ");
        builder.AddContent(53, building.ContactNumber);
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    };

    // Runs once, before the first render, so the status buttons can be drawn on that render.
    protected override void OnInitialized()
    {
        foreach (var enumValue in Enum.GetNames(typeof(BuildingStatus)).ToList())
        {
            // A name taken from GetNames always parses back to its own value. The TryParse guard
            // never drops an entry here.
            if (Enum.TryParse(enumValue, out BuildingStatus status))
            {
                statusFilters.Add(status);
            }
        }
    }

    // The base runs first so anything it sets up is ready before Client is used.
    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();

        //Get ApiAreas
        _areas = await Client.GetAsync<QueryList<AreaModel>>(new GetAreas());

        // Area names are appended to _areaFilters for each area returned.
        foreach (var area in _areas.Results)
        {
            _areaFilters.Add(area.Name);
        }
    }

    // Filter grid by status _BuildingStatusFilter
    private async Task SetGridFilters(QueryGrid<BuildingsModel> queryGrid)
    {
        //Default filter to only show Active and Maintenance BuildingModels
        await queryGrid.FilterContext["BuildingStatusFilter"].ToggleFilter(BuildingStatus.Active.ToString());
        // Both toggles are awaited one after another, so Active is applied before Maintenance.
        await queryGrid.FilterContext["BuildingStatusFilter"].ToggleFilter(BuildingStatus.Maintenance.ToString());
    }

    // Opens BuildingModal with a fresh GUID string as the new building's Id. The grid is refreshed
    // afterwards whether or not anything was saved.
    private async Task OnCreateBuilding()
    {
        // ShowModal comes from the base component.
        await ShowModal<BuildingModal>(new { Id = System.Guid.NewGuid().ToString() });
        await queryGrid.Refresh();
    }

    private async Task OnEditBuilding(BuildingsModel model)
    {
        // Opens BuildingModal for the chosen row with its existing Id, at ExtraLarge size.
        var dialog = Modal.Show<BuildingModal>("BuildingsCreateUpdate", new { Id = model.Id }, new ModalOptions
        {
            Size = ModalSize.ExtraLarge
        });

        // Only a result that was not cancelled triggers a refresh, so closing the dialog leaves
        // the grid as it was.
        if (!(await dialog.Result).Cancelled)
        {
            await queryGrid.Refresh();
        }
    }

    private async Task OnDeleteBuilding(BuildingsModel model)
    {
        // Waits for the confirmation modal's result before anything is deleted.
        var result = await Modal.Show<ConfirmModal>("Confirm Cancellation", new
        {
            Title = T["DeleteBuildingWarning|Are you sure you want to do this?"].Value,
            Message = T["DeleteBuildingWarningMessage|This will be permanently deleted and cannot be recovered"].Value,
            UseInBuiltIcon = true,
            UseStandardModal = true
        }).Result;

        // The && short-circuits, so the bool cast of Data runs only on results that were not
        // cancelled.
        if (!result.Cancelled && (bool)result.Data)
        {
            // Old errors are cleared first, so only the result of this delete attempt is shown.
            _errorSummary.ClearErrors();

            try
            {
                // Sends DeleteBuilding with the row's Id through the base component's Client.
                await Client.PostAsync<DeleteBuilding>(new DeleteBuilding{ BuildingId=model.Id });
            }
            catch (WebServiceException ex)
            {
                // Only WebServiceException is caught and shown in the summary. Any other exception
                // leaves the method before the refresh.
                _errorSummary.DisplayErrors(ex);
            }
            
            // Runs after a successful delete and after a caught service error, so the grid
            // reflects whatever the server now holds.
            await queryGrid.Refresh();
        }
    }
}
