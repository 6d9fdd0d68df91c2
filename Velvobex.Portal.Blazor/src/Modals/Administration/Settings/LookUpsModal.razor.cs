/*
 * Lists look-up records in a query grid inside an administration modal, where users can add, edit,
 * delete and filter them. On initialisation LoadGrid fetches the look-ups once, using the same
 * request object the grid queries with. From that result it takes the distinct primary and
 * secondary filter values that fill the two filter dropdowns. Toggling a primary value updates the
 * grid's PrimaryFilterIn filter and a local selection list, then narrows the secondary values to
 * those found under the chosen primaries and drops grid secondary filters that no longer apply.
 * Add and edit open LookUpModal and delete posts DeleteLookUp after a confirmation, and each then
 * refreshes the grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Shared.Components.Administration;
using Velvobex.Portal.Blazor.Shared.Components.Buttons;
using Velvobex.Portal.Blazor.Shared.Components.Grids;
using Velvobex.Portal.Blazor.Shared.Components.Grids.Columns;
using Velvobex.Portal.Blazor.Shared.Components.Grids.Filters;
using Velvobex.Portal.Blazor.Shared.Components.Menus;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Command;
using Velvobex.Portal.Blazor.Shared.Components.Modals;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain.Asset.Models;
using Velvobex.Portal.ServiceModel.Domain.Asset.Queries;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Models;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Queries;
using Velvobex.Portal.ServiceModel.Domain.LookUps.Commands;
using Velvobex.Portal.ServiceModel.Domain.LookUps.Models;
using Velvobex.Portal.ServiceModel.Domain.LookUps.Queries;
using Velvobex.Portal.ServiceModel.Domain.Projects.Models;
using Velvobex.Portal.ServiceModel.Domain.Projects.Queries;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;

namespace Velvobex.Portal.Blazor.Modals.Administration.Settings
{
    /// <summary>
    /// Registers the modal under the Configuration group with an extra-large size and the four
    /// listed roles. HasSaveButton is false because nothing here is saved directly: edits go
    /// through LookUpModal and deletes are posted straight away.
    /// </summary>
    [AdministrationModal("Look Ups", "Configuration", "file-search", ModalSize.ExtraLarge, true, new[] { "Administrator", "Data Administrator", "GodMode", "KingMode" }, true, false, HasSaveButton = false)]
    [ModelsModal(typeof(LookUpsModel), "/Settings/LookUps")]
    [StringLocalizerKey("LookUps")]
    public class LookUpsModal : AdministrationComponent
    {
        // One text box drives this single filter entry, and the grid's filter context is indexed
        // by the whole comma-joined string, so the string must match exactly wherever it is used.
        private const string SearchFilterKey = "NameContains,CodeContains,PrimaryFilterNameContains,SecondaryFilterNameContains,ExternalReferenceContains,ProjectNameContains,DataGroupNameContains,HierarchyNameContains";

        // Keys passed to this localizer carry the display text after a pipe, as in
        // "GridEdit|Edit".
        [Inject]
        private IStringLocalizer<LookUpsModal> T { get; set; }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            // The filter value lists exist only after this load, so BuildFilter hides the primary
            // and secondary dropdowns until it has finished.
            await LoadGrid();
        }

        // The new record's id is made here as a fresh GUID and passed to LookUpModal, so the child
        // modal gets an id before anything is saved.
        private async Task OnCreateLookUp()
        {
            await ShowModal<LookUpModal>(new { Id = Guid.NewGuid().ToString() });
            // Only the grid is refreshed once ShowModal returns, and the primary and secondary
            // value lists stay as LoadGrid built them. The same holds after edit and delete.
            await _queryGrid.Refresh();
        }

        private async Task OnEditLookUp(LookUpsModel lookUp)
        {
            await ShowModal<LookUpModal>(new { Id = lookUp.Id });
            await _queryGrid.Refresh();
        }

        private async Task OnDeleteLookUp(LookUpsModel lookUp)
        {
            // The confirm dialog is not awaited here; its Result task is awaited next, so
            // execution waits for the user's choice.
            var modal = Modal.Show<ConfirmModal>("Confirm Cancellation", new
                {
                    Title = T["DeleteLookUpWarning|Are you sure you want to do this?"].Value,
                    Message = T["DeleteLookUpWarningMessage|This will be permanently deleted and cannot be recovered"].Value,
                    UseInBuiltIcon = true,
                    UseStandardModal = true
                });

            var result = await modal.Result;

            // Data is checked against true, so a dismissed confirm dialog counts as No.
            if (result.Data is true)
            {
                // Errors from an earlier failed delete are cleared first, so the summary only ever
                // shows the outcome of this attempt.
                _errorSummary.ClearErrors();

                try
                {
                    await Client.PostAsync(new DeleteLookUp { LookUpId = lookUp.Id });
                }
                catch (WebServiceException ex)
                {
                    // A rejected delete is shown in the error summary and not rethrown. The grid
                    // refresh below still runs, so the row stays visible if the server kept it.
                    _errorSummary.DisplayErrors(ex);
                }

                await _queryGrid.Refresh();
            }
        }

        #region Layout

        // The layout is written by hand against the render tree builder. The sequence numbers must
        // stay fixed per call site so Blazor can diff renders, so keep them unique and constant
        // within each builder when adding elements.
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Block>(0);
            builder.AddAttribute(1, "ShowOnLoad", false);
            // The captured Block is stored in the inherited Block property, which the base class
            // can use for its loading overlay. ShowOnLoad false keeps it hidden at first.
            builder.AddComponentReferenceCapture(2, value => Block = (Block)value);
            builder.CloseComponent();

            builder.OpenComponent<ErrorSummary>(3);
            builder.AddComponentReferenceCapture(4, value => _errorSummary = (ErrorSummary)value);
            builder.CloseComponent();

            builder.OpenComponent<QueryGrid<LookUpsModel>>(5);
            // The grid queries with _getLookUps, the same object GetLookUps sends directly, so any
            // field set on it affects both the grid and the filter value lists.
            builder.AddAttribute(6, "Query", _getLookUps);
            builder.AddAttribute(7, "DefaultSort", "PrimaryFilter,SecondaryFilter, SortOrder,Name");
            builder.AddAttribute(8, "PageSize", 50);
            builder.AddAttribute(9, "DefaultPageSize", 50);
            // A row's default action opens the same edit flow as the Edit menu item.
            builder.AddAttribute(10, "DefaultAction", EventCallback.Factory.Create<LookUpsModel>(this, i => OnEditLookUp(i)));
            builder.AddAttribute(11, "DefaultGridView", true);
            // When the grid resets its filters, OnFilterReset clears the local primary and
            // secondary selections so they stay in step with the grid.
            builder.AddAttribute(12, "ResetFilters", EventCallback.Factory.Create<QueryGrid<LookUpsModel>>(this, () => OnFilterReset()));
            builder.AddAttribute(13, "Columns", (RenderFragment)BuildColumns);
            // The grid supplies its filter context f, and the fragment hands it to BuildFilter.
            // The search box and toggle buttons therefore read and write the grid's own filter
            // entries.
            builder.AddAttribute(14, "Filter", (RenderFragment<FilterContext<LookUpsModel>>)(f => filter => BuildFilter(filter, f)));
            builder.AddComponentReferenceCapture(15, value => _queryGrid = (QueryGrid<LookUpsModel>)value);
            builder.CloseComponent();
        }

        // Each nested RenderFragment gets its own builder, so sequence numbers restart at 0 inside
        // the menu lambdas while the outer columns continue from 4.
        private void BuildColumns(RenderTreeBuilder columns)
        {
            columns.OpenComponent<MenuColumn<LookUpsModel>>(0);
            columns.AddAttribute(1, "Name", T["GLobal_ButtonEdit|Edit"].Value);
            columns.AddAttribute(2, "Size", 1);
            // The menu fragment is built once per row, and item is captured so Edit and Delete act
            // on that row's record.
            columns.AddAttribute(3, "Menu", (RenderFragment<LookUpsModel>)(item => menu =>
            {
                menu.OpenComponent<DropdownMenu>(0);
                menu.AddAttribute(1, "Icon", "bars");
                menu.AddAttribute(2, "DropdownDirection", "left");
                menu.AddAttribute(3, "ChildContent", (RenderFragment)(items =>
                {
                    items.OpenComponent<DropdownItem>(0);
                    items.AddAttribute(1, "Icon", "edit");
                    items.AddAttribute(2, "OnClick", EventCallback.Factory.Create(this, () => OnEditLookUp(item)));
                    items.AddAttribute(3, "IconColour", "warning");
                    items.AddAttribute(4, "ChildContent", (RenderFragment)(content => content.AddContent(0, T["GridEdit|Edit"].Value)));
                    items.CloseComponent();

                    items.OpenComponent<DropdownItem>(5);
                    items.AddAttribute(6, "Icon", "trash-alt");
                    items.AddAttribute(7, "OnClick", EventCallback.Factory.Create(this, () => OnDeleteLookUp(item)));
                    items.AddAttribute(8, "IconColour", "danger");
                    items.AddAttribute(9, "ChildContent", (RenderFragment)(content => content.AddContent(0, T["GridDelete|Delete"].Value)));
                    items.CloseComponent();
                }));
                menu.CloseComponent();
            }));
            columns.CloseComponent();

            columns.OpenComponent<PropertyColumn<LookUpsModel, string>>(4);
            columns.AddAttribute(5, "Property", (Expression<Func<LookUpsModel, string>>)(item => item.Code));
            columns.AddAttribute(6, "Size", 2);
            columns.CloseComponent();

            columns.OpenComponent<PropertyColumn<LookUpsModel, string>>(7);
            columns.AddAttribute(8, "Property", (Expression<Func<LookUpsModel, string>>)(item => item.Name));
            columns.AddAttribute(9, "Size", 4);
            columns.CloseComponent();

            columns.OpenComponent<PropertyColumn<LookUpsModel, string>>(10);
            columns.AddAttribute(11, "Property", (Expression<Func<LookUpsModel, string>>)(item => item.PrimaryFilter));
            columns.AddAttribute(12, "Size", 4);
            columns.CloseComponent();

            columns.OpenComponent<PropertyColumn<LookUpsModel, string>>(13);
            columns.AddAttribute(14, "Property", (Expression<Func<LookUpsModel, string>>)(item => item.SecondaryFilter));
            columns.AddAttribute(15, "Size", 4);
            columns.CloseComponent();

            columns.OpenComponent<PropertyColumn<LookUpsModel, string>>(16);
            columns.AddAttribute(17, "Property", (Expression<Func<LookUpsModel, string>>)(item => item.DataGroupName));
            columns.AddAttribute(18, "Size", 3);
            columns.CloseComponent();

            columns.OpenComponent<PropertyColumn<LookUpsModel, string>>(19);
            columns.AddAttribute(20, "Property", (Expression<Func<LookUpsModel, string>>)(item => item.ProjectName));
            columns.AddAttribute(21, "Size", 3);
            columns.CloseComponent();

            columns.OpenComponent<PropertyColumn<LookUpsModel, string>>(22);
            columns.AddAttribute(23, "Property", (Expression<Func<LookUpsModel, string>>)(item => item.HierarchyName));
            columns.AddAttribute(24, "Size", 3);
            columns.CloseComponent();

            columns.OpenComponent<PropertyColumn<LookUpsModel, string>>(25);
            columns.AddAttribute(26, "Property", (Expression<Func<LookUpsModel, string>>)(item => item.ExternalReference));
            columns.AddAttribute(27, "Size", 4);
            columns.CloseComponent();

            // CustomFlag is a decimal, so this column uses the decimal-typed PropertyColumn and
            // not the string one used for the other columns.
            columns.OpenComponent<PropertyColumn<LookUpsModel, decimal>>(28);
            columns.AddAttribute(29, "Property", (Expression<Func<LookUpsModel, decimal>>)(item => item.CustomFlag));
            columns.AddAttribute(30, "Size", 4);
            columns.CloseComponent();

            // The Id column is available but hidden until the user turns it on, and its header
            // text comes from the localizer.
            columns.OpenComponent<PropertyColumn<LookUpsModel, string>>(31);
            columns.AddAttribute(32, "Property", (Expression<Func<LookUpsModel, string>>)(item => item.Id));
            columns.AddAttribute(33, "Size", 4);
            columns.AddAttribute(34, "InitialVisible", false);
            columns.AddAttribute(35, "Name", T["IdentifierFieldLabel|Identifer"].Value);
            columns.CloseComponent();
        }

        // Builds the grid's toolbar in this order: the search box, the primary and secondary value
        // dropdowns, dropdowns for project, data group and hierarchy, and the add buttons.
        private void BuildFilter(RenderTreeBuilder filter, FilterContext<LookUpsModel> f)
        {
            filter.OpenElement(0, "ul");
            filter.AddAttribute(1, "class", "navbar-nav w-100");
            filter.AddAttribute(2, "style", "flex-direction:row;");

            filter.OpenElement(3, "li");
            filter.AddAttribute(4, "class", "nav-item m-1 ml-3 w-auto");
            filter.OpenElement(5, "div");
            filter.AddAttribute(6, "class", "form-check form-check-inline form-check-light mb-0 form-group-feedback form-group-feedback-left");
            filter.OpenElement(7, "input");
            filter.AddAttribute(8, "type", "search");
            filter.AddAttribute(9, "class", "form-control wmin-xl-200");
            filter.AddAttribute(10, "placeholder", T["Global_SearchFilterLabel|Template to filter..."].Value);
            filter.AddAttribute(11, "value", BindConverter.FormatValue(f[SearchFilterKey].Filter));
            // CreateBinder on oninput writes every keystroke into the grid's search filter entry,
            // not only the value on blur. The current Filter is passed as the existing value.
            filter.AddAttribute<ChangeEventArgs>(12, "oninput", EventCallback.Factory.CreateBinder(this, new Action<string>(value => f[SearchFilterKey].Filter = value), f[SearchFilterKey].Filter));
            // Tells the renderer that this event updates the input's value attribute, which
            // completes the two-way binding so re-renders do not overwrite what is being typed.
            filter.SetUpdatesAttributeName("value");
            filter.CloseElement();
            filter.AddMarkupContent(13, "<div class=\"form-control-feedback\"><i class=\"far fa-search text-muted font-size-base\"></i></div>");
            filter.CloseElement();
            filter.CloseElement();

            // IsNullOrEmpty covers both the null list before LoadGrid runs and a load that
            // returned no look-ups. In either case the primary dropdown is left out.
            if (!_primaryFilters.IsNullOrEmpty())
            {
                filter.OpenElement(14, "div");
                filter.AddAttribute(15, "class", "d-none d-md-flex justify-content-between align-items-center d-md-none ml-2");
                filter.OpenComponent<FilterButtonDropdownMenu>(16);
                filter.AddAttribute(17, "Colour", "primary");
                filter.AddAttribute(18, "Title", T["PrimaryFilterButtonLabel|Primary Filter"].Value);
                filter.AddAttribute(19, "KeepOpen", true);
                // The button shows as active while at least one primary value is selected, based
                // on the local list and not the grid's filter entry.
                filter.AddAttribute(20, "Class", _selectedPrimaryFilters.Count > 0 ? "active" : "");
                filter.AddAttribute(21, "ChildContent", (RenderFragment)(menu =>
                {
                    menu.OpenComponent<FilterButtonDropdownItems<string>>(0);
                    menu.AddAttribute(1, "Items", (IEnumerable<string>)_primaryFilters);
                    // The dropdown's own search is case-insensitive and never matches blank
                    // values. For example, typing "eq" matches "Equipment", but an empty-string
                    // value is never listed as a match.
                    menu.AddAttribute(2, "SearchFilter", new Func<string, string, bool>((i, t) => !string.IsNullOrWhiteSpace(i) && i.ToUpper().Contains(t.ToUpper())));
                    menu.AddAttribute(3, "Item", (RenderFragment<string>)(p => item =>
                    {
                        item.OpenComponent<FilterButton>(0);
                        item.AddAttribute(1, "Class", "mr-2 py-0 text-left");
                        item.AddAttribute(2, "Colour", "primary");
                        // Each value's button is marked active from the grid's PrimaryFilterIn
                        // entry, so its state reflects the filter the grid actually applies.
                        item.AddAttribute(3, "CustomClass", f["PrimaryFilterIn"].HasToggleFilter(p) ? "active" : "");
                        item.AddAttribute(4, "OnClick", EventCallback.Factory.Create(this, new Func<object, Task>(_ => OnPrimaryFilterSelected(p))));
                        // The localizer key is built per value. For example, p = "Site" gives
                        // "PrimaryFilterSite|Site", so a value with no translation still has its
                        // own text after the pipe.
                        item.AddAttribute(5, "ChildContent", (RenderFragment)(content => content.AddContent(0, T["PrimaryFilter" + p + "|" + p].Value)));
                        item.CloseComponent();
                    }));
                    menu.CloseComponent();
                }));
                filter.CloseComponent();
                filter.CloseElement();
            }

            // The secondary list can become empty after narrowing, and then this dropdown
            // disappears until the selection widens again.
            if (!_secondaryFilters.IsNullOrEmpty())
            {
                filter.OpenElement(22, "div");
                filter.AddAttribute(23, "class", "d-none d-md-flex justify-content-between align-items-center d-md-none ml-2");
                filter.OpenComponent<FilterButtonDropdownMenu>(24);
                filter.AddAttribute(25, "Colour", "primary");
                filter.AddAttribute(26, "Title", T["SecondaryFilterButtonLabel|Secondary Filter"].Value);
                filter.AddAttribute(27, "KeepOpen", true);
                // This works like the primary dropdown, but active state comes from
                // _selectedSecondaryFilters and buttons toggle the grid's SecondaryFilterIn entry.
                filter.AddAttribute(28, "Class", _selectedSecondaryFilters.Count > 0 ? "active" : "");
                filter.AddAttribute(29, "ChildContent", (RenderFragment)(menu =>
                {
                    menu.OpenComponent<FilterButtonDropdownItems<string>>(0);
                    menu.AddAttribute(1, "Items", (IEnumerable<string>)_secondaryFilters);
                    menu.AddAttribute(2, "SearchFilter", new Func<string, string, bool>((i, t) => !string.IsNullOrWhiteSpace(i) && i.ToUpper().Contains(t.ToUpper())));
                    menu.AddAttribute(3, "Item", (RenderFragment<string>)(p => item =>
                    {
                        item.OpenComponent<FilterButton>(0);
                        item.AddAttribute(1, "Class", "mr-2 py-0 text-left");
                        item.AddAttribute(2, "Colour", "primary");
                        item.AddAttribute(3, "CustomClass", f["SecondaryFilterIn"].HasToggleFilter(p) ? "active" : "");
                        item.AddAttribute(4, "OnClick", EventCallback.Factory.Create(this, new Func<object, Task>(_ => OnSecondaryFilterSelected(p))));
                        item.AddAttribute(5, "ChildContent", (RenderFragment)(content => content.AddContent(0, T["SecondaryFilter" + p + "|" + p].Value)));
                        item.CloseComponent();
                    }));
                    menu.CloseComponent();
                }));
                filter.CloseComponent();
                filter.CloseElement();
            }

            filter.OpenComponent<DropDownFilter<ProjectsModel, LookUpsModel>>(30);
            filter.AddAttribute(31, "QueryGrid", _queryGrid);
            filter.AddAttribute(32, "Name", "Project");
            filter.AddAttribute(33, "T", (IStringLocalizer)T);
            filter.AddAttribute(34, "GetId", new Func<ProjectsModel, string>(m => m.Id));
            filter.AddAttribute(35, "GetName", new Func<ProjectsModel, string>(m => m.Name));
            // The request factory ignores the ids it receives and always asks for the whole
            // project list. The data group and hierarchy filters below do the same.
            filter.AddAttribute(36, "OnGetRequest", new Func<List<string>, IQuery<QueryList<ProjectsModel>>>(ids => new GetProjects()));
            filter.CloseComponent();

            filter.OpenComponent<DropDownFilter<DataGroupsModel, LookUpsModel>>(37);
            filter.AddAttribute(38, "QueryGrid", _queryGrid);
            filter.AddAttribute(39, "Name", "DataGroup");
            filter.AddAttribute(40, "T", (IStringLocalizer)T);
            filter.AddAttribute(41, "GetId", new Func<DataGroupsModel, string>(m => m.Id));
            filter.AddAttribute(42, "GetName", new Func<DataGroupsModel, string>(m => m.Name));
            filter.AddAttribute(43, "OnGetRequest", new Func<List<string>, IQuery<QueryList<DataGroupsModel>>>(ids => new GetDataGroups()));
            filter.CloseComponent();

            filter.OpenComponent<DropDownFilter<AssetHierarchyModel, LookUpsModel>>(44);
            filter.AddAttribute(45, "QueryGrid", _queryGrid);
            filter.AddAttribute(46, "Name", "Hierarchy");
            filter.AddAttribute(47, "T", (IStringLocalizer)T);
            filter.AddAttribute(48, "GetId", new Func<AssetHierarchyModel, string>(m => m.Id));
            filter.AddAttribute(49, "GetName", new Func<AssetHierarchyModel, string>(m => m.Name));
            filter.AddAttribute(50, "OnGetRequest", new Func<List<string>, IQuery<QueryList<AssetHierarchyModel>>>(ids => new GetAssetHierarchies()));
            filter.CloseComponent();

            // Two add buttons share OnCreateLookUp: the labelled one shows from medium screens up,
            // and the icon-only one shows below that.
            filter.OpenElement(51, "li");
            filter.AddAttribute(52, "class", "nav-item m-1 w-auto ml-auto");
            filter.OpenElement(53, "button");
            filter.AddAttribute(54, "type", "button");
            filter.AddAttribute(55, "class", "btn btn-primary d-none d-md-inline");
            filter.AddAttribute<MouseEventArgs>(56, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCreateLookUp));
            filter.AddMarkupContent(57, "<i class=\"far fa-plus mr-2\"></i> ");
            filter.AddContent(58, T["AddLookUpButton|Add LookUp"].Value);
            filter.CloseElement();
            filter.OpenElement(59, "button");
            filter.AddAttribute(60, "type", "button");
            filter.AddAttribute(61, "class", "btn btn-primary d-inline d-md-none");
            filter.AddAttribute<MouseEventArgs>(62, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCreateLookUp));
            filter.AddMarkupContent(63, "<i class=\"far fa-plus\"></i>");
            filter.CloseElement();
            filter.CloseElement();

            filter.CloseElement();
        }

        #endregion

        #region Grid

        private ErrorSummary _errorSummary { get; set; }
        // Scoped is set once when the field is created and applies both to the grid's query and to
        // the direct fetch in GetLookUps.
        private GetLookUps _getLookUps = new GetLookUps(){ Scoped = true };
        private QueryGrid<LookUpsModel> _queryGrid { get; set; }
        // Holds the result of the direct fetch and is used only to work out the filter value
        // lists, never to fill grid rows.
        private List<LookUpModel> _lookUps { get; set; }
        // These two lists mirror the values toggled in the grid's PrimaryFilterIn and
        // SecondaryFilterIn entries. They are updated by the selection handlers and cleared by
        // OnFilterReset.
        private List<string> _selectedPrimaryFilters { get; set; } = new List<string>();
        private List<string> _selectedSecondaryFilters { get; set; } = new List<string>();
        // These stay null until LoadGrid finishes, which is why BuildFilter checks them with
        // IsNullOrEmpty.
        private List<string> _primaryFilters { get; set; }
        private List<string> _secondaryFilters { get; set; }

        private async Task LoadGrid()
        {
            // The fetch and the list building run inside ExecuteWithSpinner from the base class.
            await ExecuteWithSpinner(async () =>
            {
                await GetLookUps();

                // Distinct keeps one entry per primary value in first-seen order. A null
                // PrimaryFilter would appear as a null entry, which the dropdown search never
                // matches.
                _primaryFilters = _lookUps.Select(l => l.PrimaryFilter).Distinct().ToList();

                SetSecondaryFilterList();
            });
        }

        // Rebuilds the secondary value list from the loaded look-ups and removes from the grid any
        // selected secondary value that is no longer offered.
        private void SetSecondaryFilterList()
        {
            // With primaries selected, only secondaries of look-ups under those primaries are
            // kept. For example, with (A,x), (A,y) and (B,z), selecting A gives [x, y], and with
            // nothing selected all three values appear.
            if (!_selectedPrimaryFilters.IsNullOrEmpty())
                _secondaryFilters = _lookUps.Where(l => _selectedPrimaryFilters.Contains(l.PrimaryFilter)).Select(l => l.SecondaryFilter).Distinct().ToList();
            else
                _secondaryFilters = _lookUps.Select(l => l.SecondaryFilter).Distinct().ToList();

            // Grid secondary filters outside the new list are removed, so in the example above a
            // selected z is dropped once A alone is chosen. ToList materialises the difference
            // first, so the removals do not change the sequence being looped over.
            foreach (var toRemove in _queryGrid.FilterContext["SecondaryFilterIn"].Filters.Except(_secondaryFilters).ToList())
                _queryGrid.FilterContext["SecondaryFilterIn"].Filters.Remove(toRemove);
        }

        private async Task OnPrimaryFilterSelected(string p)
        {
            // The grid's filter is toggled first, and the local list then toggles the same value
            // to match. If the two lists fall out of step, the button's active state and the
            // secondary narrowing will disagree.
            await _queryGrid.FilterContext["PrimaryFilterIn"].ToggleFilter(p, true);

            if (!_selectedPrimaryFilters.Contains(p))
                _selectedPrimaryFilters.Add(p);
            else
                _selectedPrimaryFilters.Remove(p);

            // The secondary list depends on the primaries selected, so every primary toggle has to
            // rebuild it.
            SetSecondaryFilterList();

        }

        private async Task OnSecondaryFilterSelected(string p)
        {
            await _queryGrid.FilterContext["SecondaryFilterIn"].ToggleFilter(p, true);

            if (!_selectedSecondaryFilters.Contains(p))
                _selectedSecondaryFilters.Add(p);
            else
                _selectedSecondaryFilters.Remove(p);

            // The secondary list only depends on primaries, so this call only prunes the grid's
            // secondary filter entry against the current list.
            SetSecondaryFilterList();

        }

        private async Task GetLookUps()
        {
            // Only Results is kept and the rest of the QueryList is discarded. The rows are
            // requested as LookUpModel, while the grid displays LookUpsModel.
            _lookUps = (await Client.GetAsync<QueryList<LookUpModel>>(_getLookUps)).Results;
        }

        // Called by the grid's ResetFilters event. It only resets local state and leaves clearing
        // the grid's own filter entries to the grid.
        private void OnFilterReset()
        {
            // Skipped when no look-ups are loaded, so SetSecondaryFilterList is not run before
            // LoadGrid has filled _lookUps.
            if (!_lookUps.IsNullOrEmpty())
            {
                _selectedPrimaryFilters.Clear();
                _selectedSecondaryFilters.Clear();

                SetSecondaryFilterList();
            }
        }

        #endregion
    }
}
