/*
 * Renders an administration screen that lists stored documents in a paged grid fed by the
 * GetDocuments query, with a toolbar of text, anchor-point, document-type, pinning-type, building
 * and level filters. Each grid row offers edit and delete, and drawings also offer a jump to the
 * anchor-point page. Edit and create open a DocumentModal and refresh the grid after it returns.
 * Delete asks for confirmation, posts DeleteDocument, shows any service error in the captured
 * error summary, and then refreshes. OnParametersSetAsync loads the pinning document types that
 * the toolbar dropdown lists, and the grid's reset callback refreshes the captured building
 * filter.
 */
#pragma warning disable 1591
namespace Velvobex.Portal.Blazor.Modals.Administration.Document
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Velvobex.Portal.Blazor.Shared.Components.Modal.Command;
    using Humanizer;
    using Microsoft.AspNetCore.Components.Authorization;
    using Microsoft.AspNetCore.Components.Web;
    using Microsoft.Extensions.Logging;
    using Velvobex.Portal.Blazor.Shared.Components;
    using Velvobex.Portal.Blazor.Shared.Components.Administration;
    using Velvobex.Portal.Blazor.Shared.Components.Buttons;
    using Velvobex.Portal.Blazor.Shared.Components.Displays;
    using Velvobex.Portal.Blazor.Shared.Components.Grids;
    using Velvobex.Portal.Blazor.Shared.Components.Grids.Columns;
    using Velvobex.Portal.Blazor.Shared.Components.Grids.Filters;
    using Velvobex.Portal.Blazor.Shared.Components.Menus;
    using Velvobex.Portal.Blazor.Shared.Components.Modal;
    using Velvobex.Portal.Blazor.Shared.Components.Modals;
    using Velvobex.Portal.Blazor.Shared.Extensions;
    using Velvobex.Portal.ServiceModel.Attributes;
    using Velvobex.Portal.ServiceModel.Domain.Location.Models;
    using Velvobex.Portal.ServiceModel.Domain.Location.Queries;
    using Velvobex.Portal.ServiceModel.Types;
    using Microsoft.Extensions.Localization;
    using Velvobex.Portal.FrameworkModel.Queries;
    using Velvobex.Portal.ServiceModel.Domain.DocumentStorage.Models;
    using Velvobex.Portal.ServiceModel.Domain.DocumentStorage.Queries;
    using Velvobex.Portal.ServiceModel.Objects;
    using ServiceStack;
    using Velvobex.Portal.ServiceModel.Domain.DocumentStorage.Commands;

    #region DocumentsModal
