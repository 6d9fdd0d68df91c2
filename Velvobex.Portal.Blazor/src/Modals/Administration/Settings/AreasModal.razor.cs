/*
 * Shows an administration modal that lists areas in a paged, searchable grid fed by the GetAreas
 * query, as table rows or as cards, with actions to create, edit and delete areas. BuildRenderTree
 * builds the whole tree by hand and captures three component references: the inherited Block, the
 * ErrorSummary and the QueryGrid. Create and edit open AreaModal, and the grid is refreshed
 * whenever that child modal is not cancelled. Delete asks for confirmation, posts DeleteArea, and
 * shows service errors through the captured ErrorSummary. The handlers use those captured fields,
 * so they can only run after a render has assigned them.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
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
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Models;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Queries;
using Velvobex.Portal.ServiceModel.Domain.Location.Commands;
using Velvobex.Portal.ServiceModel.Domain.Location.Models;
using Velvobex.Portal.ServiceModel.Domain.Location.Queries;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;

namespace Velvobex.Portal.Blazor.Modals.Administration.Settings
{
    /// <summary>
    /// HasSaveButton is false because this modal saves nothing itself; every change goes through
    /// the row actions, the child AreaModal or the DeleteArea call below. The role names are passed
    /// exactly as written.
    /// </summary>
    [AdministrationModal("Areas",
                 "Configuration",
                 "map-marked-alt",
                 ModalSize.Large,
                 true,
                 new[] { "Administrator", "Data Administrator", "GodMode", "Location Editor" },
                 true,
                 false,
                 HasSaveButton = false)]
    [ModelsModal(typeof(AreasModel), "/Settings/Areas")]
    [StringLocalizerKey("Areas")]
    public class AreasModal : AdministrationComponent
    {
        // This whole comma-separated string is used as one key into the FilterContext. The search
        // box reads and writes the filter stored under exactly this string, so editing the list
        // changes the key the grid receives.
        private const string SearchFilterFields = "NameContains,CodeContains,AddressContains,PostcodeContains,CountryEnglishNameContains,ProjectNameContains,DataGroupNameContains";

        // Assigned by the reference capture in BuildRenderTree and null before the first render;
        // OnDeleteArea dereferences it with the null-forgiving operator.
        private ErrorSummary? _errorSummary;

        // Each lookup passes the whole "Key|Text" string as written and casts the result to string
        // before it is used as an attribute or content.
        [Inject]
        private IStringLocalizer<AreasModal> T { get; set; }

        // Starts as a separately constructed instance and is replaced by the reference capture at
        // the end of the grid frame. The data-group filter receives whatever instance this field
        // holds at render time.
        private QueryGrid<AreasModel>? queryGrid { get; set; } = new QueryGrid<AreasModel>();

        // The sequence numbers are literal and ascending across the whole method, including the
        // nested fragments, because Blazor's diff matches frames between renders by these numbers.
        // A new frame needs its own unused constant, not a computed or reused value.
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // ShowOnLoad is false, so the block starts hidden; its reference goes into the
            // inherited Block property.
            builder.OpenComponent<Block>(0);
            builder.AddAttribute(1, "ShowOnLoad", false);
            builder.AddComponentReferenceCapture(2, value => Block = (Block)value);
            builder.CloseComponent();
            builder.AddMarkupContent(3, "\r\n");
            builder.OpenComponent<ErrorSummary>(4);
            builder.AddComponentReferenceCapture(5, value => _errorSummary = (ErrorSummary)value);
            builder.CloseComponent();
            builder.AddMarkupContent(6, "\r\n");

            // The grid runs the GetAreas query type, sorts by Code and shows 50 rows per page.
            // DefaultAction sends a clicked row to OnEditArea, and DefaultGridView starts it in
            // the card layout built by the Card fragment below.
            builder.OpenComponent<QueryGrid<AreasModel>>(7);
            builder.AddAttribute(8, "Query", typeof(GetAreas));
            builder.AddAttribute(9, "DefaultSort", "Code");
            builder.AddAttribute(10, "PageSize", 50);
            builder.AddAttribute(11, "DefaultPageSize", 50);
            builder.AddAttribute(12, "DefaultAction", EventCallback.Factory.Create<AreasModel>(this, OnEditArea));
            builder.AddAttribute(13, "DefaultGridView", true);

            // The columns are a menu column followed by property columns, each bound through an
            // expression so the grid can read the matching AreasModel property. Size gives each
            // column's relative width.
            builder.AddAttribute(14, "Columns", (RenderFragment)(columns =>
            {
                columns.OpenComponent<MenuColumn<AreasModel>>(15);
                columns.AddAttribute(16, "Name", (string)T["Global_ButtonEdit|Edit"]);
                columns.AddAttribute(17, "Size", 1);
                // The fragment is called once per row, and item is captured by both OnClick
                // lambdas, so Edit and Delete act on that row's model and not on one shared
                // variable.
                columns.AddAttribute(18, "Menu", (RenderFragment<AreasModel>)(item => menu =>
                {
                    menu.OpenComponent<DropdownMenu>(19);
                    menu.AddAttribute(20, "Icon", "bars");
                    menu.AddAttribute(21, "DropdownDirection", "left");
                    menu.AddAttribute(22, "ChildContent", (RenderFragment)(items =>
                    {
                        items.OpenComponent<DropdownItem>(23);
                        items.AddAttribute(24, "Icon", "edit");
                        items.AddAttribute(25, "OnClick", EventCallback.Factory.Create(this, () => OnEditArea(item)));
                        items.AddAttribute(26, "IconColour", "warning");
                        items.AddAttribute(27, "ChildContent", (RenderFragment)(text => text.AddContent(28, (string)T["GridEdit|Edit"])));
                        items.CloseComponent();
                        items.AddMarkupContent(29, "\r\n                    ");
                        items.OpenComponent<DropdownItem>(30);
                        items.AddAttribute(31, "Icon", "trash-alt");
                        items.AddAttribute(32, "OnClick", EventCallback.Factory.Create(this, () => OnDeleteArea(item)));
                        items.AddAttribute(33, "IconColour", "danger");
                        items.AddAttribute(34, "ChildContent", (RenderFragment)(text => text.AddContent(35, (string)T["GridDelete|Delete"])));
                        items.CloseComponent();
                    }));
                    menu.CloseComponent();
                }));
                columns.CloseComponent();
                columns.AddMarkupContent(36, "\r\n\r\n        ");

                columns.OpenComponent<PropertyColumn<AreasModel, string>>(37);
                columns.AddAttribute(38, "Property", (Expression<Func<AreasModel, string>>)(t => t.Code));
                columns.AddAttribute(39, "Size", 2);
                columns.CloseComponent();
                columns.AddMarkupContent(40, "\r\n        ");

                columns.OpenComponent<PropertyColumn<AreasModel, string>>(41);
                columns.AddAttribute(42, "Property", (Expression<Func<AreasModel, string>>)(t => t.Name));
                columns.AddAttribute(43, "Size", 4);
                columns.CloseComponent();
                columns.AddMarkupContent(44, "\r\n        ");

                columns.OpenComponent<PropertyColumn<AreasModel, string>>(45);
                columns.AddAttribute(46, "Property", (Expression<Func<AreasModel, string>>)(t => t.Address));
                columns.AddAttribute(47, "Size", 6);
                columns.CloseComponent();
                columns.AddMarkupContent(48, "\r\n        ");

                columns.OpenComponent<PropertyColumn<AreasModel, string>>(49);
                columns.AddAttribute(50, "Property", (Expression<Func<AreasModel, string>>)(t => t.Postcode));
                columns.AddAttribute(51, "Size", 2);
                columns.CloseComponent();
                columns.AddMarkupContent(52, "\r\n        ");

                columns.OpenComponent<PropertyColumn<AreasModel, string>>(53);
                columns.AddAttribute(54, "Property", (Expression<Func<AreasModel, string>>)(t => t.CountryEnglishName));
                columns.AddAttribute(55, "Size", 2);
                columns.AddAttribute(56, "Name", (string)T["CountryEnglishNameFieldLabel|Country"]);
                columns.CloseComponent();
                columns.AddMarkupContent(57, "\r\n        ");

                // The project column is present but hidden at first (InitialVisible false), so the
                // user can still show it later.
                columns.OpenComponent<PropertyColumn<AreasModel, string>>(58);
                columns.AddAttribute(59, "Property", (Expression<Func<AreasModel, string>>)(t => t.ProjectName));
                columns.AddAttribute(60, "Size", 4);
                columns.AddAttribute(61, "Name", (string)T["ProjectNameFieldLabel|Project"]);
                columns.AddAttribute(62, "InitialVisible", false);
                columns.CloseComponent();
                columns.AddMarkupContent(63, "\r\n        ");

                // DataGroupName gets the widest size, 8, of all the columns.
                columns.OpenComponent<PropertyColumn<AreasModel, string>>(64);
                columns.AddAttribute(65, "Property", (Expression<Func<AreasModel, string>>)(t => t.DataGroupName));
                columns.AddAttribute(66, "Size", 8);
                columns.AddAttribute(67, "Name", (string)T["DataGroupFieldLabel|Data Group"]);
                columns.CloseComponent();
            }));

            // The filter bar holds the free-text search, the data-group dropdown and the add
            // buttons. f is the grid's FilterContext, and all of them act on it or on the grid.
            builder.AddAttribute(68, "Filter", (RenderFragment<FilterContext<AreasModel>>)(f => filter =>
            {
                filter.OpenElement(69, "ul");
                filter.AddAttribute(70, "class", "navbar-nav w-100");
                filter.AddAttribute(71, "style", "flex-direction: row;");
                filter.OpenElement(72, "li");
                filter.AddAttribute(73, "class", "nav-item m-1 ml-3 w-auto");
                filter.OpenElement(74, "div");
                filter.AddAttribute(75, "class", "form-check form-check-inline form-check-light mb-0 form-group-feedback form-group-feedback-left ");
                filter.OpenElement(76, "input");
                filter.AddAttribute(77, "type", "search");
                filter.AddAttribute(78, "class", "form-control wmin-xl-200");
                filter.AddAttribute(79, "placeholder", (string)T["Global_SearchFilterLabel|Type to filter..."]);
                // The displayed value is read back from the same FilterContext entry that the
                // binder writes, so the box shows the filter the grid holds across re-renders.
                filter.AddAttribute(80, "value", BindConverter.FormatValue(f[SearchFilterFields].Filter));
                // Binding to oninput rather than onchange updates the filter on each keystroke.
                // The third argument is the current value, which the binder uses for conversion.
                filter.AddAttribute(81, "oninput", EventCallback.Factory.CreateBinder(this, value => f[SearchFilterFields].Filter = value, f[SearchFilterFields].Filter));
                // This tells the renderer that the oninput event updates the "value" attribute,
                // which keeps the DOM input and the rendered value in step.
                filter.SetUpdatesAttributeName("value");
                filter.CloseElement();
                filter.AddMarkupContent(82, "\r\n                    ");
                filter.AddMarkupContent(83, "<div class=\"form-control-feedback\"><i class=\"far fa-search text-muted font-size-base\"></i></div>");
                filter.CloseElement();
                filter.CloseElement();
                filter.AddMarkupContent(84, "\r\n\r\n            ");

                // The dropdown reads ids and names from DataGroupsModel through the two delegates.
                // OnGetRequest ignores the list of ids it is given and returns a new GetDataGroups
                // with default settings on every call.
                filter.OpenComponent<DropDownFilter<DataGroupsModel, AreasModel>>(85);
                filter.AddAttribute(86, "QueryGrid", queryGrid);
                filter.AddAttribute(87, "Name", "DataGroup");
                filter.AddAttribute(88, "T", (IStringLocalizer)T);
                filter.AddAttribute(89, "GetId", (object)new Func<DataGroupsModel, string>(m => m.Id));
                filter.AddAttribute(90, "GetName", (object)new Func<DataGroupsModel, string>(m => m.Name));
                filter.AddAttribute(91, "OnGetRequest", (object)new Func<List<string>, IQuery<QueryList<DataGroupsModel>>>(ids => new GetDataGroups()));
                filter.CloseComponent();
                filter.AddMarkupContent(92, "\r\n\r\n            ");

                // The two buttons call the same OnCreateArea. The Bootstrap classes show the
                // labelled one from the md breakpoint up and the icon-only one below it, so
                // exactly one is visible at any width.
                filter.OpenElement(93, "li");
                filter.AddAttribute(94, "class", "nav-item m-1 w-auto ml-auto");
                filter.OpenElement(95, "button");
                filter.AddAttribute(96, "type", "button");
                filter.AddAttribute(97, "class", "btn btn-primary d-none d-md-inline");
                filter.AddAttribute(98, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCreateArea));
                filter.AddMarkupContent(99, "<i class=\"far fa-plus mr-2\"></i> ");
                filter.AddContent(100, (string)T["AddAreaButton|Add Area"]);
                filter.CloseElement();
                filter.AddMarkupContent(101, "\r\n                ");
                filter.OpenElement(102, "button");
                filter.AddAttribute(103, "type", "button");
                filter.AddAttribute(104, "class", "btn btn-primary d-inline d-md-none");
                filter.AddAttribute(105, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCreateArea));
                filter.AddMarkupContent(106, "<i class=\"far fa-plus\"></i>");
                filter.CloseElement();
                filter.CloseElement();
                filter.CloseElement();
            }));

            // An empty fragment is passed, so the card header renders nothing.
            builder.AddAttribute(107, "CardHeader", (RenderFragment<HeaderContext<AreasModel>>)(cardHeader => header => { }));

            // NoRows is rendered as a single cell with the class col-12, holding the localized "no
            // data" text.
            builder.AddAttribute(108, "NoRows", (RenderFragment)(noRows =>
            {
                noRows.OpenElement(109, "td");
                noRows.AddAttribute(110, "class", "d-inline-block col-12");
                noRows.AddContent(111, (string)T["Global_NoDataFoundMessage|No Data Found"]);
                noRows.CloseElement();
            }));

            // This is the per-item template for the card layout. Clicking anywhere on the card
            // body opens OnEditArea for that item, and the card also has its own Edit/Delete menu.
            builder.AddAttribute(112, "Card", (RenderFragment<AreasModel>)(item => card =>
            {
                card.OpenElement(113, "div");
                card.AddAttribute(114, "class", "col-sm-12 col-md-6 col-xl-4");
                card.OpenElement(115, "div");
                card.AddAttribute(116, "class", "card card-body cursor-pointer");
                card.AddAttribute(117, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnEditArea(item)));
                card.OpenElement(118, "div");
                card.AddAttribute(119, "class", "d-flex row");
                card.OpenElement(120, "div");
                card.AddAttribute(121, "class", "col-10");
                card.OpenElement(122, "h6");
                card.AddAttribute(123, "class", "text-truncate mr-2");
                // The heading and code use text-truncate, so the title attribute gives the full
                // value on hover.
                card.AddAttribute(124, "title", item.Name);
                card.AddContent(125, item.Name);
                card.CloseElement();
                card.AddMarkupContent(126, "\r\n                        ");
                card.OpenElement(127, "strong");
                card.AddAttribute(128, "class", "text-truncate");
                card.AddAttribute(129, "title", item.Code);
                card.AddContent(130, item.Code);
                card.CloseElement();
                card.CloseElement();
                card.AddMarkupContent(131, "\r\n                    ");
                card.OpenElement(132, "div");
                card.AddAttribute(133, "class", "col-2");
                card.AddAttribute(134, "style", "text-align: end;");
                // The card menu repeats the row menu's two actions but uses different localization
                // keys for its labels.
                card.OpenComponent<DropdownMenu>(135);
                card.AddAttribute(136, "Icon", "bars");
                card.AddAttribute(137, "DropdownDirection", "left");
                card.AddAttribute(138, "ChildContent", (RenderFragment)(items =>
                {
                    items.OpenComponent<DropdownItem>(139);
                    items.AddAttribute(140, "Icon", "edit");
                    items.AddAttribute(141, "OnClick", EventCallback.Factory.Create(this, () => OnEditArea(item)));
                    items.AddAttribute(142, "IconColour", "warning");
                    items.AddAttribute(143, "ChildContent", (RenderFragment)(text => text.AddContent(144, (string)T["EditOptionLabel|Edit"])));
                    items.CloseComponent();
                    items.AddMarkupContent(145, "\r\n                            ");
                    items.OpenComponent<DropdownItem>(146);
                    items.AddAttribute(147, "Icon", "trash-alt");
                    items.AddAttribute(148, "OnClick", EventCallback.Factory.Create(this, () => OnDeleteArea(item)));
                    items.AddAttribute(149, "IconColour", "danger");
                    items.AddAttribute(150, "ChildContent", (RenderFragment)(text => text.AddContent(151, (string)T["DeleteOptionLabel|Delete"])));
                    items.CloseComponent();
                }));
                card.CloseComponent();
                card.CloseElement();
                card.CloseElement();
                card.AddMarkupContent(152, "\r\n                <hr class=\"mt-1 mb-1\">\r\n                ");
                card.OpenElement(153, "div");
                card.AddAttribute(154, "class", "overflow-hidden");
                // The fixed 3em height with overflow hidden cuts long addresses off visually; the
                // title on the paragraph still holds the full address.
                card.AddAttribute(155, "style", "height: 3em;");
                card.OpenElement(156, "p");
                card.AddAttribute(157, "class", "text-muted text-wrap");
                card.AddAttribute(158, "title", item.Address);
                // The "Address: ", "Postcode: ", "Country: " and "Project: " labels are plain
                // literals and are not passed through T.
                card.AddContent(159, "Address: ");
                card.AddContent(160, item.Address);
                card.CloseElement();
                card.CloseElement();
                card.AddMarkupContent(161, "\r\n                ");
                card.OpenElement(162, "span");
                card.AddAttribute(163, "class", "text-muted text-truncate");
                card.AddAttribute(164, "title", item.Postcode);
                card.AddContent(165, "Postcode: ");
                card.AddContent(166, item.Postcode);
                card.CloseElement();
                card.AddMarkupContent(167, "\r\n                ");
                card.OpenElement(168, "span");
                card.AddAttribute(169, "class", "text-muted text-truncate");
                card.AddAttribute(170, "title", item.CountryEnglishName);
                card.AddContent(171, "Country: ");
                card.AddContent(172, item.CountryEnglishName);
                card.CloseElement();
                card.AddMarkupContent(173, "\r\n                ");
                card.OpenElement(174, "span");
                card.AddAttribute(175, "class", "text-muted text-truncate");
                card.AddAttribute(176, "title", item.ProjectName);
                card.AddContent(177, "Project: ");
                card.AddContent(178, item.ProjectName);
                card.CloseElement();
                card.CloseElement();
                card.CloseElement();
            }));

            // The capture comes after every attribute of the QueryGrid frame because the builder
            // only accepts attributes right after the component is opened or after other
            // attributes. It assigns the rendered grid to queryGrid, which the handlers refresh.
            builder.AddComponentReferenceCapture(179, value => queryGrid = (QueryGrid<AreasModel>)value);
            builder.CloseComponent();
        }

        // A new GUID string is passed as Id, so AreaModal is opened under the same
        // "AreasCreateUpdate" name and size that edit uses, but with an id that no existing area
        // has. Unlike edit, this runs without ExecuteWithSpinner.
        private async Task OnCreateArea()
        {
            // The Result task finishes when the child modal closes. A cancelled result skips the
            // refresh, so the grid is only reloaded after the child closes normally.
            var result = await Modal.Show<AreaModal>("AreasCreateUpdate", new { Id = Guid.NewGuid().ToString() }, new ModalOptions() { Size = ModalSize.Large }).Result;
            if (!result.Cancelled)
                await queryGrid!.Refresh();
        }

        // Called from the grid's DefaultAction, the row menu and the card, always with that item's
        // model. The whole open/await/refresh sequence runs inside the inherited
        // ExecuteWithSpinner.
        private async Task OnEditArea(AreasModel model)
        {
            await ExecuteWithSpinner(async () =>
            {
                var result = await Modal.Show<AreaModal>("AreasCreateUpdate", new { Id = model.Id }, new ModalOptions() { Size = ModalSize.Large }).Result;
                if (!result.Cancelled)
                    await queryGrid!.Refresh();
            });
        }

        private async Task OnDeleteArea(AreasModel model)
        {
            // The confirmation uses the standard ConfirmModal with localized title and message.
            // Its Data is expected to carry the user's answer as a bool.
            var result = await Modal.Show<ConfirmModal>("Confirm Cancellation", new
            {
                Title = (string)T["DeleteAreaWarning|Are you sure you want to do this?"],
                Message = (string)T["DeleteAreaWarningMessage|This will be permanently deleted and cannot be recovered"],
                UseStandardModal = true
            }).Result;

            // The && stops evaluation when the modal is cancelled, so result.Data is only cast to
            // bool for a non-cancelled result.
            if (!result.Cancelled && (bool)result.Data)
            {
                // Earlier messages are cleared before each attempt, so the summary only ever shows
                // the outcome of the latest delete.
                _errorSummary!.ClearErrors();

                try
                {
                    // The area is deleted by posting a DeleteArea request with the row's Id as
                    // AreaId.
                    await Client.PostAsync(new DeleteArea() { AreaId = model.Id });
                }
                catch (WebServiceException ex)
                {
                    _errorSummary!.DisplayErrors(ex);
                }
                // The refresh runs after both a successful and a failed post, so the grid shows
                // the server's current rows either way.
                await queryGrid!.Refresh();
            }
        }
    }
}
