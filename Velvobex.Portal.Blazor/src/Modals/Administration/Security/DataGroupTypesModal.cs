/*
 * Shows data group types in a paged query grid, with a search box, add buttons, and edit and
 * delete menus for each item in both the row and card layouts. The grid runs the GetDataGroupTypes
 * query itself, and this component supplies only the columns, the filter markup and the templates.
 * Create and edit open the same DataGroupTypeModal under one key, and the grid refreshes when that
 * modal closes without being cancelled. Delete asks for confirmation, posts DeleteDataGroupType,
 * shows any service error in the error summary, then refreshes the grid. The grid and error
 * summary fields are set by reference capture during rendering, so the handlers rely on a render
 * having run first.
 */
using System;
using System.Globalization;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Velvobex.Portal.ServiceModel.Infrastructure;
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Shared.Components.Administration;
using Velvobex.Portal.Blazor.Shared.Components.Grids;
using Velvobex.Portal.Blazor.Shared.Components.Grids.Columns;
using Velvobex.Portal.Blazor.Shared.Components.Menus;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Command;
using Velvobex.Portal.Blazor.Shared.Components.Modals;
using Velvobex.Portal.Blazor.Shared.Extensions;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Commands;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Models;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Queries;
using Velvobex.Portal.ServiceModel.Attributes;
using ServiceStack;

namespace Velvobex.Portal.Blazor.Modals.Administration.Security;

/// <summary>
/// HasSaveButton is false because changes are made through the modal for each item and through the
/// delete call, not by saving this list.
/// </summary>
[AdministrationModal("Data Group Types", "Administration", "layer-group",
    ModalSize.Large, true, new[] { "GodMode", "KingMode", "Data Group Manager", "Administrator" }, true, false,
    HasSaveButton = false)]
[ModelsModal(typeof(DataGroupTypeModel), "/Settings/DataGroupTypes")]
[StringLocalizerKey("DataGroupTypes")]
public class DataGroupTypesModal : AdministrationComponent
{
    // One key serves as the FilterContext indexer both for reading the search text into the input
    // and for writing typed text back.
    private const string SearchFilterKey = "NameContains,DescriptionContains";

    [Inject]
    private IStringLocalizer<DataGroupTypesModal> T { get; set; }
    // The instance created here is replaced by the reference captured at sequence 87 once the grid
    // renders. The create, edit and delete handlers call Refresh on whatever instance this field
    // holds at that time.
    private QueryGrid<DataGroupTypeModel> queryGrid = new();

    private WebServiceValidator webServiceValidator;

    // Set by the reference capture at sequence 5. The delete handler clears it before each attempt
    // and fills it from a WebServiceException.
    private ErrorSummary _errorSummary;

    // The sequence numbers are fixed literals so Blazor's diff can match frames between renders.
    // Renumbering or reusing one inside this method would break that matching.
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Block>(0);
        builder.AddAttribute(1, "ShowOnLoad", false);
        // Block is an inherited member. Capturing it here gives the base class the rendered
        // instance, and ShowOnLoad false keeps it hidden on first display.
        builder.AddComponentReferenceCapture(2, value => Block = (Block)value);
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\r\n");

        builder.OpenComponent<ErrorSummary>(4);
        builder.AddComponentReferenceCapture(5, value => _errorSummary = (ErrorSummary)value);
        builder.CloseComponent();
        builder.AddMarkupContent(6, "\r\n\r\n");

        builder.OpenComponent<QueryGrid<DataGroupTypeModel>>(7);
        // The query is passed as a Type, not an instance, and the grid builds and sends the
        // request itself. The sort by Name and the page size of 50 are applied to that request.
        builder.AddAttribute(8, "Query", (object)typeof(GetDataGroupTypes));
        builder.AddAttribute(9, "DefaultPageSize", 50);
        builder.AddAttribute(10, "PageSize", 50);
        builder.AddAttribute(11, "DefaultGridView", true);
        // Choosing a row runs the same edit path as the Edit menu item and a card click.
        builder.AddAttribute(12, "DefaultAction",
            EventCallback.Factory.Create<DataGroupTypeModel>(this, (DataGroupTypeModel item) => OnEditDataGroupType(item)));
        builder.AddAttribute(13, "DefaultSort", "Name");

