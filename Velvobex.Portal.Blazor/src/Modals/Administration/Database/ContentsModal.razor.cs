/*
 * Shows an administration modal that lists content records in a paged, filterable grid and lets
 * the user edit or delete each one. BuildRenderTree builds the markup by hand: a Block component,
 * then a QueryGrid bound to the GetContent query, with fragments for the list columns, the search
 * filter, the empty state and the card view. Every edit path (row menu, card click, card menu,
 * grid default action) goes through OnEditContent, and delete goes through OnDeleteContent. Both
 * handlers call Refresh on the captured grid reference, so the grid must have rendered once before
 * they can update it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Shared.Components.Administration;
using Velvobex.Portal.Blazor.Shared.Components.Grids;
using Velvobex.Portal.Blazor.Shared.Components.Grids.Columns;
using Velvobex.Portal.Blazor.Shared.Components.Menus;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Command;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;
using Velvobex.Portal.Blazor.Shared.Components.Modals;
using Velvobex.Portal.Blazor.Shared.Extensions;
using Velvobex.Portal.Blazor.Shared.Models;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain.Content.Commands;
using Velvobex.Portal.ServiceModel.Domain.Content.Models;
using Velvobex.Portal.ServiceModel.Domain.Content.Queries;
using Velvobex.Portal.ServiceModel.Infrastructure;
using ServiceStack;
using System;
using System.IO;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Velvobex.Portal.Blazor.Modals.Administration.Database
{
    [AdministrationModal("Contents", "Database", "brackets-curly", ModalSize.ExtraLarge, true, new[] { "GodMode" }, true, false, HasSaveButton = false)]
    [StringLocalizerKey("Contents")]
    [ModelsModal(typeof(ContentModel), "/Settings/Contents")]
    public class ContentsModal : AdministrationComponent
    {
        [Inject] AuthenticationStateProvider AuthenticationStateProvider { get; set; }
        // Each key pairs an identifier with readable text after the bar, for example
        // "GridEdit|Edit"; every label in the render tree is read through this localizer.
        [Inject] IStringLocalizer<ContentsModal> T { get; set; }

        ContentModel contentModel { get; set; }
        WebServiceValidator webServiceValidator;

        // The reference capture at the end of BuildRenderTree replaces this instance with the
        // rendered grid, which is the one the handlers refresh.
        QueryGrid<ContentModel> queryGrid = new();

        // Sequence numbers 0 to 109 are fixed literals that rise through the method; Blazor diffs
        // renders by them, so new content needs new numbers rather than renumbered old ones.
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // With ShowOnLoad set to false the Block starts hidden; the captured reference sets
            // the inherited Block property for base-class use.
            builder.OpenComponent<Block>(0);
            builder.AddAttribute(1, "ShowOnLoad", false);
            builder.AddComponentReferenceCapture(2, value => Block = (Block)value);
            builder.CloseComponent();
            builder.AddMarkupContent(3, "\r\n\r\n");

            // The grid runs the GetContent request itself, sorted by Name, ten rows per page, and
            // opens in grid view rather than card view.
            builder.OpenComponent<QueryGrid<ContentModel>>(4);
            builder.AddAttribute(5, "Query", typeof(GetContent));
            builder.AddAttribute(6, "DefaultSort", "Name");
            builder.AddAttribute(7, "PageSize", 10);
            builder.AddAttribute(8, "DefaultPageSize", 10);
            builder.AddAttribute(9, "DefaultGridView", true);
            // The default action on a row uses the same edit handler as the menu items, so every
            // edit path ends in one refresh rule.
            builder.AddAttribute(10, "DefaultAction", EventCallback.Factory.Create<ContentModel>(this, OnEditContent));

            // Column sizes here are 1 for the menu, 4 each for Name, Type and Url, and 8 for
            // Definition.
            builder.AddAttribute(11, "Columns", (RenderFragment)(columns =>
            {
                columns.OpenComponent<MenuColumn<ContentModel>>(12);
                columns.AddAttribute(13, "Name", T["Global_ButtonEdit|Edit"].Value);
                columns.AddAttribute(14, "Size", 1);
                // The row item i is captured by each item's lambda, so a click edits or deletes
                // the row the menu was rendered for, not a shared variable.
                columns.AddAttribute(15, "Menu", (RenderFragment<ContentModel>)(i => menu =>
                {
                    menu.OpenComponent<DropdownMenu>(16);
                    menu.AddAttribute(17, "Icon", "bars");
                    menu.AddAttribute(18, "DropdownDirection", "left");
                    menu.AddAttribute(19, "ChildContent", (RenderFragment)(items =>
                    {
                        items.OpenComponent<DropdownItem>(20);
                        items.AddAttribute(21, "Icon", "edit");
                        items.AddAttribute(22, "OnClick", EventCallback.Factory.Create(this, () => OnEditContent(i)));
                        items.AddAttribute(23, "IconColour", "warning");
                        items.AddAttribute(24, "ChildContent", (RenderFragment)(text =>
                        {
                            text.AddContent(25, T["GridEdit|Edit"].Value);
                        }));
                        items.CloseComponent();
                        items.AddMarkupContent(26, "\r\n                    ");
                        items.OpenComponent<DropdownItem>(27);
                        items.AddAttribute(28, "Icon", "trash-alt");
                        items.AddAttribute(29, "OnClick", EventCallback.Factory.Create(this, () => OnDeleteContent(i)));
                        items.AddAttribute(30, "IconColour", "danger");
                        items.AddAttribute(31, "ChildContent", (RenderFragment)(text =>
                        {
                            text.AddContent(32, T["GridDelete|Delete"].Value);
                        }));
                        items.CloseComponent();
                    }));
                    menu.CloseComponent();
                }));
                columns.CloseComponent();
                columns.AddMarkupContent(33, "\r\n\r\n        ");

                // Each PropertyColumn receives an expression rather than a value, so the grid can
                // read the member name for the header and sorting as well as its value.
                columns.OpenComponent<PropertyColumn<ContentModel, string>>(34);
                columns.AddAttribute(35, "Property", (Expression<Func<ContentModel, string>>)(t => t.Name));
                columns.AddAttribute(36, "Size", 4);
                columns.CloseComponent();
                columns.AddMarkupContent(37, "\r\n        ");

                columns.OpenComponent<PropertyColumn<ContentModel, string>>(38);
                columns.AddAttribute(39, "Property", (Expression<Func<ContentModel, string>>)(t => t.Type));
                columns.AddAttribute(40, "Size", 4);
                columns.CloseComponent();
                columns.AddMarkupContent(41, "\r\n        ");

                columns.OpenComponent<PropertyColumn<ContentModel, string>>(42);
                columns.AddAttribute(43, "Property", (Expression<Func<ContentModel, string>>)(t => t.Url));
                columns.AddAttribute(44, "Size", 4);
                columns.CloseComponent();
                columns.AddMarkupContent(45, "\r\n        ");

                columns.OpenComponent<PropertyColumn<ContentModel, string>>(46);
                columns.AddAttribute(47, "Property", (Expression<Func<ContentModel, string>>)(t => t.Definition));
                columns.AddAttribute(48, "Size", 8);
                columns.CloseComponent();
            }));

            // One search box feeds a single filter entry whose key lists four Contains fields, so
            // one typed string is applied under that combined key instead of four separate inputs.
            builder.AddAttribute(49, "Filter", (RenderFragment<FilterContext<ContentModel>>)(f => filter =>
            {
                filter.OpenElement(50, "ul");
                filter.AddAttribute(51, "class", "navbar-nav");
                filter.OpenElement(52, "li");
                filter.AddAttribute(53, "class", "nav-item mr-3 mt-1");
                filter.OpenElement(54, "div");
                filter.AddAttribute(55, "class", "form-check form-check-inline form-check-light mb-0 form-group-feedback form-group-feedback-left ");
                filter.OpenElement(56, "input");
                filter.AddAttribute(57, "type", "search");
                filter.AddAttribute(58, "class", "form-control wmin-xl-200");
                filter.AddAttribute(59, "placeholder", T["Global_SearchFilterLabel|Type to filter..."].Value);
                // The input's value is formatted from the current filter text, so a filter already
                // held by the grid shows again after a re-render.
                filter.AddAttribute(60, "value", BindConverter.FormatValue(f["NameContains,TypeContains,UrlContains,DefinitionContains"].Filter));
                // oninput fires on each keystroke, not on blur, so the filter is updated as the
                // user types; the third argument is the current value the binder starts from.
                filter.AddAttribute(61, "oninput", EventCallback.Factory.CreateBinder(this,
                    (string value) => f["NameContains,TypeContains,UrlContains,DefinitionContains"].Filter = value,
                    f["NameContains,TypeContains,UrlContains,DefinitionContains"].Filter));
                // This tells the renderer that the browser changes the value attribute, so the
                // diff does not overwrite text the user is typing.
                filter.SetUpdatesAttributeName("value");
                filter.CloseElement();
                filter.AddMarkupContent(62, "\r\n                    ");
                filter.AddMarkupContent(63, "<div class=\"form-control-feedback\"><i class=\"far fa-search text-muted font-size-base\"></i></div>");
                filter.CloseElement();
                filter.CloseElement();
                filter.CloseElement();
            }));

            // An empty fragment is passed so the card header renders nothing.
            builder.AddAttribute(64, "CardHeader", (RenderFragment<HeaderContext<ContentModel>>)(context => header => { }));

            builder.AddAttribute(65, "NoRows", (RenderFragment)(noRows =>
            {
                // The message sits in a td with full-width classes so it takes a table cell when
                // no rows come back.
                noRows.OpenElement(66, "td");
                noRows.AddAttribute(67, "class", "d-inline-block col-12");
                noRows.AddContent(68, T["Global_NoDataFoundMessage|No Data Found"].Value);
                noRows.CloseElement();
            }));

            // In card view each record is a clickable card; clicking anywhere on the card body
            // calls OnEditContent for that record.
            builder.AddAttribute(69, "Card", (RenderFragment<ContentModel>)(i => card =>
            {
                card.OpenElement(70, "div");
                card.AddAttribute(71, "class", "col-sm-12 col-md-6 col-xl-4");
                card.OpenElement(72, "div");
                card.AddAttribute(73, "class", "card card-body cursor-pointer");
                card.AddAttribute(74, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnEditContent(i)));
                card.OpenElement(75, "div");
                card.AddAttribute(76, "class", "d-flex row");
                card.OpenElement(77, "div");
                card.AddAttribute(78, "class", "col-10");
                card.OpenElement(79, "div");
                card.AddAttribute(80, "class", "text-truncate");
                card.AddAttribute(81, "title", i.Name);
                card.AddContent(82, i.Name);
                card.CloseElement();
                card.CloseElement();
                card.AddMarkupContent(83, "\r\n                    ");
                card.OpenElement(84, "div");
                card.AddAttribute(85, "class", "col-2");
                card.AddAttribute(86, "style", "text-align: end;");
                // Unlike the row menu, the card menu offers only Edit; deleting is reached only
                // from the grid's menu column.
                card.OpenComponent<DropdownMenu>(87);
                card.AddAttribute(88, "Icon", "bars");
                card.AddAttribute(89, "DropdownDirection", "left");
                card.AddAttribute(90, "ChildContent", (RenderFragment)(items =>
                {
                    items.OpenComponent<DropdownItem>(91);
                    items.AddAttribute(92, "Icon", "edit");
                    items.AddAttribute(93, "OnClick", EventCallback.Factory.Create(this, () => OnEditContent(i)));
                    items.AddAttribute(94, "IconColour", "warning");
                    items.AddAttribute(95, "ChildContent", (RenderFragment)(text =>
                    {
                        text.AddContent(96, T["EditFieldLabel|Edit"].Value);
                    }));
                    items.CloseComponent();
                }));
                card.CloseComponent();
                card.CloseElement();
                card.CloseElement();
                card.AddMarkupContent(97, "\r\n                <hr class=\"mt-1 mb-1\">\r\n                ");
                card.OpenElement(98, "span");
                card.AddAttribute(99, "class", "text-muted text-truncate");
                card.AddAttribute(100, "title", i.Type);
                card.AddContent(101, "Type: ");
                card.AddContent(102, i.Type);
                card.CloseElement();
                card.AddMarkupContent(103, "\r\n                ");
                card.OpenElement(104, "span");
                card.AddAttribute(105, "class", "text-muted text-truncate");
                // The Url is shown with a leading slash, so a stored value "about" appears as
                // "/about" in both the tooltip and the text.
                card.AddAttribute(106, "title", "/" + i.Url);
                card.AddContent(107, "URL: ");
                card.AddContent(108, "/" + i.Url);
                card.CloseElement();
                card.CloseElement();
                card.CloseElement();
            }));

            // The capture runs after the grid is attached, giving the handlers below the live
            // instance to call Refresh on.
            builder.AddComponentReferenceCapture(109, value => queryGrid = (QueryGrid<ContentModel>)value);
            builder.CloseComponent();
        }

        // Opens ContentModal for the chosen record and reloads the grid only when that modal
        // closes without being cancelled.
        async Task OnEditContent(ContentModel content)
        {
            // The whole modal round trip runs inside the inherited spinner helper, so the spinner
            // stays up until the modal closes and any refresh finishes.
            await ExecuteWithSpinner(async () =>
            {
                // The record id is passed as a string in an anonymous parameter object, and the
                // modal opens at Large size, smaller than this ExtraLarge modal.
                var modalResult = await Modal.Show<ContentModal>("ContentCreateUpdate", new
                {
                    Id = content.Id.ToString()
                }, new ModalOptions() {Size = ModalSize.Large}).Result;

                // A cancelled modal leaves the grid as it is, avoiding a needless query after a
                // closed-without-save edit.
                if (!modalResult.Cancelled)
                    await queryGrid.Refresh();
            });
        }

        // Asks for confirmation, then posts a DeleteContent request for the record's id and
        // reloads the grid.
        async Task OnDeleteContent(ContentModel model)
        {
            // Show confirm modal
            var result = await Modal.Show<ConfirmModal>("Confirm Cancellation",
                new
                {
                    Title = T["DeleteContentWarning|Are you sure you want to do this?"].Value,
                    Message = T["DeleteContentWarningMessage|This will be permanently deleted and cannot be recovered"].Value,
                    UseStandardModal = true
                }).Result;

            // Both a non-cancelled result and a true Data value are needed, so closing the confirm
            // dialog or declining leaves the record untouched.
            if (!result.Cancelled && (bool)result.Data == true)
            {
                try
                {
                    // The request is sent through the inherited ServiceStack client; a
                    // WebServiceException from the server is caught here instead of ending the
                    // handler.
                    await this.Client.PostAsync(new DeleteContent { Id = model.Id });
                }
                catch (WebServiceException exception)
                {
                    // Server errors are shown to the user, and the method continues to the
                    // refresh.
                    WebServiceValidator.DisplayErrors(exception);
                }
                // The grid reloads after both success and failure, so it shows what the server now
                // holds either way.
                await queryGrid.Refresh();
            }
        }

    }
}