#nullable disable

    [AdministrationModal("Documents", "Content", "file", ModalSize.FullSize, true, new[] { "GodMode", "Administrator", "Data Administrator", "KingMode" }, true, false, HasSaveButton = false)]
    [StringLocalizerKey("Documents")]
    [ModelsModal(typeof(DocumentsModel), "/Settings/Documents")]
    public class DocumentsModal : AdministrationComponent
    {
        [Inject]
        private AuthenticationStateProvider AuthenticationStateProvider { get; set; }
        [Inject]
        private IStringLocalizer<DocumentsModal> T { get; set; }
        
        private Velvobex.Portal.Blazor.Shared.Extensions.WebServiceValidator webServiceValidator;

        // Starts as a placeholder instance so the field is never null before the reference capture
        // at the end of BuildRenderTree replaces it with the rendered grid. Every refresh in this
        // class and both dropdown filters go through this field.
        private QueryGrid<DocumentsModel> queryGrid = new();

        // Set by the reference capture in BuildRenderTree. OnDeleteDocument clears it before each
        // delete and fills it from a failed call.
        private ErrorSummary _errorSummary;

        // Stays empty until OnParametersSetAsync replaces it. Its Results are handed to the
        // pinning-type dropdown as its Items.
        private QueryList<DocumentTypeModel> documentTypes { get; set; } = new QueryList<DocumentTypeModel>();
        private List<string> documentTypeFilters { get; set; } = new();

        // Captured from the building dropdown in the toolbar so that OnFilterReset can refresh it
        // when the grid resets its filters.
        private DropDownFilter<BuildingModel, DocumentsModel> _buildingsFilter;

        // Builds the render tree by hand: a hidden Block, the error summary, then the document
        // grid with its columns, filter toolbar, empty-state row and card layout. Each sequence
        // number is fixed to its place in the source, and Blazor's diff matches frames by these
        // numbers. A newly added frame should therefore get a fresh, unused number rather than
        // renumbering existing frames.
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Not shown on load. Its instance is captured into the inherited Block property.
            builder.OpenComponent<Block>(0);
            builder.AddAttribute(1, "ShowOnLoad", false);
            builder.AddComponentReferenceCapture(2, value => Block = (Block)value);
            builder.CloseComponent();

            builder.OpenComponent<ErrorSummary>(4);
            builder.AddComponentReferenceCapture(5, value => _errorSummary = (ErrorSummary)value);
            builder.CloseComponent();

            builder.OpenComponent<QueryGrid<DocumentsModel>>(7);
            // The grid runs the GetDocuments query itself, sorted by Name, with 25 rows per page.
            builder.AddAttribute(8, "Query", typeof(GetDocuments));
            builder.AddAttribute(9, "DefaultSort", "Name");
            builder.AddAttribute(10, "PageSize", 25);
            builder.AddAttribute(11, "DefaultPageSize", 25);
            builder.AddAttribute(12, "DefaultGridView", true);
            // A row's default action opens the same editor as the Edit menu item. OnEditDocument
            // returns void, so this callback finishes as soon as the modal is opened, and the
            // later grid refresh runs on its own.
            builder.AddAttribute(13, "DefaultAction", EventCallback.Factory.Create<DocumentsModel>(this, x => OnEditDocument(x)));
            // The parameterless OnFilterReset is accepted here because
            // EventCallback.Factory.Create<T> has an overload that takes an Action without the
            // argument.
            builder.AddAttribute(14, "ResetFilters", EventCallback.Factory.Create<QueryGrid<DocumentsModel>>(this, OnFilterReset));
            builder.AddAttribute(15, "Columns", (RenderFragment)(columns =>
            {
                columns.OpenComponent<MenuColumn<DocumentsModel>>(16);
                columns.AddAttribute(17, "Name", T["Global_ButtonEdit|Edit"].Value);
                columns.AddAttribute(18, "Size", 1);
                // The menu fragment is built once per row, so each item lambda captures that row's
                // model.
                columns.AddAttribute(19, "Menu", (RenderFragment<DocumentsModel>)(item => menu =>
                {
                    menu.OpenComponent<DropdownMenu>(20);
                    menu.AddAttribute(21, "Icon", "bars");
                    menu.AddAttribute(22, "DropdownDirection", "left");
                    menu.AddAttribute(23, "ChildContent", (RenderFragment)(items =>
                    {
                        // The anchor-point entry appears only for drawings. The edit and delete
                        // entries below are added for every row.
                        if (item.IsDrawing)
                        {
                            items.OpenComponent<DropdownItem>(24);
                            items.AddAttribute(25, "Icon", "vector-square");
                            items.AddAttribute(26, "IconColour", "primary");
                            items.AddAttribute(27, "OnClick", EventCallback.Factory.Create(this, () => OnSetAnchorPoints(item)));
                            items.AddAttribute(28, "ChildContent", (RenderFragment)(text => text.AddContent(29, T["GridAnchor|Set Anchor Points"].Value)));
                            items.CloseComponent();
                        }

                        items.OpenComponent<DropdownItem>(30);
                        items.AddAttribute(31, "Icon", "edit");
                        items.AddAttribute(32, "IconColour", "warning");
                        items.AddAttribute(33, "OnClick", EventCallback.Factory.Create(this, () => OnEditDocument(item)));
                        items.AddAttribute(34, "ChildContent", (RenderFragment)(text => text.AddContent(35, T["GridEdit|Edit"].Value)));
                        items.CloseComponent();

                        items.OpenComponent<DropdownItem>(37);
                        items.AddAttribute(38, "Icon", "trash-alt");
                        items.AddAttribute(39, "IconColour", "danger");
                        items.AddAttribute(40, "OnClick", EventCallback.Factory.Create(this, () => OnDeleteDocument(item)));
                        items.AddAttribute(41, "ChildContent", (RenderFragment)(text => text.AddContent(42, T["GridDelete|Delete"].Value)));
                        items.CloseComponent();
                    }));
                    menu.CloseComponent();
                }));
                columns.CloseComponent();

                columns.OpenComponent<CustomColumn<DocumentsModel, string>>(44);
                // Sorting and filtering for this column are keyed on DrawingMetadata, but the cell
                // renders only an icon, never the text itself.
                columns.AddAttribute(45, "Property", (Expression<Func<DocumentsModel, string>>)(e => e.DrawingMetadata));
                columns.AddAttribute(46, "Size", 2);
                columns.AddAttribute(47, "Name", T["AnchorPointsSetFieldLabel|Anchor Points Set"].Value);
                columns.AddAttribute(48, "Custom", (RenderFragment<DocumentsModel>)(item => cell =>
                {
                    // Any non-whitespace metadata counts as set. Null, "" or "   " gives the red
                    // danger icon with the "not set" tooltip; any other text gives the green
                    // success icon.
                    var anchorSet = !string.IsNullOrWhiteSpace(item.DrawingMetadata);
                    cell.OpenElement(49, "div");
                    cell.AddAttribute(50, "class", "d-flex justify-content-center");
                    cell.OpenElement(51, "i");
                    cell.AddAttribute(52, "class", "far fa-vector-square text-" + (anchorSet ? "success" : "danger"));
                    cell.AddAttribute(53, "title", anchorSet ? "Anchor point set" : "Anchor point not set");
                    cell.CloseElement();
                    cell.CloseElement();
                }));
                columns.CloseComponent();

                columns.OpenComponent<CustomColumn<DocumentsModel, DocumentType>>(55);
                columns.AddAttribute(56, "Property", (Expression<Func<DocumentsModel, DocumentType>>)(e => e.DocumentType));
                columns.AddAttribute(57, "Size", 4);
                columns.AddAttribute(58, "Custom", (RenderFragment<DocumentsModel>)(item => cell =>
                {
                    cell.OpenComponent<StatusBadge>(59);
                    // The badge colour comes from GetHtmlColor for the enum value. Here the label
                    // is the enum's ToString name, whereas the card layout below shows
                    // ToDescription.
                    cell.AddAttribute(60, "Colour", GetHtmlColor<DocumentType>(item.DocumentType));
                    cell.AddAttribute(61, "Title", item.DocumentType.ToString());
                    cell.AddAttribute(62, "ChildContent", (RenderFragment)(badge =>
                    {
                        badge.OpenElement(63, "span");
                        badge.AddAttribute(64, "style", "font-size: .8125rem;");
                        badge.AddContent(65, item.DocumentType.ToString());
                        badge.CloseElement();
                    }));
                    cell.CloseComponent();
                }));
                columns.CloseComponent();

                columns.OpenComponent<CustomColumn<DocumentsModel, string>>(67);
                columns.AddAttribute(68, "Property", (Expression<Func<DocumentsModel, string>>)(d => d.DocumentTypeModelName));
                columns.AddAttribute(69, "Size", 4);
                columns.AddAttribute(70, "Name", T["PinningDocumentTypeFieldLabel|Pinning Document Type"].Value);
                columns.AddAttribute(71, "Custom", (RenderFragment<DocumentsModel>)(item => cell =>
                {
                    cell.OpenElement(72, "span");
                    // A document with no pinning type gets an empty span. Otherwise a marker icon,
                    // green when pinning is supported and red when it is not, comes before the
                    // type name.
                    if (item.DocumentTypeModelName != null)
                    {
                        cell.OpenElement(73, "i");
                        cell.AddAttribute(74, "class", "fas fa-map-marker text-" + (item.DocumentTypeModelPinningSupported ? "success" : "danger") + " mr-1");
                        cell.CloseElement();
                        cell.AddContent(75, item.DocumentTypeModelName);
                    }
                    cell.CloseElement();
                }));
                columns.CloseComponent();

                columns.OpenComponent<PropertyColumn<DocumentsModel, string>>(77);
                columns.AddAttribute(78, "Property", (Expression<Func<DocumentsModel, string>>)(t => t.Name));
                columns.AddAttribute(79, "Size", 8);
                columns.CloseComponent();

                columns.OpenComponent<PropertyColumn<DocumentsModel, string>>(81);
                columns.AddAttribute(82, "Property", (Expression<Func<DocumentsModel, string>>)(t => t.Document));
                columns.AddAttribute(83, "Size", 8);
                columns.CloseComponent();

                columns.OpenComponent<PropertyColumn<DocumentsModel, int>>(85);
                columns.AddAttribute(86, "Property", (Expression<Func<DocumentsModel, int>>)(t => t.Version));
                columns.AddAttribute(87, "Size", 2);
                columns.CloseComponent();

                columns.OpenComponent<CustomColumn<DocumentsModel, DateTimeOffset?>>(89);
                columns.AddAttribute(90, "Property", (Expression<Func<DocumentsModel, DateTimeOffset?>>)(d => d.Created));
                columns.AddAttribute(91, "Size", 4);
                columns.AddAttribute(92, "Custom", (RenderFragment<DocumentsModel>)(drawingModel => cell =>
                {
                    if (drawingModel.Created.HasValue)
                    {
                        // DateTimeOffset.DateTime keeps the offset's own clock time without
                        // converting it to local time. The same string is used for both the
                        // tooltip and the cell text, and a null Created leaves the cell empty.
                        var created = drawingModel.Created.Value.DateTime.ToString("dd/MM/yyyy HH:mm");
                        cell.OpenElement(93, "span");
                        cell.AddAttribute(94, "title", created);
                        cell.AddContent(95, created);
                        cell.CloseElement();
                    }
                }));
                columns.CloseComponent();

                columns.OpenComponent<PropertyColumn<DocumentsModel, string>>(97);
                columns.AddAttribute(98, "Property", (Expression<Func<DocumentsModel, string>>)(t => t.BuildingName));
                columns.AddAttribute(99, "Size", 2);
                columns.CloseComponent();

                columns.OpenComponent<CustomColumn<DocumentsModel, string>>(101);
                columns.AddAttribute(102, "Property", (Expression<Func<DocumentsModel, string>>)(t => t.LevelCode));
                columns.AddAttribute(103, "Size", 2);
                columns.AddAttribute(104, "Name", "Level");
                columns.AddAttribute(105, "Custom", (RenderFragment<DocumentsModel>)(document => cell =>
                {
                    // The cell is shown when either part is present. String concatenation turns a
                    // null part into "", so code "L1" with no description renders as "L1 | ".
                    if (!string.IsNullOrEmpty(document.LevelCode) || !string.IsNullOrEmpty(document.LevelDescription))
                    {
                        cell.AddContent(106, document.LevelCode + " | " + document.LevelDescription);
                    }
                }));
                columns.CloseComponent();
            }));
            builder.AddAttribute(107, "Filter", (RenderFragment<FilterContext<DocumentsModel>>)(f => toolbar =>
            {
                // This composite key is used both to read the text box's value and to write it on
                // input, so the box and its binding always refer to the same filter entry.
                const string searchFields = "NameContains,DocumentContains,BuildingNameContains,LevelCodeContains,LevelDescriptionContains,DocumentTypeModelNameContains";

                toolbar.OpenElement(108, "ul");
                toolbar.AddAttribute(109, "class", "navbar-nav w-100");
                toolbar.AddAttribute(110, "style", "flex-direction: row;");

                toolbar.OpenElement(111, "li");
                toolbar.AddAttribute(112, "class", "nav-item m-1 ml-3 w-auto");
                toolbar.OpenElement(113, "div");
                toolbar.AddAttribute(114, "class", "form-check form-check-inline form-check-light mb-0 form-group-feedback form-group-feedback-left ");
                toolbar.OpenElement(115, "input");
                toolbar.AddAttribute(116, "type", "search");
                toolbar.AddAttribute(117, "class", "form-control wmin-xl-200");
                toolbar.AddAttribute(118, "placeholder", T["Global_SearchFilterLabel|Type to filter..."].Value);
                toolbar.AddAttribute(119, "value", BindConverter.FormatValue(f[searchFields].Filter));
                // CreateBinder writes each keystroke into the filter. SetUpdatesAttributeName
                // tells the renderer that the browser changes "value" itself, so diffing does not
                // overwrite what the user is typing.
                toolbar.AddAttribute(120, "oninput", EventCallback.Factory.CreateBinder(this, new Action<string>(value => f[searchFields].Filter = value), f[searchFields].Filter));
                toolbar.SetUpdatesAttributeName("value");
                toolbar.CloseElement();
                toolbar.AddMarkupContent(122, "<div class=\"form-control-feedback\"><i class=\"far fa-search text-muted font-size-base\"></i></div>");
                toolbar.CloseElement();
                toolbar.CloseElement();

                toolbar.OpenElement(124, "div");
                toolbar.AddAttribute(125, "class", "d-none d-md-flex justify-content-between align-items-center d-md-none");

                toolbar.OpenComponent<FilterButton>(126);
                toolbar.AddAttribute(127, "Colour", "primary");
                // The button shows as active while the "true" toggle is set on AnchorPointSet. A
                // click toggles that same value.
                toolbar.AddAttribute(128, "CustomClass", f["AnchorPointSet"].HasToggleFilter("true") ? "active" : "");
                toolbar.AddAttribute(129, "OnClick", EventCallback.Factory.Create(this, () => f["AnchorPointSet"].ToggleFilter("true", true)));
                toolbar.AddAttribute(130, "Class", "ml-1");
                toolbar.AddAttribute(131, "ChildContent", (RenderFragment)(button =>
                {
                    button.AddMarkupContent(132, "<i class=\"far fa-vector-square mr-1\"></i>");
                    button.AddContent(133, T["AnnchorPointSet|Anchor Points Set"].Value);
                }));
                toolbar.CloseComponent();

                toolbar.OpenElement(135, "div");
                toolbar.AddAttribute(136, "class", "mx-2 row");
                // There is one toggle button per DocumentType member. Reusing sequence numbers 137
                // to 146 on every iteration is allowed because each frame keeps its place in the
                // loop body.
                foreach (var documentType in Enum.GetValues(typeof(DocumentType)).Cast<DocumentType>())
                {
                    var colour = HtmlColourAttributeExtensions.GetHtmlColourAttribute(typeof(DocumentType), documentType.ToString());
                    // The filter value is the member's integer as a string. For example, a member
                    // with value 2 shows as active when "2" is toggled on SelectedDocumentType,
                    // and a click toggles "2".
                    var filterValue = (int)documentType;
                    toolbar.OpenElement(137, "div");
                    toolbar.AddAttribute(138, "class", "nav-item ml-1");
                    toolbar.OpenElement(139, "div");
                    toolbar.AddAttribute(140, "class", "form-check form-check-inline form-check-light");
                    toolbar.OpenComponent<FilterButton>(141);
                    toolbar.AddAttribute(142, "Colour", HtmlColourAttributeExtensions.ToColour(colour));
                    toolbar.AddAttribute(143, "CustomClass", f["SelectedDocumentType"].HasToggleFilter(filterValue.ToString()) ? "active" : "");
                    toolbar.AddAttribute(144, "OnClick", EventCallback.Factory.Create(this, () => f["SelectedDocumentType"].ToggleFilter(filterValue.ToString(), true)));
                    toolbar.AddAttribute(145, "ChildContent", (RenderFragment)(button =>
                        button.AddContent(146, T["DocumentTypeFilter" + documentType.ToDescription() + "|" + documentType.ToDescription()].Value)));
                    toolbar.CloseComponent();
                    toolbar.CloseElement();
                    toolbar.CloseElement();
                }
                toolbar.CloseElement();

                toolbar.OpenComponent<FilterButtonDropdownMenu>(148);
                toolbar.AddAttribute(149, "Colour", "primary");
                toolbar.AddAttribute(150, "Title", T["DocumentTypeModelFilterButtonLabel|Pinning Document Types"].Value);
                toolbar.AddAttribute(151, "KeepOpen", true);
                // The dropdown is marked active when at least one pinning type id is selected,
                // even while it is closed.
                toolbar.AddAttribute(152, "Class", f["DocumentTypeModelIdIn"].HasFilters() ? "active" : "");
                toolbar.AddAttribute(153, "ChildContent", (RenderFragment)(dropdown =>
                {
                    dropdown.OpenComponent<FilterButtonDropdownItems<DocumentTypeModel>>(154);
                    dropdown.AddAttribute(155, "Items", (IEnumerable<DocumentTypeModel>)documentTypes.Results);
                    dropdown.AddAttribute(156, "CustomStyle", "min-width:300px");
                    // Matching is case-insensitive because both sides are upper-cased, and types
                    // with a blank name never match. For example, typing "gro" matches a type
                    // named "Ground".
                    dropdown.AddAttribute(157, "SearchFilter", new Func<DocumentTypeModel, string, bool>((type, text) =>
                        !string.IsNullOrWhiteSpace(type.Name) && type.Name.ToUpper().Contains(text.ToUpper())));
                    dropdown.AddAttribute(158, "Item", (RenderFragment<DocumentTypeModel>)(dg => entry =>
                    {
                        entry.OpenComponent<FilterButton>(159);
                        entry.AddAttribute(160, "Class", "mr-2 py-0 text-left");
                        entry.AddAttribute(161, "Colour", "primary");
                        // Toggling is done by the type's Id rather than its name, so two types
                        // with the same name stay separate filter entries.
                        entry.AddAttribute(162, "CustomClass", f["DocumentTypeModelIdIn"].HasToggleFilter(dg.Id) ? "active" : "");
                        entry.AddAttribute(163, "OnClick", EventCallback.Factory.Create(this, () => f["DocumentTypeModelIdIn"].ToggleFilter(dg.Id, true)));
                        entry.AddAttribute(164, "ChildContent", (RenderFragment)(text => text.AddContent(165, T["DocumentTypeModel" + dg.Name + "|" + dg.Name].Value)));
                        entry.CloseComponent();
                    }));
                    dropdown.CloseComponent();
                }));
                toolbar.CloseComponent();

                // The building dropdown holds the level dropdown as its child content. Both are
                // wired to the same grid, and each maps its models to an id and a display name.
                toolbar.OpenComponent<DropDownFilter<BuildingModel, DocumentsModel>>(167);
                toolbar.AddAttribute(168, "QueryGrid", queryGrid);
                toolbar.AddAttribute(169, "Name", "Building");
                toolbar.AddAttribute(170, "T", (IStringLocalizer)T);
                toolbar.AddAttribute(171, "GetId", new Func<BuildingModel, string>(m => m.Id));
                toolbar.AddAttribute(172, "GetName", new Func<BuildingModel, string>(m => m.Name));
                toolbar.AddAttribute(173, "OnGetRequest", new Func<List<string>, IQuery<QueryList<BuildingModel>>>(ids =>
                {
                    // Both branches send GetBuildingsByAreas. When no ids are passed, a new empty
                    // list is sent in place of the caller's list.
                    if (!ids.Any())
                    {
                        return new GetBuildingsByAreas { AreaIds = new List<string>() };
                    }
                    return new GetBuildingsByAreas { AreaIds = ids };
                }));
                toolbar.AddAttribute(174, "ChildContent", (RenderFragment)(levels =>
                {
                    levels.OpenComponent<DropDownFilter<LevelModel, DocumentsModel>>(175);
                    levels.AddAttribute(176, "QueryGrid", queryGrid);
                    levels.AddAttribute(177, "Name", "Level");
                    levels.AddAttribute(178, "T", (IStringLocalizer)T);
                    levels.AddAttribute(179, "GetId", new Func<LevelModel, string>(m => m.Id));
                    levels.AddAttribute(180, "GetName", new Func<LevelModel, string>(m => m.DisplayName));
                    levels.AddAttribute(181, "OnGetRequest", new Func<List<string>, IQuery<QueryList<LevelModel>>>(ids =>
                    {
                        // Unlike the building request, no level request is built when no buildings
                        // are selected; null is returned instead.
                        if (!ids.Any())
                        {
                            return null;
                        }
                        return new GetLevelsByBuildings { BuildingIds = ids };
                    }));
                    levels.CloseComponent();
                }));
                // This captures the building dropdown, not the nested level dropdown, so the reset
                // in OnFilterReset reaches only the building one.
                toolbar.AddComponentReferenceCapture(182, value => _buildingsFilter = (DropDownFilter<BuildingModel, DocumentsModel>)value);
                toolbar.CloseComponent();
                toolbar.CloseElement();

                // There are two Add buttons: one with text for medium screens and up, and an
                // icon-only one below that. Both call OnCreateDocument.
                toolbar.OpenElement(184, "li");
                toolbar.AddAttribute(185, "class", "navbar-nav m-1 w-auto ml-auto");
                toolbar.OpenElement(186, "button");
                toolbar.AddAttribute(187, "type", "button");
                toolbar.AddAttribute(188, "class", "btn btn-primary d-none d-md-inline");
                // The parameterless OnCreateDocument fits the Action overload of
                // Create<MouseEventArgs>, so the mouse event arguments are dropped.
                toolbar.AddAttribute(189, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCreateDocument));
                toolbar.AddMarkupContent(190, "<i class=\"far fa-plus mr-2\"></i>");
                toolbar.AddContent(191, T["AddDocumentButton|Add Document"].Value);
                toolbar.CloseElement();
                toolbar.OpenElement(193, "button");
                toolbar.AddAttribute(194, "type", "button");
                toolbar.AddAttribute(195, "class", "btn btn-primary d-inline d-md-none");
                toolbar.AddAttribute(196, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCreateDocument));
                toolbar.AddMarkupContent(197, "<i class=\"far fa-plus\"></i>");
                toolbar.CloseElement();
                toolbar.CloseElement();

                toolbar.CloseElement();
            }));
            // The card header is an empty fragment, so the grid receives a header that renders
            // nothing.
            builder.AddAttribute(198, "CardHeader", (RenderFragment<HeaderContext<DocumentsModel>>)(context => header => { }));
            builder.AddAttribute(199, "NoRows", (RenderFragment)(noRows =>
            {
                noRows.OpenElement(200, "td");
                noRows.AddAttribute(201, "class", "d-inline-block col-12");
                noRows.AddContent(202, T["Global_NoDataFoundMessage|No Data Found"].Value);
                noRows.CloseElement();
            }));
            // In card view, each document is a column-sized card showing its name, a menu, its
            // type badge and its file name. The card menu has only edit and delete, with no
            // anchor-point entry even for drawings.
            builder.AddAttribute(203, "Card", (RenderFragment<DocumentsModel>)(item => card =>
            {
                card.OpenElement(204, "div");
                card.AddAttribute(205, "class", "col-sm-12 col-md-6 col-xl-4");
                card.OpenElement(206, "div");
                card.AddAttribute(207, "class", "card card-body cursor-pointer");

                card.OpenElement(208, "div");
                card.AddAttribute(209, "class", "d-flex row");
                card.OpenElement(210, "div");
                card.AddAttribute(211, "class", "col-10");
                card.OpenElement(212, "div");
                card.AddAttribute(213, "class", "text-truncate");
                card.AddAttribute(214, "title", item.Name);
                card.AddContent(215, item.Name);
                card.CloseElement();
                card.CloseElement();

                card.OpenElement(217, "div");
                card.AddAttribute(218, "class", "col-2");
                card.AddAttribute(219, "style", "text-align: end;");
                card.OpenComponent<DropdownMenu>(220);
                card.AddAttribute(221, "Icon", "bars");
                card.AddAttribute(222, "DropdownDirection", "left");
                card.AddAttribute(223, "ChildContent", (RenderFragment)(items =>
                {
                    items.OpenComponent<DropdownItem>(224);
                    items.AddAttribute(225, "Icon", "edit");
                    items.AddAttribute(226, "IconColour", "warning");
                    items.AddAttribute(227, "OnClick", EventCallback.Factory.Create(this, () => OnEditDocument(item)));
                    items.AddAttribute(228, "ChildContent", (RenderFragment)(text => text.AddContent(229, T["GridEdit|Edit"].Value)));
                    items.CloseComponent();

                    items.OpenComponent<DropdownItem>(231);
                    items.AddAttribute(232, "Icon", "trash-alt");
                    items.AddAttribute(233, "IconColour", "danger");
                    items.AddAttribute(234, "OnClick", EventCallback.Factory.Create(this, () => OnDeleteDocument(item)));
                    items.AddAttribute(235, "ChildContent", (RenderFragment)(text => text.AddContent(236, T["GridDelete|Delete"].Value)));
                    items.CloseComponent();
                }));
                card.CloseComponent();
                card.CloseElement();
                card.CloseElement();

                card.AddMarkupContent(237, "<hr class=\"mt-1 mb-1\">");

                // Unlike the grid column, the card reads the colour attribute for the enum member
                // and converts it with ToColour, and the badge text uses ToDescription.
                var typeColour = HtmlColourAttributeExtensions.GetHtmlColourAttribute(typeof(DocumentType), item.DocumentType.ToString());
                card.OpenElement(238, "span");
                card.AddAttribute(239, "class", "text-muted text-truncate");
                card.AddAttribute(240, "title", (object)item.DocumentType);
                card.AddContent(241, "Type: ");
                card.OpenComponent<StatusBadge>(242);
                card.AddAttribute(243, "Colour", HtmlColourAttributeExtensions.ToColour(typeColour));
                card.AddAttribute(244, "Title", item.DocumentType.ToString());
                card.AddAttribute(245, "ChildContent", (RenderFragment)(badge => badge.AddContent(246, item.DocumentType.ToDescription())));
                card.CloseComponent();
                card.CloseElement();

                card.OpenElement(248, "span");
                card.AddAttribute(249, "class", "text-muted text-truncate");
                card.AddAttribute(250, "title", item.Document);
                card.AddContent(251, "File Name: ");
                card.AddContent(252, item.Document);
                card.CloseElement();

                card.CloseElement();
                card.CloseElement();
            }));
            // The capture replaces the placeholder grid in queryGrid, so refreshes after this
            // point act on the grid that is actually rendered.
            builder.AddComponentReferenceCapture(253, value => queryGrid = (QueryGrid<DocumentsModel>)value);
            builder.CloseComponent();
        }

        // Runs each time parameters are set, after the base class has run. It replaces
        // documentTypes with a fresh GetDocumentTypes result and then appends each type's name to
        // documentTypeFilters.
        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();

            documentTypes = await Client.GetAsync(new GetDocumentTypes());
            foreach (var type in documentTypes.Results)
            {
                documentTypeFilters.Add(type.Name);
            }
        }

        private void OnSetAnchorPoints(DocumentsModel document)
        {
            // The route carries a literal "true" segment followed by the document id, so the page
            // it opens receives both values from the path.
            Navigation.NavigateTo($"/PinAnchoring/true/{document.Id}");
        }
        
        // Passes the row's id, a false flag and the row itself to the editor. The grid refresh
        // runs only after the awaited ShowModal call returns.
        private async void OnEditDocument(DocumentsModel document)
        {
            await ShowModal<DocumentModal>(arguments: (document.Id, false, document));
            await queryGrid.Refresh();
        }
        
        private async Task OnDeleteDocument(DocumentsModel document)
        {
            // ConfirmModal asks the question with Yes and No.
            // The result's Data is then checked against true, so a dismissed modal counts as No.
            var modal = Modal.Show<ConfirmModal>("Confirm Cancellation", new { Message = T["DeleteDocumentWarning|Are you sure you want to delete this document?"].Value, UseStandardModal = true });

            if ((await modal.Result).Data is true)
            {
                // Clearing first means the summary shows only errors from this delete attempt.
                _errorSummary.ClearErrors();

                try
                {
                    await Client.PostAsync<DeleteDocument>(new DeleteDocument
                    {
                        DocumentId = document.Id
                    });
                }
                catch (WebServiceException webServiceException)
                {
                    // Only a WebServiceException is caught and shown in the summary. Any other
                    // exception type propagates and skips the refresh below.
                    _errorSummary.DisplayErrors(webServiceException);
                }
                // The grid refreshes whether the delete succeeded or a service error was shown.
                // When the user does not confirm, nothing is posted and nothing is refreshed.
                await queryGrid.Refresh();
            }
        }
        // Opens the editor with Guid.Empty as the id, a true flag and no row model. Only the
        // editor's id and flag tell it this is a new document. The grid refreshes after the
        // awaited ShowModal call returns.
        private async void OnCreateDocument()
        {
            await ShowModal<DocumentModal>(arguments: (Guid.Empty.ToString(), true));
            await queryGrid.Refresh();
        }

        // Called through the grid's ResetFilters callback. It re-queries only the building
        // dropdown captured in _buildingsFilter.
        private async void OnFilterReset()
        {
            await _buildingsFilter.Refresh();
        }
    }
    
    #endregion
}