        builder.AddAttribute(14, "Columns", (RenderFragment)(columns =>
        {
            columns.OpenComponent<MenuColumn<DataGroupTypeModel>>(15);
            columns.AddAttribute(16, "Name", (string)T["Global_ButtonEdit|Edit"]);
            columns.AddAttribute(17, "Size", 1);
            // The fragment is built for each row item. The grid uses its own localization keys,
            // separate from the card's.
            columns.AddAttribute(18, "Menu", (RenderFragment<DataGroupTypeModel>)(item => menu =>
                BuildActionsMenu(menu, item, T["GridEdit|Edit"], T["GridDelete|Delete"])));
            columns.CloseComponent();
            columns.AddMarkupContent(19, "\r\n        ");

            columns.OpenComponent<PropertyColumn<DataGroupTypeModel, string>>(20);
            columns.AddAttribute(21, "Property", (Expression<Func<DataGroupTypeModel, string>>)(t => t.Name));
            columns.AddAttribute(22, "Size", 5);
            columns.CloseComponent();
            columns.AddMarkupContent(23, "\r\n        ");

            columns.OpenComponent<PropertyColumn<DataGroupTypeModel, string>>(24);
            columns.AddAttribute(25, "Property", (Expression<Func<DataGroupTypeModel, string>>)(t => t.Description));
            columns.AddAttribute(26, "Size", 7);
            columns.CloseComponent();
        }));

