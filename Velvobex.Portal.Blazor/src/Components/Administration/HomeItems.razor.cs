/*
 * Shows the administrable home items as a paged, filterable grid that can also switch to a card
 * layout, with create, edit and delete actions that go through modals. BuildRenderTree passes the
 * grid one query object plus fragments for its columns, filter bar and cards. Row clicks, card
 * clicks and each item's dropdown menu all lead to the edit or delete handlers. The grid reference
 * captured during rendering is the shared state: every handler refreshes it after a change is
 * saved or deleted. OnParametersSetAsync fills in the sort and page size before each render.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Velvobex.Portal.Blazor.Modals.Administration.Settings;
using Velvobex.Portal.Blazor.Shared.Components.Administration;
using Velvobex.Portal.Blazor.Shared.Components.Grids;
using Velvobex.Portal.Blazor.Shared.Components.Grids.Columns;
using Velvobex.Portal.Blazor.Shared.Components.Menus;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Command;
using Velvobex.Portal.Blazor.Shared.Components.Modals;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain.Survey.Commands;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;
using Velvobex.Portal.ServiceModel.Domain.Survey.Queries;
using Velvobex.Portal.ServiceModel.Infrastructure;
using ServiceStack;

namespace Velvobex.Portal.Blazor.Components.Administration
{
    /// <summary>
    /// The Authorize attribute limits the page to the GodMode role, separately from the role list
    /// passed to AdministrationModal.
    /// </summary>
    [Authorize(Roles = "GodMode")]
    [AdministrationModal("Home Items", "Surveys", "home-lg", ModalSize.Large,
        hasSaveButton: true, roles: new[] { "Administrator", "Portal Designer", "GodMode", "KingMode" }, true, false,
        HasSaveButton = false, Size = ModalSize.ExtraLarge)]
    [ModelsModal(typeof(HomeItemsModel), "/Administration/HomeItems")]
    public class HomeItems : AdministrationComponent
    {
        // The whole comma-separated string is used as a single key into the filter context, so the
        // search box reads and writes one filter entry under this key.
        const string SearchFields = "TitleContains,HelpTextContains,DataGroupNameContains,ActionTypeContains,ProductContains";

        // Assigned by the component reference capture in BuildRenderTree, so it stays null until
        // the grid has been created. The handlers that use it are only wired inside the grid's own
        // fragments, so the grid already exists when they run.
        QueryGrid<HomeItemsModel> _grid;


        // The same query instance is handed to the grid on every render instead of a new object
        // each time.
        readonly GetHomeItems _getHomeItemsQuery = new();

        // A value of zero or less is replaced with 10 in OnParametersSetAsync; this default of 50
        // is used when no value is supplied.
        [Parameter] public int DefaultPageSize { get; set; } = 50;
        // Null or whitespace is replaced with "-Title" in OnParametersSetAsync before the grid
        // sees it.
        [Parameter] public string DefaultSort { get; set; }

        // Casts the numeric icon code to one character, which the icomoon class in RenderIcon
        // draws as a glyph; for example, code 0x41 becomes the string "A". A null code falls back
        // to HomeItemModal.DefaultIcon.
        static string IconToHtml(ushort? icon) => ((char)(icon ?? HomeItemModal.DefaultIcon)).ToString();

        // Runs after OnParametersSetAsync, so DefaultSort and DefaultPageSize already hold their
        // normalized values. PageSize and DefaultPageSize both receive the same number.
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<QueryGrid<HomeItemsModel>>(0);
            builder.AddAttribute(1, "Query", _getHomeItemsQuery);
            builder.AddAttribute(2, "DefaultSort", DefaultSort);
            // Clicking a grid row opens the same edit modal as the row's menu and the card click.
            builder.AddAttribute(3, "DefaultAction", EventCallback.Factory.Create<HomeItemsModel>(this, item => OnEditHomeItem(item)));
            builder.AddAttribute(4, "PageSize", DefaultPageSize);
            builder.AddAttribute(5, "DefaultPageSize", DefaultPageSize);
            builder.AddAttribute(6, "DefaultGridView", true);
            builder.AddAttribute(7, "Columns", (RenderFragment)RenderColumns);
            builder.AddAttribute(8, "Filter", (RenderFragment<FilterContext<HomeItemsModel>>)RenderFilter);
            // An empty fragment, so cards are shown without a header.
            builder.AddAttribute(9, "CardHeader", (RenderFragment<HeaderContext<HomeItemsModel>>)(header => headerBuilder => { }));
            builder.AddAttribute(10, "Card", (RenderFragment<HomeItemsModel>)RenderCard);
            // Captures the grid instance so that the refresh calls in the handlers and in
            // OnParametersSetAsync can reach it.
            builder.AddComponentReferenceCapture(11, reference => _grid = (QueryGrid<HomeItemsModel>)reference);
            builder.CloseComponent();
        }

        // Declares the grid columns in display order, with the sequence numbers fixed across all
        // of them. Sizes add up to 25 across the visible columns, and Data Group starts hidden.
        void RenderColumns(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MenuColumn<HomeItemsModel>>(0);
            builder.AddAttribute(1, "Name", (string)T["Global_ButtonEdit|Edit"]);
            builder.AddAttribute(2, "Size", 1);
            // The grid menu gets translated Edit and Delete labels, while RenderCard passes the
            // literal English words to the same helper.
            builder.AddAttribute(3, "Menu", (RenderFragment<HomeItemsModel>)(item =>
                RenderItemMenu(item, T["GridEdit|Edit"], T["GridDelete|Delete"])));
            builder.CloseComponent();

            builder.OpenComponent<BoolIconColumn<HomeItemsModel>>(4);
            builder.AddAttribute(5, "Property", (Expression<Func<HomeItemsModel, bool>>)(item => item.Enabled));
            builder.AddAttribute(6, "Size", 2);
            builder.AddAttribute(7, "TrueIcon", "check");
            builder.AddAttribute(8, "FalseIcon", "times");
            builder.AddAttribute(9, "TrueColour", "success");
            builder.AddAttribute(10, "FalseColour", "danger");
            builder.CloseComponent();

            builder.OpenComponent<CustomColumn<HomeItemsModel, ushort?>>(11);
            builder.AddAttribute(12, "Property", (Expression<Func<HomeItemsModel, ushort?>>)(item => item.Icon));
            builder.AddAttribute(13, "Size", 1);
            // Shows the item's icon glyph in its colour instead of the raw number stored in Icon.
            builder.AddAttribute(14, "Custom", (RenderFragment<HomeItemsModel>)(homeItem => RenderIcon("div", homeItem)));
            builder.CloseComponent();

            builder.OpenComponent<PropertyColumn<HomeItemsModel, string>>(15);
            builder.AddAttribute(16, "Property", (Expression<Func<HomeItemsModel, string>>)(item => item.Title));
            builder.AddAttribute(17, "Size", 4);
            builder.CloseComponent();

            builder.OpenComponent<PropertyColumn<HomeItemsModel, string>>(18);
            builder.AddAttribute(19, "Property", (Expression<Func<HomeItemsModel, string>>)(item => item.HelpText));
            builder.AddAttribute(20, "Size", 7);
            builder.CloseComponent();

            builder.OpenComponent<CustomColumn<HomeItemsModel, string>>(21);
            // The column is bound to ConfigFunction, but the cell text comes from
            // RenderHomeItemAction. That text may be a survey template name or a status string,
            // which is why sorting on this column is turned off.
            builder.AddAttribute(22, "Property", (Expression<Func<HomeItemsModel, string>>)(item => item.ConfigFunction));
            builder.AddAttribute(23, "Size", 4);
            builder.AddAttribute(24, "Name", (string)T["ActionTypeFieldLabel|Action Type"]);
            builder.AddAttribute(25, "Sorting", false);
            builder.AddAttribute(26, "Custom", (RenderFragment<HomeItemsModel>)(homeItem => RenderTitledSpan(RenderHomeItemAction(homeItem))));
            builder.CloseComponent();

            builder.OpenComponent<CustomColumn<HomeItemsModel, string>>(27);
            builder.AddAttribute(28, "Property", (Expression<Func<HomeItemsModel, string>>)(item => item.Product));
            builder.AddAttribute(29, "Size", 2);
            // Shows the product name rather than the stored code, or "Invalid" when the code is
            // not in the product list.
            builder.AddAttribute(30, "Custom", (RenderFragment<HomeItemsModel>)(homeItem => RenderTitledSpan(ProductCodeToName(homeItem.Product))));
            builder.CloseComponent();

            builder.OpenComponent<PropertyColumn<HomeItemsModel, string>>(31);
            builder.AddAttribute(32, "Property", (Expression<Func<HomeItemsModel, string>>)(item => item.DataGroupName));
            builder.AddAttribute(33, "Size", 4);
            builder.AddAttribute(34, "Name", (string)T["DataGroupFieldLabel|Data Group"]);
            // The data group column is available but starts hidden.
            builder.AddAttribute(35, "InitialVisible", false);
            builder.CloseComponent();
        }

        // Builds the toolbar above the grid: a search input bound to the shared search filter, and
        // an add button.
        RenderFragment RenderFilter(FilterContext<HomeItemsModel> filter) => builder =>
        {
            builder.OpenElement(0, "ul");
            builder.AddAttribute(1, "class", "navbar-nav w-100");

            builder.OpenElement(2, "li");
            builder.AddAttribute(3, "class", "nav-item m-1 ml-3 w-auto");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "form-check form-check-inline form-check-light mb-0 form-group-feedback form-group-feedback-left ");
            builder.OpenElement(6, "input");
            builder.AddAttribute(7, "type", "search");
            builder.AddAttribute(8, "class", "form-control wmin-xl-200");
            builder.AddAttribute(9, "placeholder", (string)T["Global_SearchFilterLabel|Type to filter..."]);
            // Reads the current filter text, so the box keeps its value when the fragment
            // re-renders.
            builder.AddAttribute(10, "value", BindConverter.FormatValue(filter[SearchFields].Filter));
            builder.AddAttribute(11, "oninput", EventCallback.Factory.CreateBinder(this,
                value => filter[SearchFields].Filter = value, filter[SearchFields].Filter));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.AddMarkupContent(12, "<div class=\"form-control-feedback\"><i class=\"far fa-search text-muted font-size-base\"></i></div>");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(13, "li");
            builder.AddAttribute(14, "class", "nav-item m-1 w-auto ml-auto");
            builder.OpenElement(15, "button");
            builder.AddAttribute(16, "type", "button");
            // The Bootstrap classes hide the add button below the medium breakpoint, so on small
            // screens new items cannot be added from this toolbar.
            builder.AddAttribute(17, "class", "btn btn-primary d-none d-md-inline");
            builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnCreateHomeItem()));
            builder.AddMarkupContent(19, "<i class=\"far fa-plus mr-2\">&nbsp;</i>");
            builder.AddContent(20, (string)T["AddHomeItemButton|Add Home Item"]);
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        };

        // Renders one item as a clickable card for the card view. The card shows the title,
        // product name, icon, menu, help text, resolved action and enabled state.
        RenderFragment RenderCard(HomeItemsModel homeItem) => builder =>
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-sm-12 col-md-6 col-xl-4");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "card card-body cursor-pointer");
            // The whole card body opens the edit modal on click.
            builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnEditHomeItem(homeItem)));

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "d-flex row");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "col-9");
            builder.OpenElement(9, "h6");
            builder.AddAttribute(10, "class", "text-truncate");
            // Each truncated line also gets a title attribute, so the full text is available on
            // hover.
            builder.AddAttribute(11, "title", homeItem.Title);
            builder.AddContent(12, homeItem.Title);
            builder.CloseElement();
            builder.OpenElement(13, "strong");
            builder.AddAttribute(14, "class", "text-truncate");
            builder.AddContent(15, ProductCodeToName(homeItem.Product));
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "col-3 row align-items-center justify-content-end");
            builder.AddContent(18, RenderIcon("span", homeItem));
            builder.AddContent(19, " ");
            builder.AddContent(20, RenderItemMenu(homeItem, "Edit", "Delete"));
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(21, "<hr class=\"mt-1 mb-1\">");

            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "d-flex row");
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "col-10");
            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "text-muted text-truncate");
            builder.AddAttribute(28, "title", homeItem.HelpText);
            builder.AddContent(29, "Help Text: ");
            builder.AddContent(30, homeItem.HelpText);
            builder.CloseElement();
            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "text-muted text-truncate");
            // RenderHomeItemAction is called twice here, once for the tooltip and once for the
            // visible text.
            builder.AddAttribute(33, "title", RenderHomeItemAction(homeItem));
            builder.AddContent(34, "Action: ");
            builder.AddContent(35, RenderHomeItemAction(homeItem));
            builder.CloseElement();
            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "class", "text-muted text-truncate");
            builder.AddAttribute(38, "title", homeItem.Enabled ? "Enabled" : "Disabled");
            builder.AddContent(39, "Enabled: ");
            builder.OpenElement(40, "i");
            // Builds the icon classes from the flag: enabled gives "text-success far fa-check" and
            // disabled gives "text-danger far fa-times", matching the grid's BoolIconColumn.
            builder.AddAttribute(41, "class", "text-" + (homeItem.Enabled ? "success" : "danger") + " far fa-" + (homeItem.Enabled ? "check" : "times"));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        };

        // Builds the dropdown menu with one Edit and one Delete entry, each holding a closure over
        // this item. The label text comes from the caller so that the grid and the card can pass
        // their own wording.
        RenderFragment RenderItemMenu(HomeItemsModel homeItem, string editText, string deleteText) => builder =>
        {
            builder.OpenComponent<DropdownMenu>(0);
            builder.AddAttribute(1, "Icon", "bars");
            builder.AddAttribute(2, "DropdownDirection", "left");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(menu =>
            {
                menu.OpenComponent<DropdownItem>(4);
                menu.AddAttribute(5, "Icon", "edit");
                menu.AddAttribute(6, "OnClick", EventCallback.Factory.Create(this, () => OnEditHomeItem(homeItem)));
                menu.AddAttribute(7, "IconColour", "warning");
                menu.AddAttribute(8, "ChildContent", (RenderFragment)(content => content.AddContent(9, editText)));
                menu.CloseComponent();

                menu.OpenComponent<DropdownItem>(10);
                menu.AddAttribute(11, "Icon", "trash-alt");
                menu.AddAttribute(12, "OnClick", EventCallback.Factory.Create(this, () => OnDeleteHomeItem(homeItem)));
                menu.AddAttribute(13, "IconColour", "danger");
                menu.AddAttribute(14, "ChildContent", (RenderFragment)(content => content.AddContent(15, deleteText)));
                menu.CloseComponent();
            }));
            builder.CloseComponent();
        };

        // The element name is a parameter so the grid cell can use a div and the card can use an
        // inline span.
        static RenderFragment RenderIcon(string elementName, HomeItemsModel homeItem) => builder =>
        {
            builder.OpenElement(0, elementName);
            // Without a colour, the style attribute is an empty string, leaving the glyph in the
            // inherited text colour; otherwise the colour value is placed straight after "color:".
            builder.AddAttribute(1, "style", homeItem.Colour != null ? "color:" + homeItem.Colour : "");
            builder.AddAttribute(2, "class", "icomoon");
            builder.AddContent(3, IconToHtml(homeItem.Icon));
            builder.CloseElement();
        };

        // Repeats the text in a title attribute so truncated cells still show the full value on
        // hover.
        static RenderFragment RenderTitledSpan(string text) => builder =>
        {
            builder.OpenElement(0, "span");
            builder.AddAttribute(1, "title", text);
            builder.AddContent(2, text);
            builder.CloseElement();
        };

        // Normalizes the parameters before rendering. For example, DefaultPageSize -5 becomes 10,
        // and a blank DefaultSort becomes "-Title".
        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();
            DefaultSort = string.IsNullOrWhiteSpace(DefaultSort) ? "-Title" : DefaultSort;
            DefaultPageSize = DefaultPageSize <= 0 ? 10 : DefaultPageSize;

            // On the first pass the grid has not been captured yet, so the refresh only happens
            // when parameters change after the first render.
            if (_grid is not null) await _grid.Refresh();
        }

        // Unlike edit, this path does not wrap the modal in ExecuteWithSpinner.
        async Task OnCreateHomeItem()
        {
            // Opens the shared create/update modal with a newly generated GUID string as the Id,
            // while edit passes the existing item's Id to the same modal.
            var modalResult = await Modal.Show<HomeItemModal>("HomeItemCreateUpdate",
                new { Id = Guid.NewGuid().ToString() },
                new ModalOptions
                {
                    Size = ModalSize.Large
                }).Result;

            // A cancelled modal leaves the grid as it is; any other result reloads it so a new
            // item appears.
            if (modalResult.Cancelled) return;

            await _grid.Refresh();
        }

        // Runs the whole modal round trip, including the refresh, inside ExecuteWithSpinner.
        async Task OnEditHomeItem(HomeItemsModel model) =>
            await ExecuteWithSpinner(async () =>
            {
                var modalResult = await Modal.Show<HomeItemModal>("HomeItemCreateUpdate",
                    new { model.Id },
                    new ModalOptions
                    {
                        Size = ModalSize.Large
                    }).Result;

                if (modalResult.Cancelled) return;

                await _grid.Refresh();
            });

        // Returns the first product whose Code equals the given code. No match gives "Invalid".
        string ProductCodeToName(string code) =>
            HomeItemModal.Products.FirstOrDefault(p => p.Code == code)?.Name ?? "Invalid";

        // Resolves the action text shown in the grid and on cards, checked in this order. A survey
        // template id makes the template name win over any config function. A missing config or
        // function gives "No Action". A function code not in HomeItemModal.ActionTypes gives
        // "Invalid Action".
        string RenderHomeItemAction(HomeItemsModel homeItem)
        {
            if (homeItem.SurveyTemplateId.HasValue) return homeItem.SurveyTemplateName;

            if (homeItem.Config?.Function is null) return "No Action";

            var action = HomeItemModal.ActionTypes.FirstOrDefault(a => a.Code == homeItem.Config.Function);

            return action is not null ? action.Name : "Invalid Action";
        }

        // Asks for confirmation before sending the delete request, and refreshes the grid only
        // after the delete succeeds.
        async Task OnDeleteHomeItem(HomeItemsModel homeItemModel)
        {
            // The modal title uses the localized string object, while Title and Message pass its
            // Value text.
            var modalResult = await Modal.Show<ConfirmModal>(T["DeleteHomeItemWarningTitle|Delete Home Item"], new
            {
                Title = T["DeleteHomeItemWarning|Delete Home Item"].Value,
                Message = T["DeleteHomeWarningMessage|Home item will be permanently deleted and cannot be recovered"].Value,
                UseStandardModal = true
            }).Result;

            // The confirm dialog's Data is checked against true; any result other than true stops
            // the deletion.
            if (modalResult.Data is not true) return;

            // The delete and refresh share one try block, so a failed delete also skips the
            // refresh.
            try
            {
                await Client.DeleteAsync(new DeleteHomeItem { Id = homeItemModel.Id });
                await _grid.Refresh();
            }
            catch (WebServiceException ex)
            {
                // Only WebServiceException is handled here, by showing the server's validation
                // errors. The grid is left unrefreshed, and any other exception propagates to the
                // caller.
                WebServiceValidator.DisplayErrors(ex);
            }
        }
    }
}
