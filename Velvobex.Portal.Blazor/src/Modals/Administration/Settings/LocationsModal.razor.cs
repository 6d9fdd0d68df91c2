/*
 * Administration screen that lists locations in a paged, sortable grid backed by the GetLocations
 * query, and lets an editor add, edit and delete them. BuildRenderTree builds the render tree by
 * hand: first a Block component, then a QueryGrid whose attributes supply the columns, a filter
 * bar, a no-rows cell and a card layout. The filter bar holds a free-text search stored under one
 * composite key, a data group dropdown, and area, building and level dropdowns nested one inside
 * the next, each turning the id list it is given into the query for its options. Row menus, card
 * clicks, the grid's default action and the add buttons all lead to OnCreateLocation,
 * OnEditLocation or OnDeleteLocation. Those handlers open modals through Modal, post deletes
 * through Client, and then refresh the rendered grid captured into queryGrid.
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
using Velvobex.Portal.Blazor.Modals.Administration.Settings;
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
using Velvobex.Portal.Blazor.Shared.Components.Notification.Interfaces;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Models;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Queries;
using Velvobex.Portal.ServiceModel.Domain.Location.Commands;
using Velvobex.Portal.ServiceModel.Domain.Location.Models;
using Velvobex.Portal.ServiceModel.Domain.Location.Queries;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;

namespace Velvobex.Portal.Blazor.Modals.Administration.Settings;

/// <summary>
/// Declarative metadata for this screen: the title, section and icon strings, the sizes, the role
/// names and the flags are read elsewhere through these attribute types, and nothing in this class
/// reads them.
/// </summary>
[AdministrationModal("Locations", "Configuration", "location-arrow", ModalSize.ExtraLarge, true,
    new[] { "Administrator",
    "Data Administrator", "GodMode", "Location Editor" }, true, false, HasSaveButton = false, Size = ModalSize.Large)]
[StringLocalizerKey("Locations")]
[ModelsModal(typeof(LocationsModel), "/Settings/Locations")]
public class LocationsModal : AdministrationComponent
{
    // One filter key made of twelve Contains property names joined by commas. The search input
    // both reads and writes f[SearchFilterKey], so the typed text lives under this whole string
    // and every use must spell it identically. Adding or removing a name changes the key itself.
    // Barcode and Description appear as grid columns but are not in this list.
    private const string SearchFilterKey = "RoomNumberContains,NameContains,BlockContains,LocationTypeContains,BuildingNameContains,LevelCodeContains,LevelDescriptionContains,AreaNameContains,DataGroupNameContains,RiskCodeContains,DepartmentCodeContains,DepartmentNameContains";

    // Starts as a new unattached instance. The reference capture at the end of the grid's
    // attributes then replaces it with the rendered grid, so the Refresh calls in the handlers
    // below act on the grid the user sees.
    QueryGrid<LocationsModel> queryGrid = new QueryGrid<LocationsModel>();
    
    [Inject]
    INotificationService NotificationService { get; set; }

    // Typed localizer for this modal. Every grid and filter label is looked up through it with
    // keys of the form Name|Text. The same instance is passed, cast to the non-generic
    // IStringLocalizer, into each DropDownFilter.
    [Inject]
    IStringLocalizer<LocationsModal> T { get; set; }

    // Holds the rendered area dropdown, captured during the filter fragment. The grid's
    // ResetFilters callback refreshes it. The building and level dropdowns are nested inside it,
    // so they are not held here.
    private DropDownFilter<AreasModel, LocationsModel> _areasFilter;

    // Sequence numbers passed to each builder call identify that call site to the renderer's diff.
    // They must stay unique and keep the same value on every render, so a new call needs a new
    // unused number rather than a reused or shifting one. Every Open call is matched by a Close in
    // the same fragment. Removing or reordering a Close unbalances the tree and fails the render.
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The Block is created with ShowOnLoad off, and its reference is stored in Block once the
        // component exists.
        builder.OpenComponent<Block>(0);
        builder.AddAttribute(1, "ShowOnLoad", false);
        builder.AddComponentReferenceCapture(2, value => Block = (Block)value);
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\r\n\r\n");

        // Grid rows come from the GetLocations query type. They are sorted by RoomNumber by
        // default, 50 to a page, and the grid view is the default over the card view.
        builder.OpenComponent<QueryGrid<LocationsModel>>(4);
        builder.AddAttribute(5, "Query", typeof(GetLocations));
        builder.AddAttribute(6, "DefaultSort", "RoomNumber");
        builder.AddAttribute(7, "PageSize", 50);
        builder.AddAttribute(8, "DefaultPageSize", 50);
        builder.AddAttribute(9, "DefaultGridView", true);
        // Passes the row's LocationsModel to OnEditLocation, the same handler the menu Edit item
        // and a card click use.
        builder.AddAttribute(10, "DefaultAction", EventCallback.Factory.Create<LocationsModel>(this, OnEditLocation));
        // On reset only the area dropdown is refreshed, through the captured field. The data group
        // dropdown and the search text are not touched here.
        builder.AddAttribute(11, "ResetFilters", EventCallback.Factory.Create<QueryGrid<LocationsModel>>(this, () => _areasFilter.Refresh()));
        builder.AddAttribute(12, "Columns", (RenderFragment)(columns =>
        {
            // The first column is a one-wide action menu. Its Name comes from the localizer rather
            // than from a property, since it shows no model value.
            columns.OpenComponent<MenuColumn<LocationsModel>>(13);
            columns.AddAttribute(14, "Name", (string)T["Global_ButtonEdit|Edit"]);
            columns.AddAttribute(15, "Size", 1);
            columns.AddAttribute(16, "Menu", (RenderFragment<LocationsModel>)(i => menu =>
            {
                menu.OpenComponent<DropdownMenu>(17);
                menu.AddAttribute(18, "Icon", "bars");
                menu.AddAttribute(19, "DropdownDirection", "left");
                menu.AddAttribute(20, "ChildContent", (RenderFragment)(items =>
                {
                    items.OpenComponent<DropdownItem>(21);
                    items.AddAttribute(22, "Icon", "edit");
                    // The lambda closes over i, the row this fragment was rendered for, so Edit
                    // and Delete act on that row's model.
                    items.AddAttribute(23, "OnClick", EventCallback.Factory.Create(this, () => OnEditLocation(i)));
                    items.AddAttribute(24, "IconColour", "warning");
                    items.AddAttribute(25, "ChildContent", (RenderFragment)(content => content.AddContent(26, (string)T["GridEdit|Edit"])));
                    items.CloseComponent();
                    items.AddMarkupContent(27, "\r\n                    ");
                    items.OpenComponent<DropdownItem>(28);
                    items.AddAttribute(29, "Icon", "trash-alt");
                    items.AddAttribute(30, "OnClick", EventCallback.Factory.Create(this, () => OnDeleteLocation(i)));
                    items.AddAttribute(31, "IconColour", "danger");
                    items.AddAttribute(32, "ChildContent", (RenderFragment)(content => content.AddContent(33, (string)T["GridDelete|Delete"])));
                    items.CloseComponent();
                }));
                menu.CloseComponent();
            }));
            columns.CloseComponent();
            columns.AddMarkupContent(34, "\r\n\r\n        ");

            // The columns are visible by default up to the data group column: room number, name,
            // location type, area, building, level and data group. Every column after that sets
            // InitialVisible to false.
            columns.OpenComponent<PropertyColumn<LocationsModel, string>>(35);
            columns.AddAttribute(36, "Property", (Expression<Func<LocationsModel, string>>)(t => t.RoomNumber));
            columns.AddAttribute(37, "Size", 3);
            columns.CloseComponent();
            columns.AddMarkupContent(38, "\r\n        ");

            columns.OpenComponent<PropertyColumn<LocationsModel, string>>(39);
            columns.AddAttribute(40, "Property", (Expression<Func<LocationsModel, string>>)(t => t.Name));
            columns.AddAttribute(41, "Size", 3);
            columns.CloseComponent();
            columns.AddMarkupContent(42, "\r\n        ");

            columns.OpenComponent<PropertyColumn<LocationsModel, string>>(43);
            columns.AddAttribute(44, "Property", (Expression<Func<LocationsModel, string>>)(t => t.LocationType));
            columns.AddAttribute(45, "Size", 4);
            columns.CloseComponent();
            columns.AddMarkupContent(46, "\r\n        ");

            columns.OpenComponent<PropertyColumn<LocationsModel, string>>(47);
            columns.AddAttribute(48, "Property", (Expression<Func<LocationsModel, string>>)(t => t.AreaName));
            columns.AddAttribute(49, "Size", 3);
            // Name overrides the header text with a localized label. Columns without Name, such as
            // RoomNumber, do not set one here.
            columns.AddAttribute(50, "Name", (string)T["AreaNameFieldLabel|Area"]);
            columns.CloseComponent();
            columns.AddMarkupContent(51, "\r\n        ");

            columns.OpenComponent<PropertyColumn<LocationsModel, string>>(52);
            columns.AddAttribute(53, "Property", (Expression<Func<LocationsModel, string>>)(t => t.BuildingName));
            columns.AddAttribute(54, "Size", 4);
            columns.AddAttribute(55, "Name", (string)T["BuildingNameFieldLabel|Building"]);
            columns.CloseComponent();
            columns.AddMarkupContent(56, "\r\n\r\n        ");

            // The column is bound to LevelCode through Property, but its cell content is
            // LevelDisplayName. For example, a row with LevelCode "02" and a different display
            // name shows the display name while binding to the code.
            columns.OpenComponent<CustomColumn<LocationsModel, string>>(57);
            columns.AddAttribute(58, "Property", (Expression<Func<LocationsModel, string>>)(t => t.LevelCode));
            columns.AddAttribute(59, "Size", 3);
            columns.AddAttribute(60, "Name", (string)T["LevelDisplayNameFieldLabel|Level"]);
            columns.AddAttribute(61, "Custom", (RenderFragment<LocationsModel>)(location => cell => cell.AddContent(62, location.LevelDisplayName)));
            columns.CloseComponent();
            columns.AddMarkupContent(63, "\r\n\r\n        ");

            columns.OpenComponent<PropertyColumn<LocationsModel, string>>(64);
            columns.AddAttribute(65, "Property", (Expression<Func<LocationsModel, string>>)(t => t.DataGroupName));
            columns.AddAttribute(66, "Size", 4);
            columns.AddAttribute(67, "Name", (string)T["DataGroupFieldLabel|Data Group"]);
            columns.CloseComponent();
            columns.AddMarkupContent(68, "\r\n        ");

            columns.OpenComponent<PropertyColumn<LocationsModel, string>>(69);
            columns.AddAttribute(70, "Property", (Expression<Func<LocationsModel, string>>)(t => t.DepartmentCode));
            columns.AddAttribute(71, "Size", 3);
            // Hidden at first, like every column below it.
            columns.AddAttribute(72, "InitialVisible", false);
            columns.AddAttribute(73, "Name", (string)T["DepartmentCodeFieldLabel|Department Code"]);
            columns.CloseComponent();
            columns.AddMarkupContent(74, "\r\n        ");

            columns.OpenComponent<PropertyColumn<LocationsModel, string>>(75);
            columns.AddAttribute(76, "Property", (Expression<Func<LocationsModel, string>>)(t => t.DepartmentName));
            columns.AddAttribute(77, "Size", 4);
            columns.AddAttribute(78, "InitialVisible", false);
            columns.AddAttribute(79, "Name", (string)T["DepartmentNameFieldLabel|Department Name"]);
            columns.CloseComponent();
            columns.AddMarkupContent(80, "\r\n        ");

            columns.OpenComponent<PropertyColumn<LocationsModel, string>>(81);
            columns.AddAttribute(82, "Property", (Expression<Func<LocationsModel, string>>)(t => t.RiskCode));
            columns.AddAttribute(83, "Size", 3);
            columns.AddAttribute(84, "InitialVisible", false);
            columns.AddAttribute(85, "Name", (string)T["RiskCodeFieldLabel|Risk"]);
            columns.CloseComponent();
            columns.AddMarkupContent(86, "\r\n        ");

            columns.OpenComponent<PropertyColumn<LocationsModel, string>>(87);
            columns.AddAttribute(88, "Property", (Expression<Func<LocationsModel, string>>)(t => t.Block));
            columns.AddAttribute(89, "Size", 2);
            columns.AddAttribute(90, "InitialVisible", false);
            columns.CloseComponent();
            columns.AddMarkupContent(91, "\r\n        ");

            columns.OpenComponent<PropertyColumn<LocationsModel, string>>(92);
            columns.AddAttribute(93, "Property", (Expression<Func<LocationsModel, string>>)(t => t.Barcode));
            columns.AddAttribute(94, "Size", 2);
            columns.AddAttribute(95, "InitialVisible", false);
            columns.CloseComponent();
            columns.AddMarkupContent(96, "\r\n        ");

            // Renders the camera icon coloured by the bool, danger when PhotoProhibited is true
            // and success when false. The card layout uses the same two colours.
            columns.OpenComponent<BoolIconColumn<LocationsModel>>(97);
            columns.AddAttribute(98, "Property", (Expression<Func<LocationsModel, bool>>)(t => t.PhotoProhibited));
            columns.AddAttribute(99, "Size", 2);
            columns.AddAttribute(100, "Icon", "camera");
            columns.AddAttribute(101, "TrueColour", "danger");
            columns.AddAttribute(102, "FalseColour", "success");
            columns.AddAttribute(103, "InitialVisible", false);
            columns.CloseComponent();
            columns.AddMarkupContent(104, "\r\n        ");

            // GIA and NIA are nullable decimals, so these columns use decimal? as the value type,
            // matching the property expression's type.
            columns.OpenComponent<PropertyColumn<LocationsModel, decimal?>>(105);
            columns.AddAttribute(106, "Property", (Expression<Func<LocationsModel, decimal?>>)(t => t.GIA));
            columns.AddAttribute(107, "Size", 2);
            columns.AddAttribute(108, "InitialVisible", false);
            columns.CloseComponent();
            columns.AddMarkupContent(109, "\r\n        ");

            columns.OpenComponent<PropertyColumn<LocationsModel, decimal?>>(110);
            columns.AddAttribute(111, "Property", (Expression<Func<LocationsModel, decimal?>>)(t => t.NIA));
            columns.AddAttribute(112, "Size", 2);
            columns.AddAttribute(113, "InitialVisible", false);
            columns.CloseComponent();
            columns.AddMarkupContent(114, "\r\n        ");

            columns.OpenComponent<PropertyColumn<LocationsModel, string>>(115);
            columns.AddAttribute(116, "Property", (Expression<Func<LocationsModel, string>>)(t => t.Description));
            columns.AddAttribute(117, "Size", 8);
            columns.AddAttribute(118, "InitialVisible", false);
            columns.CloseComponent();
        }));
        // The filter fragment receives a FilterContext, indexed by key, that holds the current
        // filter values for this grid.
        builder.AddAttribute(119, "Filter", (RenderFragment<FilterContext<LocationsModel>>)(f => filter =>
        {
            filter.OpenElement(120, "ul");
            filter.AddAttribute(121, "class", "navbar-nav w-100");
            filter.AddAttribute(122, "style", "flex-direction: row;");
            filter.OpenElement(123, "li");
            filter.AddAttribute(124, "class", "nav-item m-1 ml-3 w-auto");
            filter.OpenElement(125, "div");
            filter.AddAttribute(126, "class", "form-check form-check-inline form-check-light mb-0 form-group-feedback form-group-feedback-left ");
            filter.OpenElement(127, "input");
            filter.AddAttribute(128, "type", "search");
            filter.AddAttribute(129, "class", "form-control wmin-xl-200");
            filter.AddAttribute(130, "placeholder", (string)T["Global_SearchFilterLabel|Type to filter..."]);
            // The value is read from the context on each render. After the user types, a re-render
            // shows whatever text the context now holds.
            filter.AddAttribute(131, "value", BindConverter.FormatValue(f[SearchFilterKey].Filter));
            // The binder writes each keystroke into the context under SearchFilterKey.
            // SetUpdatesAttributeName tells the renderer that the input's value attribute is
            // changed by this event.
            filter.AddAttribute(132, "oninput", EventCallback.Factory.CreateBinder(this, (string value) => f[SearchFilterKey].Filter = value, f[SearchFilterKey].Filter));
            filter.SetUpdatesAttributeName("value");
            filter.CloseElement();
            filter.AddMarkupContent(133, "\r\n                    ");
            filter.AddMarkupContent(134, "<div class=\"form-control-feedback\"><i class=\"far fa-search text-muted font-size-base\"></i></div>");
            filter.CloseElement();
            filter.CloseElement();
            filter.AddMarkupContent(135, "\r\n\r\n            ");

            // The data group dropdown ignores the ids it is given and always builds a plain
            // GetDataGroups query for its options.
            filter.OpenComponent<DropDownFilter<DataGroupsModel, LocationsModel>>(136);
            filter.AddAttribute(137, "QueryGrid", queryGrid);
            filter.AddAttribute(138, "Name", "DataGroup");
            filter.AddAttribute(139, "T", (IStringLocalizer)T);
            filter.AddAttribute(140, "GetId", (Func<DataGroupsModel, string>)(m => m.Id));
            filter.AddAttribute(141, "GetName", (Func<DataGroupsModel, string>)(m => m.Name));
            filter.AddAttribute(142, "OnGetRequest", (Func<List<string>, IQuery<QueryList<DataGroupsModel>>>)(ids => new GetDataGroups()));
            filter.CloseComponent();
            filter.AddMarkupContent(143, "\r\n\r\n            ");

            // The area dropdown also ignores its id list and always requests GetAreas. Its
            // ChildContent holds the building dropdown, which in turn holds the level dropdown,
            // forming a three-level chain.
            filter.OpenComponent<DropDownFilter<AreasModel, LocationsModel>>(144);
            filter.AddAttribute(145, "QueryGrid", queryGrid);
            filter.AddAttribute(146, "Name", "Area");
            filter.AddAttribute(147, "T", (IStringLocalizer)T);
            filter.AddAttribute(148, "GetId", (Func<AreasModel, string>)(m => m.Id));
            filter.AddAttribute(149, "GetName", (Func<AreasModel, string>)(m => m.Name));
            filter.AddAttribute(150, "OnGetRequest", (Func<List<string>, IQuery<QueryList<AreasModel>>>)(ids => new GetAreas()));
            filter.AddAttribute(151, "ChildContent", (RenderFragment)(buildings =>
            {
                buildings.OpenComponent<DropDownFilter<BuildingModel, LocationsModel>>(152);
                buildings.AddAttribute(153, "QueryGrid", queryGrid);
                buildings.AddAttribute(154, "Name", "Building");
                buildings.AddAttribute(155, "T", (IStringLocalizer)T);
                buildings.AddAttribute(156, "GetId", (Func<BuildingModel, string>)(m => m.Id));
                buildings.AddAttribute(157, "GetName", (Func<BuildingModel, string>)(m => m.Name));
                buildings.AddAttribute(158, "OnGetRequest", (Func<List<string>, IQuery<QueryList<BuildingModel>>>)(ids =>
                {
                    // With an empty id list a fresh empty AreaIds list is sent. Otherwise the list
                    // handed in becomes AreaIds as is. For example, ids ["a1","a2"] gives
                    // GetBuildingsByAreas with AreaIds ["a1","a2"].
                    if (!ids.Any())
                    {
                        return new GetBuildingsByAreas { AreaIds = new List<string>() };
                    }

                    return new GetBuildingsByAreas { AreaIds = ids };
                }));
                buildings.AddAttribute(159, "ChildContent", (RenderFragment)(levels =>
                {
                    levels.OpenComponent<DropDownFilter<LevelModel, LocationsModel>>(160);
                    levels.AddAttribute(161, "QueryGrid", queryGrid);
                    levels.AddAttribute(162, "Name", "Level");
                    levels.AddAttribute(163, "T", (IStringLocalizer)T);
                    levels.AddAttribute(164, "GetId", (Func<LevelModel, string>)(m => m.Id));
                    // Level options are labelled by DisplayName, while the other dropdowns use
                    // Name.
                    levels.AddAttribute(165, "GetName", (Func<LevelModel, string>)(m => m.DisplayName));
                    levels.AddAttribute(166, "OnGetRequest", (Func<List<string>, IQuery<QueryList<LevelModel>>>)(ids =>
                    {
                        // For the level dropdown an empty id list yields null instead of a query.
                        // Only a non-empty list becomes GetLevelsByBuildings with those ids as
                        // BuildingIds.
                        if (!ids.Any())
                        {
                            return null;
                        }

                        return new GetLevelsByBuildings { BuildingIds = ids };
                    }));
                    levels.CloseComponent();
                }));
                buildings.CloseComponent();
            }));
            // The capture is attached to the area DropDownFilter being closed on the next line,
            // which is the component ResetFilters refreshes.
            filter.AddComponentReferenceCapture(167, value => _areasFilter = (DropDownFilter<AreasModel, LocationsModel>)value);
            filter.CloseComponent();
            filter.AddMarkupContent(168, "\r\n\r\n            ");

            filter.OpenElement(169, "li");
            filter.AddAttribute(170, "class", "nav-item m-1 w-auto ml-auto");
            filter.OpenElement(171, "button");
            filter.AddAttribute(172, "type", "button");
            // The two add buttons use Bootstrap display classes. This one shows text and icon from
            // the medium breakpoint up, and the next shows only the icon below it. Both call
            // OnCreateLocation.
            filter.AddAttribute(173, "class", "btn btn-primary d-none d-md-inline");
            filter.AddAttribute(174, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCreateLocation));
            filter.AddMarkupContent(175, "<i class=\"far fa-plus mr-2\"></i>");
            filter.AddContent(176, (string)T["AddlocationButton|Add location"]);
            filter.CloseElement();
            filter.AddMarkupContent(177, "\r\n                ");
            filter.OpenElement(178, "button");
            filter.AddAttribute(179, "type", "button");
            filter.AddAttribute(180, "class", "btn btn-primary d-inline d-md-none");
            filter.AddAttribute(181, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCreateLocation));
            filter.AddMarkupContent(182, "<i class=\"far fa-plus\"></i>");
            filter.CloseElement();
            filter.CloseElement();
            filter.CloseElement();
        }));
        // The card header fragment renders nothing.
        builder.AddAttribute(183, "CardHeader", (RenderFragment<HeaderContext<LocationsModel>>)(context => header => { }));
        // Shown in place of rows when the query returns none. The single td spans a full column
        // width.
        builder.AddAttribute(184, "NoRows", (RenderFragment)(noRows =>
        {
            noRows.OpenElement(185, "td");
            noRows.AddAttribute(186, "class", "d-inline-block col-12");
            noRows.AddContent(187, (string)T["Global_NoDataFoundMessage|No Data Found"]);
            noRows.CloseElement();
        }));
        // Card view of one location: name and room number on top, a camera icon and the action
        // menu on the right, then labelled lines for area, building, level, block, location type
        // and barcode.
        builder.AddAttribute(188, "Card", (RenderFragment<LocationsModel>)(i => card =>
        {
            card.OpenElement(189, "div");
            card.AddAttribute(190, "class", "col-sm-12 col-md-6 col-xl-4");
            card.OpenElement(191, "div");
            card.AddAttribute(192, "class", "card card-body cursor-pointer");
            // Clicking anywhere on the card body opens the editor for that location, like the
            // grid's DefaultAction.
            card.AddAttribute(193, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnEditLocation(i)));
            card.OpenElement(194, "div");
            card.AddAttribute(195, "class", "d-flex row");
            card.OpenElement(196, "div");
            card.AddAttribute(197, "class", "col-9");
            card.OpenElement(198, "h6");
            card.AddAttribute(199, "class", "text-truncate");
            card.AddAttribute(200, "title", i.Name);
            card.AddContent(201, i.Name);
            card.CloseElement();
            card.AddMarkupContent(202, "\r\n                        ");
            card.OpenElement(203, "strong");
            card.AddAttribute(204, "class", "text-truncate");
            card.AddAttribute(205, "title", i.RoomNumber);
            card.AddContent(206, i.RoomNumber);
            card.CloseElement();
            card.CloseElement();
            card.AddMarkupContent(207, "\r\n                    ");
            card.OpenElement(208, "div");
            card.AddAttribute(209, "class", "col-3 text-center row align-items-center ml-auto justify-content-end");
            card.AddAttribute(210, "style", "text-align: end;");
            card.OpenElement(211, "i");
            // Builds the icon class from the flag. With PhotoProhibited true it becomes "fas
            // fa-camera text-danger mr-1 mt-1" with the title "No Photos"; with false,
            // "text-success" and "Photos Allowed".
            card.AddAttribute(212, "class", "fas fa-camera text-" + (i.PhotoProhibited ? "danger" : "success") + " mr-1 mt-1");
            card.AddAttribute(213, "title", i.PhotoProhibited ? "No Photos" : "Photos Allowed");
            card.CloseElement();
            card.AddMarkupContent(214, "\r\n                        ");
            card.OpenComponent<DropdownMenu>(215);
            card.AddAttribute(216, "Icon", "bars");
            card.AddAttribute(217, "DropdownDirection", "left");
            card.AddAttribute(218, "ChildContent", (RenderFragment)(items =>
            {
                items.OpenComponent<DropdownItem>(219);
                items.AddAttribute(220, "Icon", "edit");
                items.AddAttribute(221, "OnClick", EventCallback.Factory.Create(this, () => OnEditLocation(i)));
                items.AddAttribute(222, "IconColour", "warning");
                items.AddAttribute(223, "ChildContent", (RenderFragment)(content => content.AddContent(224, (string)T["EditLabel|Edit"])));
                items.CloseComponent();
                items.AddMarkupContent(225, "\r\n                            ");
                items.OpenComponent<DropdownItem>(226);
                items.AddAttribute(227, "Icon", "trash-alt");
                items.AddAttribute(228, "OnClick", EventCallback.Factory.Create(this, () => OnDeleteLocation(i)));
                items.AddAttribute(229, "IconColour", "danger");
                items.AddAttribute(230, "ChildContent", (RenderFragment)(content => content.AddContent(231, (string)T["DeleteLabel|Delete"])));
                items.CloseComponent();
            }));
            card.CloseComponent();
            card.CloseElement();
            card.CloseElement();
            card.AddMarkupContent(232, "\r\n              \r\n                <hr class=\"mb-1 mt-1\">\r\n              \r\n                ");

            card.OpenElement(233, "span");
            card.AddAttribute(234, "class", "text-muted text-truncate");
            card.AddAttribute(235, "title", i.AreaName);
            // The "Area: " prefix and the other card prefixes below are literal strings and are
            // not looked up through T.
            card.AddContent(236, "Area: ");
            card.AddContent(237, i.AreaName);
            card.CloseElement();
            card.AddMarkupContent(238, "\r\n                ");

            card.OpenElement(239, "span");
            card.AddAttribute(240, "class", "text-muted text-truncate");
            card.AddAttribute(241, "title", i.BuildingName);
            card.AddContent(242, "Building: ");
            card.AddContent(243, i.BuildingName);
            card.CloseElement();
            card.AddMarkupContent(244, "\r\n                ");

            card.OpenElement(245, "span");
            card.AddAttribute(246, "class", "text-muted text-truncate");
            card.AddAttribute(247, "title", i.LevelCode);
            card.AddContent(248, "Level: ");
            // The card shows the raw LevelCode, while the grid's level column shows
            // LevelDisplayName.
            card.AddContent(249, i.LevelCode);
            card.CloseElement();
            card.AddMarkupContent(250, "\r\n                ");

            card.OpenElement(251, "span");
            card.AddAttribute(252, "class", "text-muted text-truncate");
            card.AddAttribute(253, "title", i.Block);
            card.AddContent(254, "Block: ");
            card.AddContent(255, i.Block);
            card.CloseElement();
            card.AddMarkupContent(256, "\r\n                ");

            card.OpenElement(257, "span");
            card.AddAttribute(258, "class", "text-muted text-truncate");
            card.AddAttribute(259, "title", i.LocationType);
            card.AddContent(260, "Location Type: ");
            card.AddContent(261, i.LocationType);
            card.CloseElement();
            card.AddMarkupContent(262, "\r\n                ");

            card.OpenElement(263, "span");
            card.AddAttribute(264, "class", "text-muted text-truncate");
            card.AddAttribute(265, "title", i.Barcode);
            card.AddContent(266, "Barcode: ");
            card.AddContent(267, i.Barcode);
            card.CloseElement();
            card.CloseElement();
            card.CloseElement();
        }));
        // Set when the grid component exists. From then on queryGrid refers to the rendered grid
        // rather than the instance created by the field initializer.
        builder.AddComponentReferenceCapture(268, value => queryGrid = (QueryGrid<LocationsModel>)value);
        builder.CloseComponent();
    }

    // Create and edit open the same LocationModal under the same name. The only difference is the
    // Id, which here is a newly generated GUID string instead of an existing row's Id.
    async Task OnCreateLocation()
    {
        var result = await Modal.Show<LocationModal>("LocationsCreateUpdate", new
        {
            Id = Guid.NewGuid().ToString()
        }, new ModalOptions
        {
            Size = ModalSize.ExtraLarge
        }).Result;

        // Only a completed (not cancelled) modal refreshes the grid. A cancel leaves the current
        // page and filters as they are.
        if (!result.Cancelled)
        {
            await queryGrid.Refresh();
        }
    }

    // Opens the shared LocationModal with the clicked row's Id at extra-large size, and reloads
    // the grid only when the modal was not cancelled.
    async Task OnEditLocation(LocationsModel model)
    {
        var result = await Modal.Show<LocationModal>("LocationsCreateUpdate", new
        {
            Id = model.Id
        }, new ModalOptions
        {
            Size = ModalSize.ExtraLarge
        }).Result;

        if (!result.Cancelled)
        {
            await queryGrid.Refresh();
        }
    }

    // Asks for confirmation first through ConfirmModal, with localized title and message, and
    // posts the delete only when the user confirms.
    async Task OnDeleteLocation(LocationsModel model)
    {
        var result = await Modal.Show<ConfirmModal>("Confirm Cancellation", new
        {
            Title = (string)T["DeleteLocationWarning|Are you sure you want to do this?"],
            Message = (string)T["DeleteLocationWarningMessage|This will be permanently deleted and cannot be recovered"],
            UseStandardModal = true
        }).Result;

        // Both conditions are needed. The modal must not be cancelled, and its Data, cast to bool,
        // must be true before the delete is sent.
        if (!result.Cancelled && (bool)result.Data)
        {
            try
            {
                // Sends DeleteLocation with the row's Id through Client.
                await Client.PostAsync(new DeleteLocation
                {
                    LocationId = model.Id,
                });
            }
            catch (WebServiceException ex)
            {
                // A WebServiceException from the post is caught and handed to
                // WebServiceValidator.DisplayErrors, so the handler does not throw and still goes
                // on to refresh.
                WebServiceValidator.DisplayErrors(ex);
            }

            // Runs after a confirmed delete whether the post succeeded or was caught. After a
            // success the removed row disappears, and after a failure the grid reloads unchanged.
            await queryGrid.Refresh();
        }
    }
}