        builder.AddAttribute(27, "Filter", (RenderFragment<FilterContext<DataGroupTypeModel>>)(f => filter =>
        {
            filter.OpenElement(28, "ul");
            filter.AddAttribute(29, "class", "navbar-nav w-100");
            filter.AddAttribute(30, "style", "flex-direction: row;");

            filter.OpenElement(31, "li");
            filter.AddAttribute(32, "class", "nav-item m-1 ml-3 w-auto");
            filter.OpenElement(33, "div");
            filter.AddAttribute(34, "class", "form-check form-check-inline form-check-light mb-0 form-group-feedback form-group-feedback-left ");
            filter.OpenElement(35, "input");
            filter.AddAttribute(36, "type", "search");
            filter.AddAttribute(37, "class", "form-control wmin-xl-200");
            filter.AddAttribute(38, "placeholder", (string)T["Global_SearchFilterLabel|Type to filter..."]);
            // A null culture makes BindConverter format the value with the invariant culture. A
            // null filter renders as an empty box.
            filter.AddAttribute(39, "value", BindConverter.FormatValue(f[SearchFilterKey].Filter, (CultureInfo)null));
            // The binder writes each keystroke straight into the filter entry, so the grid sees
            // the new text on every input event rather than on change.
            filter.AddAttribute(40, "oninput", EventCallback.Factory.CreateBinder(this,
                (string value) => f[SearchFilterKey].Filter = value, f[SearchFilterKey].Filter, (CultureInfo)null));
            // Marks that the oninput handler updates "value", so the diff keeps the rendered value
            // in step with what the user typed.
            filter.SetUpdatesAttributeName("value");
            filter.CloseElement();
            filter.AddMarkupContent(41, "\r\n                    ");
            filter.AddMarkupContent(42, "<div class=\"form-control-feedback\"><i class=\"far fa-search text-muted font-size-base\"></i></div>");
            filter.CloseElement();
            filter.CloseElement();
            filter.AddMarkupContent(43, "\r\n            ");

            filter.OpenElement(44, "li");
            filter.AddAttribute(45, "class", "navbar-nav m-1 w-auto ml-auto");

            filter.OpenElement(46, "button");
            filter.AddAttribute(47, "type", "button");
            // The two add buttons are a responsive pair: this one, with text, shows from medium
            // width up, and the icon-only one below shows on smaller screens. Both run
            // OnCreateDataGroupType.
            filter.AddAttribute(48, "class", "btn btn-primary d-none d-md-inline");
            filter.AddAttribute(49, "data-toggle", "button");
            filter.AddAttribute(50, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCreateDataGroupType));
            filter.AddMarkupContent(51, "<i class=\"far fa-plus\"></i>");
            filter.AddContent(52, (string)T["AddNewDataGroupTypeButton|Add Group Type"]);
            filter.CloseElement();
            filter.AddMarkupContent(53, "\r\n                ");

            filter.OpenElement(54, "button");
            filter.AddAttribute(55, "type", "button");
            filter.AddAttribute(56, "class", "btn btn-primary d-inline d-md-none");
            filter.AddAttribute(57, "data-toggle", "button");
            filter.AddAttribute(58, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCreateDataGroupType));
            filter.AddMarkupContent(59, "<i class=\"far fa-plus\"></i>");
            filter.CloseElement();

            filter.CloseElement();
            filter.CloseElement();
        }));

        // The card header is an empty fragment, so nothing renders above the cards.
        builder.AddAttribute(60, "CardHeader", (RenderFragment<HeaderContext<DataGroupTypeModel>>)(context => header => { }));

        builder.AddAttribute(61, "NoRows", (RenderFragment)(noRows =>
        {
            noRows.OpenElement(62, "td");
            noRows.AddAttribute(63, "class", "d-inline-block col-12");
            noRows.AddContent(64, (string)T["Global_NoDataFoundMessage|No Data Found"]);
            noRows.CloseElement();
        }));

        builder.AddAttribute(65, "Card", (RenderFragment<DataGroupTypeModel>)(item => card =>
        {
            card.OpenElement(66, "div");
            card.AddAttribute(67, "class", "col-sm-12 col-md-6 col-xl-4");
            card.OpenElement(68, "div");
            card.AddAttribute(69, "class", "card card-body cursor-pointer");
            // Clicking anywhere on the card opens the edit modal for that item.
            card.AddAttribute(70, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnEditDataGroupType(item)));

            card.OpenElement(71, "div");
            card.AddAttribute(72, "class", "d-flex row");
            card.OpenElement(73, "div");
            card.AddAttribute(74, "class", "col-5");
            card.OpenElement(75, "h6");
            card.AddAttribute(76, "class", "text-truncate");
            card.AddAttribute(77, "title", item.Name);
            card.AddContent(78, item.Name);
            card.CloseElement();
            card.CloseElement();
            card.AddMarkupContent(79, "\r\n                    ");
            card.OpenElement(80, "div");
            card.AddAttribute(81, "class", "col-3 row align-items-center ml-auto justify-content-end text-end");
            // The same menu builder as the grid column, with card-specific localization keys. The
            // region it opens keeps its numbering apart from the card's.
            BuildActionsMenu(card, item, T["CardEdit|Edit"], T["CardDelete|Delete"]);
            card.CloseElement();
            card.CloseElement();

            card.AddMarkupContent(82, "\r\n                <hr class=\"mt-1 mb-1\">\r\n                ");
            card.OpenElement(83, "span");
            card.AddAttribute(84, "class", "text-muted text-truncate");
            card.AddAttribute(85, "title", item.Description);
            card.AddContent(86, item.Description);
            card.CloseElement();

            card.CloseElement();
            card.CloseElement();
        }));

        // The capture is added last, just before CloseComponent, so it applies to the grid
        // component opened at sequence 7.
        builder.AddComponentReferenceCapture(87, value => queryGrid = (QueryGrid<DataGroupTypeModel>)value);
        builder.CloseComponent();
    }

    // Builds a dropdown with Edit and Delete items bound to one item. It is called from both the
    // grid column and the card template, each passing its own localized labels.
    private void BuildActionsMenu(RenderTreeBuilder builder, DataGroupTypeModel item, string editText, string deleteText)
    {
        // The region gives this method its own sequence-number scope. Its numbers 0 to 17
        // therefore do not collide with those of the column or card builder that calls it.
        builder.OpenRegion(0);
        builder.OpenComponent<DropdownMenu>(1);
        builder.AddAttribute(2, "Icon", "bars");
        builder.AddAttribute(3, "DropdownDirection", "left");
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(menu =>
        {
            menu.OpenComponent<DropdownItem>(5);
            menu.AddAttribute(6, "Icon", "edit");
            menu.AddAttribute(7, "OnClick", EventCallback.Factory.Create(this, () => OnEditDataGroupType(item)));
            menu.AddAttribute(8, "IconColour", "warning");
            menu.AddAttribute(9, "ChildContent", (RenderFragment)(content => content.AddContent(10, editText)));
            menu.CloseComponent();
            menu.AddMarkupContent(11, "\r\n                    ");

            menu.OpenComponent<DropdownItem>(12);
            menu.AddAttribute(13, "Icon", "trash-alt");
            menu.AddAttribute(14, "OnClick", EventCallback.Factory.Create(this, () => OnDeleteDataGroupType(item)));
            menu.AddAttribute(15, "IconColour", "danger");
            menu.AddAttribute(16, "ChildContent", (RenderFragment)(content => content.AddContent(17, deleteText)));
            menu.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    // Runs inside ExecuteWithSpinner, so the spinner covers the whole time the child modal is open
    // and the refresh that follows.
    private async Task OnCreateDataGroupType()
    {
        await ExecuteWithSpinner(async () =>
        {
            // A fresh Guid string is passed as Id for a new item. Edit passes the existing Id
            // under the same modal key.
            var result = await Modal.Show<DataGroupTypeModal>("DataGroupTypesCreateUpdate", new
                {
                    Id = Guid.NewGuid().ToString()
                },
                new ModalOptions()
                {
                    Size = ModalSize.Large
                }).Result;

            // Only a modal that closes without being cancelled triggers a reload. Cancelling
            // leaves the grid as it was.
            if (!result.Cancelled)
            {
                await queryGrid.Refresh();
            }
        });
    }

    private async Task OnEditDataGroupType(DataGroupTypeModel model)
    {
        await ExecuteWithSpinner(async () =>
        {
            // The model's Id is converted to a string to match the shape of the create call.
            var result = await Modal.Show<DataGroupTypeModal>("DataGroupTypesCreateUpdate", new
            {
                Id = model.Id.ToString()
            }, new ModalOptions()
            {
                Size = ModalSize.Large
            }).Result;

            if (!result.Cancelled)
            {
                await queryGrid.Refresh();
            }
        });
    }

    // Unlike create and edit, this is not wrapped in ExecuteWithSpinner. Only an accepted
    // confirmation sends the delete request.
    private async Task OnDeleteDataGroupType(DataGroupTypeModel model)
    {
        var result = await Modal.Show<ConfirmModal>(T["ConfirmDeletion|Confirm Deletion"],
            new
            {
                Title = (string)T["DeleteDataGroupTypeWarning|Are you sure you want do this?"],
                Message = (string)T["DeleteDataGroupTypeWarningMessage|This will be permanently deleted and cannot be recovered."],
                UseInBuiltIcon = true,
                UseStandardModal = true
            }).Result;
        // The confirm modal must both close without being cancelled and return true in Data before
        // anything is deleted.
        if (!result.Cancelled && (bool)result.Data)
        {
            // Clearing first means only errors from this attempt are shown.
            _errorSummary.ClearErrors();
            try
            {
                await Client.PostAsync(new DeleteDataGroupType()
                {
                    Id = model.Id
                });
            }
            catch (global::ServiceStack.WebServiceException ex)
            {
                // Only WebServiceException is caught and shown here. Any other exception leaves
                // the method before the refresh.
                _errorSummary.DisplayErrors(ex);
            }

            // The refresh runs after a caught service error as well as after success, so the grid
            // reloads either way.
            await queryGrid.Refresh();
        }
    }
}
