/*
 * Shows data groups in a query grid in an administration modal, and lets the user filter, create,
 * edit and delete them. BuildRenderTree sets up a Block and a QueryGrid and hands the grid
 * fragments built by the private Build methods. The grid reference captured there is shared by the
 * type dropdown filter and by each handler that refreshes the grid after a change. Create and edit
 * open the same DataGroupModal, one with a freshly generated id and one with the row's id. Delete
 * posts a command only after a confirmation dialog, and the scoped filter buttons for values 0 and
 * 1 switch each other off.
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
using Velvobex.Portal.Blazor.Shared;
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
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Commands;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Models;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Queries;
using Velvobex.Portal.ServiceModel.Extensions;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;
using ServiceStack.Model;
using Block = Velvobex.Portal.Blazor.Shared.Components.Block;

namespace Velvobex.Portal.Blazor.Modals.Administration.Security
{
    [StringLocalizerKey("DataGroups")]
    [AdministrationModal("Data Groups", "Administration", "layer-group", ModalSize.Large, true, new[] { "GodMode", "KingMode", "Data Group Manager", "Administrator" }, true, false, HasSaveButton = false)]
    [ModelsModal(typeof(DataGroupsModel), "/Settings/DataGroups")]
    public class DataGroupsModal : AdministrationComponent
    {
        // Every lookup through T in this class uses a "Key|text" string, and the text after the
        // bar repeats the English wording.
        [Inject]
        private IStringLocalizer<DataGroupsModal> T { get; set; }

        // Starts as a separate instance so the filter fragment and the handlers never see null.
        // The capture at sequence 63 replaces it with the rendered grid, but the first filter
        // render can still receive this placeholder.
        private QueryGrid<DataGroupsModel> _queryGrid = new QueryGrid<DataGroupsModel>();

        // Sequence numbers are fixed literals so Blazor's diffing can match frames between
        // renders. A new attribute needs its own number, not a reused one. The Block is stored in
        // the base class's Block property.
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Block>(0);
            builder.AddAttribute(1, "ShowOnLoad", false);
            builder.AddComponentReferenceCapture(2, value => base.Block = (Block)value);
            builder.CloseComponent();

            builder.OpenComponent<QueryGrid<DataGroupsModel>>(3);
            // The grid gets the request type, not a request instance, and 50 rows per page both as
            // the default and as the current size.
            builder.AddAttribute(4, "Query", typeof(GetDataGroups));
            builder.AddAttribute(5, "DefaultPageSize", 50);
            builder.AddAttribute(6, "PageSize", 50);
            builder.AddAttribute(7, "DefaultGridView", true);
            // A row's default action opens the same edit dialog as the menu's edit item and a card
            // click.
            builder.AddAttribute(8, "DefaultAction", EventCallback.Factory.Create<DataGroupsModel>(this, OnEditDataGroup));
            builder.AddAttribute(9, "DefaultSort", "Name");
            builder.AddAttribute(10, "Columns", (RenderFragment)BuildColumns);
            // The filter and card fragments wrap the private builders so each call gets the grid's
            // own context or item. The card header is deliberately empty.
            builder.AddAttribute(11, "Filter", (RenderFragment<FilterContext<DataGroupsModel>>)(context => filterBuilder => BuildFilter(filterBuilder, context)));
            builder.AddAttribute(12, "CardHeader", (RenderFragment<HeaderContext<DataGroupsModel>>)(context => headerBuilder => { }));
            builder.AddAttribute(13, "NoRows", (RenderFragment)BuildNoRows);
            builder.AddAttribute(14, "Card", (RenderFragment<DataGroupsModel>)(item => cardBuilder => BuildCard(cardBuilder, item)));
            builder.AddComponentReferenceCapture(15, value => _queryGrid = (QueryGrid<DataGroupsModel>)value);
            builder.CloseComponent();
        }

        // Column sizes add up to 19 (1 + 5 + 2 + 4 + 7), so changing one shifts the share of the
        // others.
        private void BuildColumns(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MenuColumn<DataGroupsModel>>(0);
            builder.AddAttribute(1, "Name", (string)T["Global_ButtonEdit|Edit"]);
            builder.AddAttribute(2, "Size", 1);
            // The grid menu uses the GridEdit/GridDelete keys while cards use CardEdit/CardDelete,
            // so the two views can be worded separately.
            builder.AddAttribute(3, "Menu", (RenderFragment<DataGroupsModel>)(item => menuBuilder => BuildItemMenu(menuBuilder, item, "GridEdit|Edit", "GridDelete|Delete")));
            builder.CloseComponent();

            builder.OpenComponent<PropertyColumn<DataGroupsModel, string>>(4);
            builder.AddAttribute(5, "Property", (Expression<Func<DataGroupsModel, string>>)(t => t.Name));
            builder.AddAttribute(6, "Size", 5);
            builder.CloseComponent();

            // Scoped is shown as an icon: a green check when true, a red cross when false.
            builder.OpenComponent<BoolIconColumn<DataGroupsModel>>(7);
            builder.AddAttribute(8, "Property", (Expression<Func<DataGroupsModel, bool>>)(t => t.Scoped));
            builder.AddAttribute(9, "Size", 2);
            builder.AddAttribute(10, "TrueColour", "success");
            builder.AddAttribute(11, "TrueIcon", "check");
            builder.AddAttribute(12, "FalseColour", "danger");
            builder.AddAttribute(13, "FalseIcon", "times");
            builder.CloseComponent();

            builder.OpenComponent<PropertyColumn<DataGroupsModel, string>>(14);
            builder.AddAttribute(15, "Property", (Expression<Func<DataGroupsModel, string>>)(t => t.TypeName));
            builder.AddAttribute(16, "Size", 4);
            // Only this column sets Name explicitly, as a literal that is not localised. The other
            // property columns leave Name unset.
            builder.AddAttribute(17, "Name", "Type");
            builder.CloseComponent();

            builder.OpenComponent<PropertyColumn<DataGroupsModel, string>>(18);
            builder.AddAttribute(19, "Property", (Expression<Func<DataGroupsModel, string>>)(t => t.Description));
            builder.AddAttribute(20, "Size", 7);
            builder.CloseComponent();
        }

        // Shared by the grid's menu column and by each card. The row item is captured in the click
        // closures, so each menu edits or deletes its own item. The label keys are resolved
        // through T when the menu renders.
        private void BuildItemMenu(RenderTreeBuilder builder, DataGroupsModel item, string editKey, string deleteKey)
        {
            builder.OpenComponent<DropdownMenu>(0);
            builder.AddAttribute(1, "Icon", "bars");
            builder.AddAttribute(2, "DropdownDirection", "left");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(items =>
            {
                items.OpenComponent<DropdownItem>(4);
                items.AddAttribute(5, "Icon", "edit");
                items.AddAttribute(6, "OnClick", EventCallback.Factory.Create(this, () => OnEditDataGroup(item)));
                items.AddAttribute(7, "IconColour", "warning");
                items.AddAttribute(8, "ChildContent", (RenderFragment)(content => content.AddContent(9, (string)T[editKey])));
                items.CloseComponent();

                items.OpenComponent<DropdownItem>(10);
                items.AddAttribute(11, "Icon", "trash-alt");
                items.AddAttribute(12, "OnClick", EventCallback.Factory.Create(this, () => OnDeleteDataGroup(item)));
                items.AddAttribute(13, "IconColour", "danger");
                items.AddAttribute(14, "ChildContent", (RenderFragment)(content => content.AddContent(15, (string)T[deleteKey])));
                items.CloseComponent();
            }));
            builder.CloseComponent();
        }

        // Builds the grid's filter bar. From left to right it holds a free-text search, one toggle
        // button per DataGroupScoped value, a data group type dropdown, and two add buttons that
        // differ only by screen width.
        private void BuildFilter(RenderTreeBuilder builder, FilterContext<DataGroupsModel> context)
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
            builder.AddAttribute(10, "placeholder", (string)T["Global_SearchFilterLabel|Type to filter..."]);
            // One filter entry is addressed by the composite key listing three Contains fields.
            // The key appears three times here, and all three must stay identical, or reading and
            // writing the search text would target different entries.
            builder.AddAttribute(11, "value", BindConverter.FormatValue(context["NameContains,DescriptionContains,TypeNameContains"].Filter));
            // Binding to oninput, rather than onchange, writes the filter on every keystroke. The
            // last argument passes the current filter value as the binder's existing value.
            builder.AddAttribute(12, "oninput", EventCallback.Factory.CreateBinder(this, (string value) => context["NameContains,DescriptionContains,TypeNameContains"].Filter = value, context["NameContains,DescriptionContains,TypeNameContains"].Filter));
            // Marks value as updated by the browser, so Blazor's diffing treats the typed text as
            // current and does not overwrite it on the next render.
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.AddMarkupContent(13, "<div class=\"form-control-feedback\"><i class=\"far fa-search text-muted font-size-base\"></i></div>");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "d-none d-md-flex justify-content-between align-items-center d-md-none");
            // One button per member of DataGroupScoped. Its colour comes from the
            // HtmlColourAttribute read for that member, and it gets the "active" class while that
            // member's integer value is toggled on.
            foreach (var filter in Enum.GetValues(typeof(DataGroupScoped)).Cast<DataGroupScoped>())
            {
                var colour = HtmlColourAttributeExtensions.GetHtmlColourAttribute(typeof(DataGroupScoped), filter.ToString());

                builder.OpenElement(16, "div");
                builder.AddAttribute(17, "class", "nav-item m-1");
                builder.OpenElement(18, "div");
                builder.AddAttribute(19, "class", "form-check form-check-inline form-check-light");
                builder.OpenComponent<FilterButton>(20);
                builder.AddAttribute(21, "Colour", HtmlColourAttributeExtensions.ToColour(colour));
                builder.AddAttribute(22, "CustomClass", context["ScopedFilter"].HasToggleFilter(((int)filter).ToString()) ? "active" : "");
                // The foreach variable is fresh for each iteration, so each button's closure
                // passes its own enum value.
                builder.AddAttribute(23, "OnClick", EventCallback.Factory.Create(this, (object _) => OnScopedFilterClicked((int)filter)));
                // The label key is "ScopedFilter" followed by the member's description, with the
                // description itself as the text after the bar.
                builder.AddAttribute(24, "ChildContent", (RenderFragment)(content => content.AddContent(25, (string)T["ScopedFilter" + filter.ToDescription() + "|" + filter.ToDescription()])));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "d-none d-md-flex justify-content-between align-items-center d-md-none ml-2");
            // The dropdown works on the captured _queryGrid under the filter name DataGroupType.
            // It shows each type's Id and Name.
            builder.OpenComponent<DropDownFilter<DataGroupTypeModel, DataGroupsModel>>(28);
            builder.AddAttribute(29, "QueryGrid", _queryGrid);
            builder.AddAttribute(30, "Name", "DataGroupType");
            builder.AddAttribute(31, "T", (IStringLocalizer)T);
            builder.AddAttribute(32, "GetId", new Func<DataGroupTypeModel, string>(m => m.Id));
            builder.AddAttribute(33, "GetName", new Func<DataGroupTypeModel, string>(m => m.Name));
            // The ids list is ignored, so every request fetches all data group types.
            builder.AddAttribute(34, "OnGetRequest", new Func<List<string>, IQuery<QueryList<DataGroupTypeModel>>>(ids => new GetDataGroupTypes()));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            // Both buttons call OnCreateDataGroup. The first, with icon and text, shows from the
            // md breakpoint up, and the second, icon only, shows below it.
            builder.OpenElement(35, "li");
            builder.AddAttribute(36, "class", "navbar-nav m-1 w-auto ml-auto");
            builder.OpenElement(37, "button");
            builder.AddAttribute(38, "type", "button");
            builder.AddAttribute(39, "class", "btn btn-primary d-none d-md-inline");
            builder.AddAttribute(40, "data-toggle", "button");
            builder.AddAttribute(41, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCreateDataGroup));
            builder.AddMarkupContent(42, "<i class=\"far fa-plus\"></i>");
            builder.AddContent(43, (string)T["AddNewButton|Add Group"]);
            builder.CloseElement();
            builder.OpenElement(44, "button");
            builder.AddAttribute(45, "type", "button");
            builder.AddAttribute(46, "class", "btn btn-primary d-inline d-md-none");
            builder.AddAttribute(47, "data-toggle", "button");
            builder.AddAttribute(48, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCreateDataGroup));
            builder.AddMarkupContent(49, "<i class=\"far fa-plus\"></i>");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        // Rendered by the grid when the query returns no rows, as one full-width cell.
        private void BuildNoRows(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "td");
            builder.AddAttribute(1, "class", "d-inline-block col-12");
            builder.AddContent(2, (string)T["Global_NoDataFoundMessage|No Data Found"]);
            builder.CloseElement();
        }

        // Card view of one data group: the name as a heading, a menu, then the description. Both
        // texts are truncated, with the full value kept in the title attribute. Clicking anywhere
        // on the card opens the edit dialog.
        private void BuildCard(RenderTreeBuilder builder, DataGroupsModel item)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-sm-12 col-md-6 col-xl-4");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "card card-body cursor-pointer");
            builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnEditDataGroup(item)));

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "d-flex row");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "col-9");
            builder.OpenElement(9, "h6");
            builder.AddAttribute(10, "class", "text-truncate");
            builder.AddAttribute(11, "title", item.Name);
            builder.AddContent(12, item.Name);
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "col-3 row align-items-center ml-auto justify-content-end text-end");
            // The region gives BuildItemMenu its own sequence-number space, so its numbers 0 to 15
            // do not clash with the card's own 0 to 20.
            builder.OpenRegion(15);
            BuildItemMenu(builder, item, "CardEdit|Edit", "CardDelete|Delete");
            builder.CloseRegion();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(16, "<hr class=\"mt-1 mb-1\">");
            builder.OpenElement(17, "span");
            builder.AddAttribute(18, "class", "text-muted text-truncate");
            builder.AddAttribute(19, "title", item.Description);
            builder.AddContent(20, item.Description);
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        // Runs inside ExecuteWithSpinner and waits for the dialog's Result. A new GUID string is
        // generated here as the Id for the dialog to use.
        private async Task OnCreateDataGroup()
        {
            await ExecuteWithSpinner(async () =>
            {
                // "DataGroupsCreateUpdate" and DataGroupModal are shared with OnEditDataGroup.
                // Only the Id parameter tells creating and editing apart.
                var model = await Modal.Show<DataGroupModal>("DataGroupsCreateUpdate", new { Id = Guid.NewGuid().ToString() }, new ModalOptions
                {
                    Size = ModalSize.Large
                }).Result;

                // A cancelled dialog leaves the grid as it is. Any other close reloads it, whether
                // or not data changed.
                if (model.Cancelled)
                    return;

                await _queryGrid.Refresh();
            });
        }
        
        // Same flow as OnCreateDataGroup, but the row's existing Id opens that group in
        // DataGroupModal. It is used by the default row action, the menu edit item and the card
        // click.
        private async Task OnEditDataGroup(DataGroupsModel model)
        {
            await ExecuteWithSpinner(async () =>
            {
                var result = await Modal.Show<DataGroupModal>("DataGroupsCreateUpdate", new { Id = model.Id }, new ModalOptions
                {
                    Size = ModalSize.Large
                }).Result;

                if (result.Cancelled)
                    return;

                await _queryGrid.Refresh();
            });
        }
        
        // Asks for confirmation through a standard ConfirmModal before posting DeleteDataGroup.
        // Unlike create and edit, it does not run inside ExecuteWithSpinner.
        private async Task OnDeleteDataGroup(DataGroupsModel model)
        {
            var response = await Modal.Show<ConfirmModal>("Confirm Deletion", new
            {
                Title = T["DeleteDataGroupWarning|Are you sure you want do this?"].ToString(),
                Message = T["DeleteDataGroupWarningMessage|This will be permanently deleted and cannot be recovered"].ToString(),
                UseStandardModal = true
            }).Result;

            // Only Yes (Data true) deletes; No or closing the dialog gives no data.
            if (response.Data is true)
            {
                try
                {
                    await Client.PostAsync(new DeleteDataGroup
                    {
                        Id = model.Id
                    });

                    // The grid is refreshed only after the post returns without an exception, so a
                    // failed delete leaves the rows unchanged.
                    await _queryGrid.Refresh();
                }
                catch (WebServiceException e)
                {
                    // Only WebServiceException is caught and shown to the user. Any other
                    // exception from the post or the refresh propagates out of the handler.
                    WebServiceValidator.DisplayErrors(e);
                }
            }
        }
        
        // Toggles the clicked scoped value and then switches off the opposite value if it is set,
        // so 0 and 1 are never active together. For example, clicking 0 while 1 is active sets 0
        // on and then clears 1. Clicking 0 again clears 0, leaving neither set, so the filter is
        // off. Values other than 0 and 1 are toggled with no exclusion.
        private async Task OnScopedFilterClicked(int filterValue)
        {
            await _queryGrid.FilterContext["ScopedFilter"].ToggleFilter(filterValue.ToString(), true);

            if (filterValue == 0 && _queryGrid.FilterContext["ScopedFilter"].HasToggleFilter("1"))
                await _queryGrid.FilterContext["ScopedFilter"].ToggleFilter("1", true);

            if (filterValue == 1 && _queryGrid.FilterContext["ScopedFilter"].HasToggleFilter("0"))
                await _queryGrid.FilterContext["ScopedFilter"].ToggleFilter("0", true);
        }
    }
}
