/*
 * Shows an administration modal that lists asset hierarchies in a paged, searchable QueryGrid with
 * both a table and a card layout, and gives each row a menu to edit or delete it. BuildRenderTree
 * builds the Block, ErrorSummary and grid by hand and captures references to them, which the event
 * handlers use later. Create and edit open AssetHierarchyModal, wait for it to close, then refresh
 * the grid. Delete asks for confirmation, posts DeleteAssetHierarchy through Client, shows service
 * errors in the error summary and refreshes the grid. The captured references are set only by
 * rendering, so the handlers rely on the component having rendered once.
 */
using Humanizer;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Shared.Components.Administration;
using Velvobex.Portal.Blazor.Shared.Components.Grids;
using Velvobex.Portal.Blazor.Shared.Components.Grids.Columns;
using Velvobex.Portal.Blazor.Shared.Components.Grids.Filters;
using Velvobex.Portal.Blazor.Shared.Components.Menus;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Command;
using Velvobex.Portal.Blazor.Shared.Components.Modals;
using Velvobex.Portal.Blazor.Shared.Extensions;
using Velvobex.Portal.Blazor.Shared.Services;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain;
using Velvobex.Portal.ServiceModel.Domain.Asset.Commands;
using Velvobex.Portal.ServiceModel.Domain.Asset.Models;
using Velvobex.Portal.ServiceModel.Domain.Asset.Queries;
using Velvobex.Portal.ServiceModel.Domain.Report.Commands;
using Velvobex.Portal.ServiceModel.Domain.Report.Models;
using Velvobex.Portal.ServiceModel.Domain.Report.Queries;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;


namespace Velvobex.Portal.Blazor.Modals.Administration.Asset
{
    /// <summary>
    /// Registers the component as an extra-large administration modal with a title, group, icon and
    /// a list of role names that may open it; HasSaveButton is false because changes go through the
    /// child modal and the delete action.
    /// </summary>
    [AdministrationModal("Asset Hierarchy", "Asset", "sitemap", ModalSize.ExtraLarge, true, new[] { "GodMode", "KingMode", "Administrator", "Asset Hierarchy" }, true, false, HasSaveButton = false)]
    [StringLocalizerKey("AssetHierarchies")]
    [ModelsModal(typeof(AssetHierarchyModel), "/Settings/AssetHierarchies")]
    public class AssetHierarchiesModal : AdministrationComponent
    {

        [Inject] private AuthenticationStateProvider AuthenticationStateProvider { get; set; }
        [Inject] IStringLocalizer<AssetHierarchyModel> T { get; set; }

        // Starts as a plain instance so the field is never null; the reference capture at sequence
        // 66 replaces it with the rendered grid, and Refresh calls go to that rendered instance.
        QueryGrid<AssetHierarchyModel> queryGrid = new();

        // The sequence numbers are hard-coded so Blazor's diff can match frames between renders;
        // within one builder they must stay unique and keep their order, so insert new frames
        // without reusing or reordering existing numbers.
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Block>(0);
            builder.AddAttribute(1, "ShowOnLoad", false);
            // Stores the rendered Block in the inherited Block property; ShowOnLoad false keeps it
            // hidden when the modal opens.
            builder.AddComponentReferenceCapture(2, block => Block = (Block)block);
            builder.CloseComponent();

            builder.OpenComponent<ErrorSummary>(3);
            // The captured summary is what the delete handler clears and fills with errors.
            builder.AddComponentReferenceCapture(4, summary => _errorSummary = (ErrorSummary)summary);
            builder.CloseComponent();

