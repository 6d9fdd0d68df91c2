/*
 * Shows the document types as a searchable, paged grid, with a card layout as well, and lets the
 * user add, edit or delete entries from it. BuildRenderTree builds a Block, an ErrorSummary and a
 * QueryGrid fed by the GetDocumentTypes query, and it captures each of them into a field or
 * property. Edit and create open DocumentTypeModal, then refresh the captured grid. Delete asks
 * for confirmation first, posts DeleteDocumentType, shows any service error in the captured
 * ErrorSummary, and then refreshes. The row menu column and the card layout both call
 * DocumentTypeMenu, so they offer the same two actions.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Velvobex.Portal.Blazor.Shared.Components.Administration;
using Velvobex.Portal.Blazor.Shared.Components.Menus;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Command;
using Velvobex.Portal.Blazor.Shared.Extensions;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain.DocumentStorage.Models;
using ServiceStack;

namespace Velvobex.Portal.Blazor.Modals.Administration.Document
{
    using Components = Velvobex.Portal.Blazor.Shared.Components;
    [AdministrationModal("Document Types", "Content", "file-edit", Components.Modal.ModalSize.Large, true, new[] { "GodMode", "Administrator", "Data Administrator" }, true, false, HasSaveButton = false)]
    [StringLocalizerKey("DocumentTypes")]
    [ModelsModal(typeof(ServiceModel.Domain.DocumentStorage.Models.DocumentTypeModel), "/Settings/DocumentTypes")]
    public class DocumentTypesModal : AdministrationComponent
    {
        WebServiceValidator webServiceValidator;

        [Inject]
        AuthenticationStateProvider AuthenticationStateProvider { get; set; }

        [Inject]
        IStringLocalizer<DocumentTypesModal> T { get; set; }

        // Set by the reference capture in BuildRenderTree. Only the delete handler uses it, and
        // the user can reach that handler only from rendered UI, so by then the component has
        // rendered.
        private Components.ErrorSummary _errorSummary;

        // The initializer means the field is never null before the first render. After rendering,
        // the capture at the end of BuildRenderTree replaces it with the rendered grid instance,
        // and the handlers call Refresh on that instance.
        Components.Grids.QueryGrid<ServiceModel.Domain.DocumentStorage.Models.DocumentTypeModel> queryGrid = new Components.Grids.QueryGrid<ServiceModel.Domain.DocumentStorage.Models.DocumentTypeModel>();

        // The render tree is built by hand. Each sequence number is a fixed constant tied to its
        // position in the code, so the diff can match frames between renders. Numbers restart
        // inside each separate fragment, which is why DocumentTypeMenu starts again at 0.
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Components.Block>(0);
            builder.AddAttribute(1, "ShowOnLoad", false);
            // Stores the rendered Block component in the inherited Block property.
            builder.AddComponentReferenceCapture(2, value => Block = (Components.Block)value);
            builder.CloseComponent();

            builder.OpenComponent<Components.ErrorSummary>(3);
            builder.AddComponentReferenceCapture(4, value => _errorSummary = (Components.ErrorSummary)value);
            builder.CloseComponent();

            builder.OpenComponent<Components.Grids.QueryGrid<DocumentTypeModel>>(5);
            // Passes the query's Type, not an instance of it. The cast to object selects the
            // AddAttribute overload that takes an object value.
            builder.AddAttribute(6, "Query", (object)typeof(ServiceModel.Domain.DocumentStorage.Queries.GetDocumentTypes));
            builder.AddAttribute(7, "DefaultSort", "Name");
            builder.AddAttribute(8, "PageSize", 25);
            builder.AddAttribute(9, "DefaultPageSize", 25);
            builder.AddAttribute(10, "DefaultGridView", true);
            // Clicking a row runs the same edit path as the menu's Edit item. OnEditDocumentType
            // returns void, so this callback finishes as soon as the modal opens, and the refresh
            // happens later.
            builder.AddAttribute(11, "DefaultAction", EventCallback.Factory.Create<DocumentTypeModel>(this, x => OnEditDocumentType(x)));
            builder.AddAttribute(12, "Columns", (RenderFragment)(columns =>
            {
                columns.OpenComponent<Components.Grids.Columns.MenuColumn<DocumentTypeModel>>(13);
                columns.AddAttribute(14, "Name", (string)T["Global_ButtonEdit|Edit"]);
                columns.AddAttribute(15, "Size", 1);
                columns.AddAttribute(16, "Menu", (RenderFragment<DocumentTypeModel>)DocumentTypeMenu);
                columns.CloseComponent();

                columns.OpenComponent<Components.Grids.Columns.CustomColumn<DocumentTypeModel, bool>>(17);
                // The expression tells the column which property it is bound to, while the Custom
                // fragment below supplies what the cell displays.
                columns.AddAttribute(18, "Property", (Expression<Func<DocumentTypeModel, bool>>)(t => t.PinningSupported));
                columns.AddAttribute(19, "Size", 3);
                columns.AddAttribute(20, "Title", "Pinning Supported");
                // A curried lambda: each row item produces its own fragment that renders the cell.
                columns.AddAttribute(21, "Custom", (RenderFragment<DocumentTypeModel>)(pinningSupported => cell =>
                {
                    // A row with PinningSupported true shows the green check (sequence 22); a row
                    // with false shows the red cross (sequence 23). Giving each branch its own
                    // number lets the diff tell the two markups apart.
                    if (pinningSupported.PinningSupported)
                    {
                        cell.AddMarkupContent(22, "<i class=\"text-success far fa-check\"></i>");
                    }
                    else
                    {
                        cell.AddMarkupContent(23, "<i class=\"text-danger far fa-times\"></i>");
                    }
                }));
                columns.CloseComponent();

                columns.OpenComponent<Components.Grids.Columns.PropertyColumn<DocumentTypeModel, string>>(24);
                columns.AddAttribute(25, "Property", (Expression<Func<DocumentTypeModel, string>>)(t => t.Code));
                columns.AddAttribute(26, "Size", 8);
                columns.CloseComponent();

                columns.OpenComponent<Components.Grids.Columns.PropertyColumn<DocumentTypeModel, string>>(27);
                columns.AddAttribute(28, "Property", (Expression<Func<DocumentTypeModel, string>>)(t => t.Name));
                columns.AddAttribute(29, "Size", 8);
                columns.CloseComponent();
            }));
            // The filter bar gets the grid's FilterContext. Reads and writes must use the same
            // combined key string, or the box would show one entry and change another.
            builder.AddAttribute(30, "Filter", (RenderFragment<Components.Grids.FilterContext<DocumentTypeModel>>)(f => filter =>
            {
                filter.OpenElement(31, "ul");
                filter.AddAttribute(32, "class", "navbar-nav w-100");
                filter.AddAttribute(33, "style", "flex-direction: row;");

                filter.OpenElement(34, "li");
                filter.AddAttribute(35, "class", "nav-item m-1 ml-3 w-auto");
                filter.OpenElement(36, "div");
                filter.AddAttribute(37, "class", "form-check form-check-inline form-check-light mb-0 form-group-feedback form-group-feedback-left ");
                filter.OpenElement(38, "input");
                filter.AddAttribute(39, "type", "search");
                filter.AddAttribute(40, "class", "form-control wmin-xl-200");
                filter.AddAttribute(41, "placeholder", (string)T["Global_SearchFilterLabel|Type to filter..."]);
                // Shows the entry's current Filter value in the box. BindConverter formats null as
                // no value.
                filter.AddAttribute(42, "value", BindConverter.FormatValue(f["NameContains,CodeContains"].Filter));
                // Writes the box's text into the filter entry on every input event, not only on
                // change. The third argument is the current value, which the binder falls back on.
                filter.AddAttribute(43, "oninput", EventCallback.Factory.CreateBinder(this, (string value) => f["NameContains,CodeContains"].Filter = value, f["NameContains,CodeContains"].Filter));
                // Tells the renderer that the browser itself updates the value attribute, so a
                // re-render does not overwrite text the user is typing.
                filter.SetUpdatesAttributeName("value");
                filter.CloseElement();
                filter.AddMarkupContent(44, "<div class=\"form-control-feedback\"><i class=\"far fa-search text-muted font-size-base\"></i></div>");
                filter.CloseElement();
                filter.CloseElement();

                // Two buttons call the same create handler. The Bootstrap display classes show the
                // labelled one from the md breakpoint up and the icon-only one below it.
                filter.OpenElement(45, "li");
                filter.AddAttribute(46, "class", "navbar-nav m-1 w-auto ml-auto");
                filter.OpenElement(47, "button");
                filter.AddAttribute(48, "type", "button");
                filter.AddAttribute(49, "class", "btn btn-primary d-none d-md-inline");
                filter.AddAttribute(50, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnCreateDocumentType()));
                filter.AddMarkupContent(51, "<i class=\"far fa-plus mr-2\"></i>");
                filter.AddContent(52, (string)T["AddDocumentButton|Add Document"]);
                filter.CloseElement();
                filter.OpenElement(53, "button");
                filter.AddAttribute(54, "type", "button");
                filter.AddAttribute(55, "class", "btn btn-primary d-inline d-md-none");
                filter.AddAttribute(56, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnCreateDocumentType()));
                filter.AddMarkupContent(57, "<i class=\"far fa-plus\"></i>");
                filter.CloseElement();
                filter.CloseElement();

                filter.CloseElement();
            }));
            // An empty header fragment, so no extra content is drawn in the card header.
            builder.AddAttribute(58, "CardHeader", (RenderFragment<Components.Grids.HeaderContext<DocumentTypeModel>>)(context => header => { }));
            builder.AddAttribute(59, "NoRows", (RenderFragment)(noRows =>
            {
                // Rendered as a table cell, so the message fits inside the grid's table markup.
                noRows.OpenElement(60, "td");
                noRows.AddAttribute(61, "class", "d-inline-block col-12");
                noRows.AddContent(62, (string)T["Global_NoDataFoundMessage|No Data Found"]);
                noRows.CloseElement();
            }));
            // The card layout for each item: the code at the top beside the action menu, a rule,
            // then the name in muted text. Each truncated text also sets a title, so hovering
            // shows the full value.
            builder.AddAttribute(63, "Card", (RenderFragment<DocumentTypeModel>)(i => card =>
            {
                card.OpenElement(64, "div");
                card.AddAttribute(65, "class", "col-sm-12 col-md-6 col-xl-4");
                card.OpenElement(66, "div");
                card.AddAttribute(67, "class", "card card-body cursor-pointer");
                card.OpenElement(68, "div");
                card.AddAttribute(69, "class", "d-flex row");
                card.OpenElement(70, "div");
                card.AddAttribute(71, "class", "col-10");
                card.OpenElement(72, "div");
                card.AddAttribute(73, "class", "text-truncate");
                card.AddAttribute(74, "title", i.Code);
                card.AddContent(75, i.Code);
                card.CloseElement();
                card.CloseElement();
                card.OpenElement(76, "div");
                card.AddAttribute(77, "class", "col-2");
                card.AddAttribute(78, "style", "text-align: end;");
                // Reuses the row menu, so the card's actions stay the same as the grid's.
                card.AddContent(79, DocumentTypeMenu(i));
                card.CloseElement();
                card.CloseElement();
                card.AddMarkupContent(80, "<hr class=\"mt-1 mb-1\">");
                card.OpenElement(81, "span");
                card.AddAttribute(82, "class", "text-muted text-truncate");
                card.AddAttribute(83, "title", i.Name);
                card.AddContent(84, i.Name);
                card.CloseElement();
                card.CloseElement();
                card.CloseElement();
            }));
            // Must come after every AddAttribute on this component, because the builder rejects
            // attributes added after a non-attribute frame.
            builder.AddComponentReferenceCapture(85, value => queryGrid = (Components.Grids.QueryGrid<DocumentTypeModel>)value);
            builder.CloseComponent();
        }

        // Builds the Edit/Delete dropdown for one item. Each call's fragment captures that item,
        // so a click acts on the row or card it was rendered for.
        RenderFragment DocumentTypeMenu(DocumentTypeModel item) => menu =>
        {
            menu.OpenComponent<DropdownMenu>(0);
            menu.AddAttribute(1, "Icon", "bars");
            menu.AddAttribute(2, "DropdownDirection", "left");
            menu.AddAttribute(3, "ChildContent", (RenderFragment)(items =>
            {
                items.OpenComponent<DropdownItem>(4);
                items.AddAttribute(5, "Icon", "edit");
                items.AddAttribute(6, "IconColour", "warning");
                items.AddAttribute(7, "OnClick", EventCallback.Factory.Create(this, () => OnEditDocumentType(item)));
                items.AddAttribute(8, "ChildContent", (RenderFragment)(content => content.AddContent(9, (string)T["GridEdit|Edit"])));
                items.CloseComponent();

                items.OpenComponent<DropdownItem>(10);
                items.AddAttribute(11, "Icon", "trash-alt");
                items.AddAttribute(12, "IconColour", "danger");
                // This lambda returns OnDeleteDocumentType's Task, so the callback waits for the
                // whole confirm, delete and refresh sequence.
                items.AddAttribute(13, "OnClick", EventCallback.Factory.Create(this, () => OnDeleteDocumentType(item)));
                items.AddAttribute(14, "ChildContent", (RenderFragment)(content => content.AddContent(15, (string)T["GridDelete|Delete"])));
                items.CloseComponent();
            }));
            menu.CloseComponent();
        };

        // Passes the row's Id with Create false. It waits for DocumentTypeModal to close before
        // reloading the grid, so any saved change shows up.
        async void OnEditDocumentType(ServiceModel.Domain.DocumentStorage.Models.DocumentTypeModel document)
        {
            await ShowModal<DocumentTypeModal>(new { document.Id, Create = false });
            await queryGrid.Refresh();
        }

        async Task OnDeleteDocumentType(ServiceModel.Domain.DocumentStorage.Models.DocumentTypeModel model)
        {
            // Parameters go in as an anonymous object. .Value takes the plain string out of each
            // LocalizedString.
            var confirmation = Modal.Show<Components.Modals.ConfirmModal>("Confirm Cancellation", new
            {
                Title = T["DeleteDocumentTypeWarning|Are you sure you want to do this?"].Value,
                Message = T["DeleteDocumentTypeWarningMessage|This will be permanently deleted and cannot be recovered"].Value,
                UseStandardModal = true
            });
            // Waits until the user answers or closes the confirm modal.
            var result = await confirmation.Result;

            // result.Data is checked against true, so a dismissed confirm modal counts as No.
            if (result.Data is true)
            {
                // Clears errors first, so the summary shows only errors from this delete attempt.
                _errorSummary.ClearErrors();

                try
                {
                    await Client.PostAsync(new ServiceModel.Domain.DocumentStorage.Commands.DeleteDocumentType()
                    {
                        DocumentTypeId = model.Id
                    });
                }
                catch (WebServiceException ex)
                {
                    // Only WebServiceException is caught here. Any other exception leaves the
                    // method before the refresh below.
                    _errorSummary.DisplayErrors(ex);
                }

                // Runs after both a successful delete and a caught service error, so the grid
                // reloads from the server either way.
                await queryGrid.Refresh();
            }
        }

        async void OnCreateDocumentType()
        {
            // Opens the same DocumentTypeModal used for editing, this time with Create set to
            // true, and refreshes the grid once it closes.
            await ShowModal<DocumentTypeModal>(new { Id = Guid.Empty.ToString(), Create = true, });
            await queryGrid.Refresh();
        }

    }
}
