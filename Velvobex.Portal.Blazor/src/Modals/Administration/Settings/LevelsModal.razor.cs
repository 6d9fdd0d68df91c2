/*
 * Shows levels in a paged query grid, as either a table or a set of cards, with a text search, a
 * data-group drop-down filter and buttons to add a level. The render tree is built by hand:
 * BuildRenderTree points the grid at the GetLevels query and passes it the column, filter, card
 * and empty-row fragments. Each row menu and each card sends the user to the same edit and delete
 * handlers. Create and edit open LevelModal, and delete asks ConfirmModal before posting
 * DeleteLevel. Each handler then reloads the grid through the queryGrid reference that was
 * captured during rendering.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Shared.Components.Administration;
using Velvobex.Portal.Blazor.Shared.Components.Grids;
using Velvobex.Portal.Blazor.Shared.Components.Grids.Columns;
using Velvobex.Portal.Blazor.Shared.Components.Grids.Filters;
using Velvobex.Portal.Blazor.Shared.Components.Menus;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Command;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;
using Velvobex.Portal.Blazor.Shared.Components.Modals;
using Velvobex.Portal.Blazor.Shared.Extensions;
using Velvobex.Portal.Blazor.Shared.Services;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Commands;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Models;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Queries;
using Velvobex.Portal.ServiceModel.Domain.Location.Commands;
using Velvobex.Portal.ServiceModel.Domain.Location.Models;
using Velvobex.Portal.ServiceModel.Domain.Location.Queries;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.Blazor.Modals.Administration.Settings;
[AdministrationModal("Levels", "Configuration", "sort-circle", ModalSize.Large, true, new string[] { "Administrator", "Data Administrator", "GodMode", "Location Editor" }, true, false, HasSaveButton = false, Size = ModalSize.ExtraLarge)]
[ModelsModal(typeof(LevelsModel), "/Settings/Levels")]
[StringLocalizerKey("Levels")]
public class LevelsModal : AdministrationComponent
{
    // This one comma-joined string is the key for reading the search filter and also for writing
    // it. Because both sides use the same key, typed text goes back into the same filter entry
    // that the input displays.
    private const string SearchFilterFields = "DescriptionContains,CodeContains,DataGroupNameContains";

    [Inject] private IStringLocalizer<LevelsModal> T { get; set; }

    private ErrorSummary _errorSummary;
    // Starts as a separate placeholder instance. The reference capture in BuildRenderTree replaces
    // it with the grid that is actually rendered. The refresh calls and the drop-down filter
    // depend on that rendered grid.
    QueryGrid<LevelsModel> queryGrid = new();

    QueryList<DataGroupModel> dataGroups = new QueryList<DataGroupModel>();
   
    private List<string>? dataGroupFilters = new();

    // Blazor uses the sequence numbers to match frames between renders. Each call site therefore
    // keeps a fixed number, and the numbers only need to be unique within one builder.
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        RenderFragment columns = RenderColumns;
        RenderFragment<FilterContext<LevelsModel>> filter = RenderFilter;
        // This header fragment writes nothing, so cards are drawn without a header.
        RenderFragment<HeaderContext<LevelsModel>> cardHeader = header => headerBuilder => { };
        RenderFragment noRows = RenderNoRows;
        RenderFragment<LevelsModel> card = RenderCard;

        builder.OpenComponent<Block>(0);
        builder.AddAttribute(1, "ShowOnLoad", false);
        // Stores the rendered Block in the inherited Block property.
        builder.AddComponentReferenceCapture(2, value => Block = (Block)value);
        builder.CloseComponent();

        builder.OpenComponent<ErrorSummary>(3);
        builder.AddComponentReferenceCapture(4, value => _errorSummary = (ErrorSummary)value);
        builder.CloseComponent();

        builder.OpenComponent<QueryGrid<LevelsModel>>(5);
        builder.AddAttribute(6, "Query", typeof(GetLevels));
        // Sets the grid's default row action, which opens the same edit dialog used by the row
        // menu and the card click.
        builder.AddAttribute(7, "DefaultAction", EventCallback.Factory.Create<LevelsModel>(this, level => OnEditLevel(level)));
        // PageSize and DefaultPageSize are both 50, so the grid starts with 50 rows per page.
        builder.AddAttribute(8, "PageSize", 50);
        builder.AddAttribute(9, "DefaultPageSize", 50);
        builder.AddAttribute(10, "DefaultGridView", true);
        builder.AddAttribute(11, "DefaultSort", "GridSortOrder");
        builder.AddAttribute(12, "Columns", columns);
        builder.AddAttribute(13, "Filter", filter);
        builder.AddAttribute(14, "CardHeader", cardHeader);
        builder.AddAttribute(15, "NoRows", noRows);
        builder.AddAttribute(16, "Card", card);
        builder.AddComponentReferenceCapture(17, value => queryGrid = (QueryGrid<LevelsModel>)value);
        builder.CloseComponent();
    }

    // Adds five columns in this order: the menu, Code, Description, SortOrder and DataGroupName.
    // Only the Code column turns off sorting.
    private void RenderColumns(RenderTreeBuilder builder)
    {
        // Builds a separate menu fragment for each row. It uses the grid-specific label keys,
        // while RenderCard uses its own keys.
        RenderFragment<LevelsModel> menu = level => menuBuilder =>
            RenderLevelMenu(menuBuilder, level, T["GridEdit|Edit"].Value, T["GridDelete|Delete"].Value);

        builder.OpenComponent<MenuColumn<LevelsModel>>(0);
        builder.AddAttribute(1, "Name", T["Global_ButtonEdit|Edit"].Value);
        builder.AddAttribute(2, "Size", 1);
        builder.AddAttribute(3, "Menu", menu);
        builder.CloseComponent();

        // Each column is given an expression tree, not a compiled delegate.
        Expression<Func<LevelsModel, string>> code = level => level.Code;
        builder.OpenComponent<PropertyColumn<LevelsModel, string>>(4);
        builder.AddAttribute(5, "Property", code);
        builder.AddAttribute(6, "Size", 4);
        builder.AddAttribute(7, "Sorting", false);
        builder.CloseComponent();

        Expression<Func<LevelsModel, string>> description = level => level.Description;
        builder.OpenComponent<PropertyColumn<LevelsModel, string>>(8);
        builder.AddAttribute(9, "Property", description);
        builder.AddAttribute(10, "Size", 16);
        builder.CloseComponent();

        Expression<Func<LevelsModel, int>> sortOrder = level => level.SortOrder;
        builder.OpenComponent<PropertyColumn<LevelsModel, int>>(11);
        builder.AddAttribute(12, "Property", sortOrder);
        builder.AddAttribute(13, "Size", 2);
        builder.AddAttribute(14, "Name", T["SortOrderFieldLabel|Sort Order"].Value);
        builder.CloseComponent();

        Expression<Func<LevelsModel, string>> dataGroupName = level => level.DataGroupName;
        builder.OpenComponent<PropertyColumn<LevelsModel, string>>(15);
        builder.AddAttribute(16, "Property", dataGroupName);
        builder.AddAttribute(17, "Name", T["DataGroupFieldLabel|Data Group"].Value);
        builder.AddAttribute(18, "Size", 4);
        builder.AddAttribute(19, "InitialVisible", true);
        builder.CloseComponent();
    }

    // Returns a fragment for each FilterContext. The list holds the search box, the data-group
    // drop-down and two Add buttons that both call OnCreateLevel.
    private RenderFragment RenderFilter(FilterContext<LevelsModel> filter) => builder =>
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
        // The value comes from the filter entry, and oninput writes each keystroke back to it.
        // SetUpdatesAttributeName marks "value" as updated by that event, so a re-render does not
        // overwrite what the user is typing.
        builder.AddAttribute(11, "value", BindConverter.FormatValue(filter[SearchFilterFields].Filter));
        builder.AddAttribute(12, "oninput", EventCallback.Factory.CreateBinder(this, value => filter[SearchFilterFields].Filter = value, filter[SearchFilterFields].Filter));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.AddMarkupContent(13, "<div class=\"form-control-feedback\"><i class=\"far fa-search text-muted font-size-base\"></i></div>");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", " d-none d-md-flex justify-content-between align-items-center d-md-none");
        // The drop-down reads the id and the name of each data group through the two mappers.
        builder.OpenComponent<DropDownFilter<DataGroupsModel, LevelsModel>>(16);
        builder.AddAttribute(17, "QueryGrid", queryGrid);
        builder.AddAttribute(18, "Name", "DataGroup");
        builder.AddAttribute(19, "T", T);
        builder.AddAttribute(20, "GetId", new Func<DataGroupsModel, string>(dataGroup => dataGroup.Id));
        builder.AddAttribute(21, "GetName", new Func<DataGroupsModel, string>(dataGroup => dataGroup.Name));
        // The list of ids is ignored here, so every request is for all data groups through a new
        // GetDataGroups.
        builder.AddAttribute(22, "OnGetRequest", new Func<List<string>, IQuery<QueryList<DataGroupsModel>>>(ids => new GetDataGroups()));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(23, "li");
        builder.AddAttribute(24, "class", "nav-item m-1 w-auto ml-auto");
        // Standard Bootstrap display classes mean this labelled button appears from the md
        // breakpoint up. The icon-only button below takes its place on smaller screens.
        builder.OpenElement(25, "button");
        builder.AddAttribute(26, "type", "button");
        builder.AddAttribute(27, "class", "btn btn-primary d-none d-md-inline");
        builder.AddAttribute(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCreateLevel));
        builder.AddMarkupContent(29, "<i class=\"far fa-plus mr-2\"></i> ");
        builder.AddContent(30, T["AddLevelButton|Add Level"].Value);
        builder.CloseElement();
        builder.OpenElement(31, "button");
        builder.AddAttribute(32, "type", "button");
        builder.AddAttribute(33, "class", "btn btn-primary d-inline d-md-none");
        builder.AddAttribute(34, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCreateLevel));
        builder.AddMarkupContent(35, "<i class=\"far fa-plus\"></i>");
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    };

    // Puts a single full-width cell with the localized "no data" text in place of the rows.
    private void RenderNoRows(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "td");
        builder.AddAttribute(1, "class", "d-inline-block col-12");
        builder.AddContent(2, T["Global_NoDataFoundMessage|No Data Found"].Value);
        builder.CloseElement();
    }

    // Clicking anywhere on the card opens the editor for that level. The menu in the corner gives
    // the same edit action and the delete action.
    private RenderFragment RenderCard(LevelsModel level) => builder =>
    {
        RenderFragment menu = menuBuilder =>
            RenderLevelMenu(menuBuilder, level, T["EditOptionLabel|Edit"].Value, T["DeleteOptionLabel|Delete"].Value);

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "col-sm-12 col-md-6 col-xl-4");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "card card-body cursor-pointer");
        builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnEditLevel(level)));

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "d-flex row");
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "col");
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "text-truncate");
        // The title shows the full code on hover, because text-truncate cuts long values short.
        builder.AddAttribute(11, "title", level.Code);
        builder.AddContent(12, level.Code);
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "col-2");
        builder.AddAttribute(15, "style", "text-align: end;");
        builder.AddContent(16, menu);
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(17, "<hr class=\"mt-1 mb-1\">");

        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "overflow-hidden");
        // The fixed 3em height, together with overflow-hidden, clips long descriptions. The title
        // attribute still holds the full text.
        builder.AddAttribute(20, "style", "height: 3em;");
        builder.OpenElement(21, "p");
        builder.AddAttribute(22, "class", "text-muted text-wrap");
        builder.AddAttribute(23, "title", level.Description);
        builder.AddContent(24, "Description: ");
        builder.AddContent(25, level.Description);
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    };

    // Used by both the grid column and the card, with labels passed in so each caller can use its
    // own localization keys. Each DropdownItem closure captures the level, so the edit or delete
    // acts on the row it was rendered for.
    private void RenderLevelMenu(RenderTreeBuilder builder, LevelsModel level, string editLabel, string deleteLabel)
    {
        RenderFragment items = itemsBuilder =>
        {
            RenderFragment editContent = labelBuilder => labelBuilder.AddContent(0, editLabel);
            RenderFragment deleteContent = labelBuilder => labelBuilder.AddContent(0, deleteLabel);

            itemsBuilder.OpenComponent<DropdownItem>(0);
            itemsBuilder.AddAttribute(1, "Icon", "edit");
            itemsBuilder.AddAttribute(2, "OnClick", EventCallback.Factory.Create(this, () => OnEditLevel(level)));
            itemsBuilder.AddAttribute(3, "IconColour", "warning");
            itemsBuilder.AddAttribute(4, "ChildContent", editContent);
            itemsBuilder.CloseComponent();

            itemsBuilder.OpenComponent<DropdownItem>(5);
            itemsBuilder.AddAttribute(6, "Icon", "trash-alt");
            itemsBuilder.AddAttribute(7, "OnClick", EventCallback.Factory.Create(this, () => OnDeleteLevel(level)));
            itemsBuilder.AddAttribute(8, "IconColour", "danger");
            itemsBuilder.AddAttribute(9, "ChildContent", deleteContent);
            itemsBuilder.CloseComponent();
        };

        builder.OpenComponent<DropdownMenu>(0);
        builder.AddAttribute(1, "Icon", "bars");
        builder.AddAttribute(2, "DropdownDirection", "left");
        builder.AddAttribute(3, "ChildContent", items);
        builder.CloseComponent();
    }

    // Calls the base method first, then loads every data group and adds each group's name to
    // dataGroupFilters.
    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
        dataGroups = await Client.GetAsync<QueryList<DataGroupModel>>(new GetDataGroups());
        foreach (var e in dataGroups.Results)
        {
            dataGroupFilters.Add(e.Name);
        }
    }

    // Opens LevelModal as a large dialog and waits for it to close. The grid is reloaded only if
    // the user did not cancel.
    private async Task OnCreateLevel()
    {
        // An empty Guid string together with IsNew true tells LevelModal to make a new level.
        // Edit passes the model's Id with IsNew false to the same dialog.
        var modalResult = await Modal.Show<LevelModal>("LevelsCreateUpdate", new
        {
            Id = Guid.Empty.ToString(),
            IsNew = true
        }, new ModalOptions
        {
            Size = ModalSize.Large
        }).Result;

        // A cancelled dialog skips the reload, so nothing new is fetched when no change can have
        // been made.
        if (!modalResult.Cancelled)
        {
            await queryGrid.Refresh();
        }
    }

    // Opens the same dialog as create but with the row's Id, and reloads the grid only if the user
    // did not cancel.
    private async Task OnEditLevel(LevelsModel model)
    {
        var modalResult = await Modal.Show<LevelModal>("LevelsCreateUpdate", new
        {
            Id = model.Id,
            IsNew = false
        }, new ModalOptions
        {
            Size = ModalSize.Large
        }).Result;

        if (!modalResult.Cancelled)
        {
            await queryGrid.Refresh();
        }
    }

    // Asks for confirmation first. Only a non-cancelled result whose Data is true goes on to the
    // delete request.
    private async Task OnDeleteLevel(LevelsModel model)
    {
        var modalResult = await Modal.Show<ConfirmModal>("Confirm Cancellation", new
        {
            Title = T["DeleteLevelWarning|Are you sure you want to do this?"].Value,
            Message = T["DeleteLevelWarningMessage|This will be permanently deleted and cannot be recovered"].Value,
            UseStandardModal = true
        }).Result;

        // The && operator short-circuits, so Data is only cast to bool once the dialog has
        // returned without being cancelled.
        if (!modalResult.Cancelled && (bool)modalResult.Data)
        {
            // Clearing errors first means the summary shows only what this delete reports.
            _errorSummary.ClearErrors();

            try
            {
                var updateRequest = await Client.PostAsync(new DeleteLevel
                {
                    LevelId = model.Id
                });
            }
            catch (ServiceStack.WebServiceException wse)
            {
                // Only WebServiceException is caught and shown in the summary. Any other exception
                // leaves the method before the grid reloads.
                _errorSummary.DisplayErrors(wse);
            }

            // The grid reloads whether the delete succeeded or a WebServiceException was shown, so
            // its rows match the server's data.
            await queryGrid.Refresh();
        }
    }
}