            builder.OpenComponent<QueryGrid<AssetHierarchyModel>>(5);
            // The grid runs the GetAdminAssetHierarchies query itself, starting sorted by Name at
            // 25 rows per page and opening in grid view.
            builder.AddAttribute(6, "Query", typeof(GetAdminAssetHierarchies));
            builder.AddAttribute(7, "DefaultSort", "Name");
            builder.AddAttribute(8, "PageSize", 25);
            builder.AddAttribute(9, "DefaultPageSize", 25);
            builder.AddAttribute(10, "DefaultGridView", true);
            // A row's default action opens the same edit flow as the Edit menu item.
            builder.AddAttribute(11, "DefaultAction", EventCallback.Factory.Create<AssetHierarchyModel>(this, x => OnEditAssetHierarchy(x)));
            builder.AddAttribute(12, "ResetFilters", EventCallback.Factory.Create<QueryGrid<AssetHierarchyModel>>(this, () => OnFilterReset()));
            // Three columns: the row menu at size 1, then Name and Created at size 8 each.
            builder.AddAttribute(13, "Columns", (RenderFragment)(columns =>
            {
                columns.OpenComponent<MenuColumn<AssetHierarchyModel>>(14);
                columns.AddAttribute(15, "Name", T["Global_ButtonEdit|Edit"].Value);
                columns.AddAttribute(16, "Size", 1);
                columns.AddAttribute(17, "Menu", (RenderFragment<AssetHierarchyModel>)(i => HierarchyMenu(i)));
                columns.CloseComponent();

                columns.OpenComponent<PropertyColumn<AssetHierarchyModel, string>>(18);
                columns.AddAttribute(19, "Property", (Expression<Func<AssetHierarchyModel, string>>)(t => t.Name));
                columns.AddAttribute(20, "Size", 8);
                columns.CloseComponent();

                columns.OpenComponent<PropertyColumn<AssetHierarchyModel, DateTimeOffset?>>(21);
                columns.AddAttribute(22, "Property", (Expression<Func<AssetHierarchyModel, DateTimeOffset?>>)(t => t.Created));
                columns.AddAttribute(23, "Size", 8);
                columns.CloseComponent();
            }));
            builder.AddAttribute(24, "Filter", (RenderFragment<FilterContext<AssetHierarchyModel>>)(f => filter =>
            {
                filter.OpenElement(25, "ul");
                filter.AddAttribute(26, "class", "navbar-nav w-100");
                filter.AddAttribute(27, "style", "flex-direction: row;");

                filter.OpenComponent<GlobalSearchFilter<AssetHierarchyModel>>(28);
                // One comma-separated string names every field the global search box applies to,
                // so adding a searchable field means extending this list.
                filter.AddAttribute(29, "Filter", "NameContains,DocumentContains,BuildingNameContains,LevelCodeContains,LevelDescriptionContains,DocumentTypeModelNameContains");
                filter.CloseComponent();

                filter.OpenElement(30, "li");
                filter.AddAttribute(31, "class", "navbar-nav m-1 w-auto ml-auto");

                // Bootstrap display classes make this labelled button visible only from the medium
                // breakpoint upward.
                filter.OpenElement(32, "button");
                filter.AddAttribute(33, "type", "button");
                filter.AddAttribute(34, "class", "btn btn-primary d-none d-md-inline");
                filter.AddAttribute(35, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnCreateAssetHierarchy()));
                filter.AddMarkupContent(36, "<i class=\"far fa-plus mr-2\"></i>");
                filter.AddContent(37, T["AddAssetHierarchyButton|Add Hierarchy"].Value);
                filter.CloseElement();

                // Icon-only twin of the button above, shown only below the medium breakpoint; both
                // call OnCreateAssetHierarchy.
                filter.OpenElement(38, "button");
                filter.AddAttribute(39, "type", "button");
                filter.AddAttribute(40, "class", "btn btn-primary d-inline d-md-none");
                filter.AddAttribute(41, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnCreateAssetHierarchy()));
                filter.AddMarkupContent(42, "<i class=\"far fa-plus\"></i>");
                filter.CloseElement();

                filter.CloseElement();
                filter.CloseElement();
            }));
            // An empty header fragment, so card view renders no header content.
            builder.AddAttribute(43, "CardHeader", (RenderFragment<HeaderContext<AssetHierarchyModel>>)(context => header => { }));
            // Spans the full width so the no-data message fills the row instead of sitting in one
            // cell.
            builder.AddAttribute(44, "NoRows", (RenderFragment)(noRows =>
            {
                noRows.OpenElement(45, "td");
                noRows.AddAttribute(46, "class", "d-inline-block col-12");
                noRows.AddContent(47, T["Global_NoDataFoundMessage|No Data Found"].Value);
                noRows.CloseElement();
            }));
            // Card view: col-sm-12, col-md-6 and col-xl-4 give one, two or three cards per row by
            // screen width; the name is truncated and its full text is kept in the title tooltip.
            builder.AddAttribute(48, "Card", (RenderFragment<AssetHierarchyModel>)(i => card =>
            {
                card.OpenElement(49, "div");
                card.AddAttribute(50, "class", "col-sm-12 col-md-6 col-xl-4");
                card.OpenElement(51, "div");
                card.AddAttribute(52, "class", "card card-body cursor-pointer");
                card.OpenElement(53, "div");
                card.AddAttribute(54, "class", "d-flex row");

                card.OpenElement(55, "div");
                card.AddAttribute(56, "class", "col-10");
                card.OpenElement(57, "div");
                card.AddAttribute(58, "class", "text-truncate");
                card.AddAttribute(59, "title", i.Name);
                card.AddContent(60, i.Name);
                card.CloseElement();
                card.CloseElement();

                card.OpenElement(61, "div");
                card.AddAttribute(62, "class", "col-2");
                card.AddAttribute(63, "style", "text-align: end;");
                // Reuses the same row menu as the table's menu column, so both views offer
                // identical actions.
                card.AddContent(64, HierarchyMenu(i));
                card.CloseElement();

                card.CloseElement();
                card.AddMarkupContent(65, "<hr class=\"mt-1 mb-1\">");
                card.CloseElement();
                card.CloseElement();
            }));
            builder.AddComponentReferenceCapture(66, grid => queryGrid = (QueryGrid<AssetHierarchyModel>)grid);
            builder.CloseComponent();
        }

        // Builds a dropdown for one row; each lambda closes over assetHierarchy, so Edit and
        // Delete act on the row that rendered the menu. Sequence numbers restart at 0 because this
        // is a separate fragment.
        RenderFragment HierarchyMenu(AssetHierarchyModel assetHierarchy) => menu =>
        {
            menu.OpenComponent<DropdownMenu>(0);
            menu.AddAttribute(1, "Icon", "bars");
            menu.AddAttribute(2, "DropdownDirection", "left");
            menu.AddAttribute(3, "ChildContent", (RenderFragment)(items =>
            {
                items.OpenComponent<DropdownItem>(4);
                items.AddAttribute(5, "Icon", "edit");
                items.AddAttribute(6, "IconColour", "warning");
                items.AddAttribute(7, "OnClick", EventCallback.Factory.Create(this, () => OnEditAssetHierarchy(assetHierarchy)));
                items.AddAttribute(8, "ChildContent", (RenderFragment)(content => content.AddContent(9, T["GridEdit|Edit"].Value)));
                items.CloseComponent();

                items.OpenComponent<DropdownItem>(10);
                items.AddAttribute(11, "Icon", "trash-alt");
                items.AddAttribute(12, "IconColour", "danger");
                items.AddAttribute(13, "OnClick", EventCallback.Factory.Create(this, () => OnDeleteAssetHierarchy(assetHierarchy)));
                items.AddAttribute(14, "ChildContent", (RenderFragment)(content => content.AddContent(15, T["GridDelete|Delete"].Value)));
                items.CloseComponent();
            }));
            menu.CloseComponent();
        };

        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();
        }

        // Passes both the Id and the full model to the child modal, waits for it to close, then
        // refreshes the grid so saved changes appear.
        async void OnEditAssetHierarchy(AssetHierarchyModel assetHierarchy)
        {
            await ShowModal<AssetHierarchyModal>(parameters: new { assetHierarchy.Id, AssetHierarchy = assetHierarchy });
            await queryGrid.Refresh();
        }

        private async Task OnDeleteAssetHierarchy(AssetHierarchyModel assetHierarchy)
        {
            // Awaiting Result blocks until the confirmation dialog closes; UseStandardModal is
            // passed through to ConfirmModal.
            var prompt = await Modal.Show<ConfirmModal>("Confirm Cancellation",
              new
              {
                  Message = T["DeleteAssetHierarchyWarning|Are you sure you want to delete this hierarchy?"].Value,
                  UseStandardModal = true
              }).Result;

            // The dialog result is checked against true. The delete only runs when the user
            // confirmed.
            if (prompt.Data is true)
            {
                // Clears errors from any earlier attempt so the summary shows only this delete's
                // outcome.
                _errorSummary.ClearErrors();

                try
                {
                    // Only WebServiceException is caught and shown in the summary; any other
                    // exception leaves this method before the refresh runs.
                    await Client.PostAsync(new DeleteAssetHierarchy { AssetHierarchyId = assetHierarchy.Id });
                }
                catch (WebServiceException ex)
                {
                    _errorSummary.DisplayErrors(ex);
                }
                // Runs after both a successful delete and a caught service error, so the grid
                // always reflects the server's current state.
                await queryGrid.Refresh();
            }
        }

        private async void OnCreateAssetHierarchy()
        {
            // Unlike edit, this passes no model, only an Id set to Guid.Empty's string form; the
            // grid is refreshed after the child modal closes so a new hierarchy appears.
            await ShowModal<AssetHierarchyModal>(parameters: new { Id = Guid.Empty.ToString() });
            await queryGrid.Refresh();
        }
        async void OnFilterReset()
        {

        }
        readonly WebServiceValidator webServiceValidator;
        // Null until the ErrorSummary frame at sequence 4 renders and its reference capture
        // assigns it.
        ErrorSummary _errorSummary;
    }
}
