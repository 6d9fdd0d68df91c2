/*
 * A role-restricted, routed Blazor page that builds its markup by hand and switches between two
 * modes. In grid mode it shows drawings from the GetDrawings query, with one search box and a
 * project → building → level chain of dropdown filters, badge columns and a per-row menu. Choosing
 * a row, or an item in its menu, stores an image-viewer fragment for that drawing in
 * pinEditorRenderFragment and sets showImageViewer. The next render then shows only the viewer.
 * The viewer's back callback clears the flag, which brings the grid back, and resetting the grid's
 * filters refreshes the project dropdown through its captured reference.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Shared.Components.Grids;
using Velvobex.Portal.Blazor.Shared.Components.Grids.Columns;
using Velvobex.Portal.Blazor.Shared.Components.Grids.Filters;
using Velvobex.Portal.Blazor.Shared.Components.ImageViewer;
using Velvobex.Portal.Blazor.Shared.Components.Displays;
using Velvobex.Portal.Blazor.Shared.Components.Menus;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel;

using Velvobex.Portal.ServiceModel.Domain.DocumentStorage;
using Velvobex.Portal.ServiceModel.Domain.DocumentStorage.Models;
using Velvobex.Portal.ServiceModel.Domain.DocumentStorage.Queries;
using Velvobex.Portal.ServiceModel.Domain.Location.Models;
using Velvobex.Portal.ServiceModel.Domain.Location.Queries;
using Velvobex.Portal.ServiceModel.Domain.Projects.Models;
using Velvobex.Portal.ServiceModel.Domain.Projects.Queries;
using Velvobex.Portal.ServiceModel.Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using PinningQueries = Velvobex.Portal.ServiceModel.Domain.Pinning.Queries;

namespace Velvobex.Portal.Blazor.Pages.Pinning
{
    [Route("/PinExplorer/")]
    [Authorize(Roles = "GodMode,Administrator,KingMode")]
    public class PinExplorerPage : VelvobexComponentBase
    {
        /// <summary>
        /// The search box reads and writes its text through the filter context under this whole
        /// comma-separated string. The key is used unchanged at both points, so the grid gets one
        /// filter value for the listed fields.
        /// </summary>
        private const string SearchFilterFields = "NameContains,BuildingNameContains,LevelCodeContains,LevelDescriptionContains,ProjectNameContains";

        [Inject] NavigationManager NavigationManager { get; set; }

        /// <summary>
        /// The new() instance keeps the field non-null until the reference capture on the rendered
        /// grid replaces it. The three dropdown filters receive whatever instance the field holds
        /// when the filter fragment runs.
        /// </summary>
        private QueryGrid<DrawingModel> queryGrid = new();

        /// <summary>
        /// Set only by the reference capture on the project dropdown, so it stays null until the
        /// grid's filter area has rendered that dropdown once.
        /// </summary>
        private DropDownFilter<ProjectsModel, DrawingModel> projectsFilter;


        /// <summary>
        /// Chooses which of the two trees BuildRenderTree emits. While it is true,
        /// pinEditorRenderFragment must already hold a viewer fragment.
        /// </summary>
        private bool showImageViewer = false;
        private bool newPinningWorkOrder = false;
        /// <summary>
        /// Assigned by the reference capture inside whichever viewer fragment was last rendered.
        /// </summary>
        private MobImageViewer mobImageViewer;

        /// <summary>
        /// Built fresh for each chosen drawing, and closes over that DrawingModel, so the viewer
        /// always opens on the row that was clicked.
        /// </summary>
        RenderFragment pinEditorRenderFragment;

        /// <summary>
        /// The viewer branch returns before any grid markup is added, so the grid, its filters and
        /// the Block leave the render tree while the viewer is open. When the flag clears, they are
        /// built again and the grid reference is captured anew. All sequence numbers are fixed
        /// literals, which lets the renderer diff each frame against the same frame from the
        /// previous render.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (showImageViewer)
            {
                builder.AddContent(0, pinEditorRenderFragment);
                return;
            }

            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "content");

            // The Block is created hidden at load, and the capture hands the live instance to the
            // base class through base.Block.
            builder.OpenComponent<Block>(3);
            builder.AddAttribute(4, "ShowOnLoad", false);
            builder.AddComponentReferenceCapture(5, value => base.Block = (Block)value);
            builder.CloseComponent();

            builder.OpenComponent<QueryGrid<DrawingModel>>(6);
            builder.AddAttribute(7, "Query", typeof(PinningQueries.GetDrawings));
            builder.AddAttribute(8, "DefaultSort", "Name");
            builder.AddAttribute(9, "PageSize", 50);
            builder.AddAttribute(10, "DefaultPageSize", 50);
            builder.AddAttribute(11, "DefaultGridView", true);
            // The grid's default action goes through the load path, which falls back to the create
            // path when the drawing has no work orders.
            builder.AddAttribute(12, "DefaultAction", EventCallback.Factory.Create<DrawingModel>(this, x => OnLoadAllPinningWorkOrder(x)));
            // The grid instance passed to this callback is ignored. Only the project dropdown is
            // refreshed.
            builder.AddAttribute(13, "ResetFilters", EventCallback.Factory.Create<QueryGrid<DrawingModel>>(this, () => OnFilterReset()));
            builder.AddAttribute(14, "Filter", new RenderFragment<FilterContext<DrawingModel>>(f => filterBuilder =>
            {
                filterBuilder.OpenElement(15, "ul");
                filterBuilder.AddAttribute(16, "class", "navbar-nav w-100");
                filterBuilder.AddAttribute(17, "style", "flex-direction: row;");

                filterBuilder.OpenElement(18, "li");
                filterBuilder.AddAttribute(19, "class", "nav-item m-1 ml-3 w-auto");
                filterBuilder.OpenElement(20, "div");
                filterBuilder.AddAttribute(21, "class", "form-check form-check-inline form-check-light mb-0 form-group-feedback form-group-feedback-left ");
                filterBuilder.OpenElement(22, "input");
                filterBuilder.AddAttribute(23, "type", "search");
                filterBuilder.AddAttribute(24, "class", "form-control wmin-xl-200");
                filterBuilder.AddAttribute(25, "placeholder", T["Global_SearchFilterLabel|Type to filter..."].Value);
                // The box shows the current filter value, and the oninput binder writes every
                // keystroke back under the same key.
                filterBuilder.AddAttribute(26, "value", BindConverter.FormatValue(f[SearchFilterFields].Filter));
                filterBuilder.AddAttribute(27, "oninput", EventCallback.Factory.CreateBinder(this, (string value) => f[SearchFilterFields].Filter = value, f[SearchFilterFields].Filter));
                // Marks value as the attribute the oninput event updates, so a re-render does not
                // overwrite text the user is typing.
                filterBuilder.SetUpdatesAttributeName("value");
                filterBuilder.CloseElement();
                filterBuilder.AddMarkupContent(28, "<div class=\"form-control-feedback\"><i class=\"far fa-search text-muted font-size-base\"></i></div>");
                filterBuilder.CloseElement();
                filterBuilder.CloseElement();

                // The three dropdowns are nested through ChildContent: project holds building, and
                // building holds level. Each one gets an OnGetRequest that turns a list of ids
                // into a query. When each request is called and which ids it receives is decided
                // inside DropDownFilter.
                filterBuilder.OpenComponent<DropDownFilter<ProjectsModel, DrawingModel>>(29);
                filterBuilder.AddAttribute(30, "QueryGrid", queryGrid);
                filterBuilder.AddAttribute(31, "Name", "Project");
                filterBuilder.AddAttribute(32, "T", T);
                filterBuilder.AddAttribute(33, "GetId", new Func<ProjectsModel, string>(m => m.Id));
                filterBuilder.AddAttribute(34, "GetName", new Func<ProjectsModel, string>(m => m.Name));
                // The ids argument is ignored here. Projects are always listed with PinningFilter
                // set to the text of ProjectPinning.Enabled, so only pinning-enabled projects can
                // be chosen.
                filterBuilder.AddAttribute(35, "OnGetRequest", new Func<List<string>, IQuery<QueryList<ProjectsModel>>>(ids =>
                    new GetProjects { PinningFilter = ProjectPinning.Enabled.ToString() }));
                filterBuilder.AddAttribute(36, "ChildContent", new RenderFragment(buildingBuilder =>
                {
                    buildingBuilder.OpenComponent<DropDownFilter<BuildingModel, DrawingModel>>(37);
                    buildingBuilder.AddAttribute(38, "QueryGrid", queryGrid);
                    buildingBuilder.AddAttribute(39, "Name", "Building");
                    buildingBuilder.AddAttribute(40, "T", T);
                    buildingBuilder.AddAttribute(41, "GetId", new Func<BuildingModel, string>(m => m.Id));
                    buildingBuilder.AddAttribute(42, "GetName", new Func<BuildingModel, string>(m => m.Name));
                    buildingBuilder.AddAttribute(43, "OnGetRequest", new Func<List<string>, IQuery<QueryList<BuildingModel>>>(ids =>
                    {
                        // Both branches return GetBuildingsByProjects. An empty list gets a new
                        // empty list, so the query still runs, unlike the level request below. For
                        // example, ids ["p1"] gives ProjectIds ["p1"], and [] gives ProjectIds [].
                        if (!ids.Any())
                        {
                            return new GetBuildingsByProjects { ProjectIds = new List<string>() };
                        }

                        return new GetBuildingsByProjects { ProjectIds = ids };
                    }));
                    buildingBuilder.AddAttribute(44, "ChildContent", new RenderFragment(levelBuilder =>
                    {
                        levelBuilder.OpenComponent<DropDownFilter<LevelModel, DrawingModel>>(45);
                        levelBuilder.AddAttribute(46, "QueryGrid", queryGrid);
                        levelBuilder.AddAttribute(47, "Name", "Level");
                        levelBuilder.AddAttribute(48, "T", T);
                        levelBuilder.AddAttribute(49, "GetId", new Func<LevelModel, string>(m => m.Id));
                        // Levels are named by DisplayName, while projects and buildings use Name.
                        levelBuilder.AddAttribute(50, "GetName", new Func<LevelModel, string>(m => m.DisplayName));
                        levelBuilder.AddAttribute(51, "OnGetRequest", new Func<List<string>, IQuery<QueryList<LevelModel>>>(ids =>
                        {
                            // With no building ids, no level query is built and null goes back to
                            // the dropdown. One or more ids give GetLevelsByBuildings over exactly
                            // those ids.
                            if (!ids.Any())
                            {
                                return null;
                            }

                            return new GetLevelsByBuildings { BuildingIds = ids };
                        }));
                        levelBuilder.CloseComponent();
                    }));
                    buildingBuilder.CloseComponent();
                }));
                // OnFilterReset needs this reference. The capture sits on the outer project
                // dropdown, not on the nested building or level ones.
                filterBuilder.AddComponentReferenceCapture(52, value => projectsFilter = (DropDownFilter<ProjectsModel, DrawingModel>)value);
                filterBuilder.CloseComponent();

                filterBuilder.CloseElement();
            }));
            builder.AddAttribute(53, "Columns", new RenderFragment(columnsBuilder =>
            {
                // The menu column is sized 1. Each row's menu builder closes over that row's item,
                // so both menu actions act on the drawing in that row.
                columnsBuilder.OpenComponent<MenuColumn<DrawingModel>>(54);
                columnsBuilder.AddAttribute(55, "Name", T["Global_ButtonEdit|Edit"].Value);
                columnsBuilder.AddAttribute(56, "Size", 1);
                columnsBuilder.AddAttribute(57, "Menu", new RenderFragment<DrawingModel>(item => menuBuilder =>
                {
                    menuBuilder.OpenComponent<DropdownMenu>(58);
                    menuBuilder.AddAttribute(59, "Icon", "bars");
                    menuBuilder.AddAttribute(60, "DropdownDirection", "left");
                    menuBuilder.AddAttribute(61, "ChildContent", new RenderFragment(itemsBuilder =>
                    {
                        itemsBuilder.OpenComponent<DropdownItem>(62);
                        itemsBuilder.AddAttribute(63, "Icon", "plus");
                        // Create is offered on every row, whatever its counts.
                        itemsBuilder.AddAttribute(64, "OnClick", EventCallback.Factory.Create(this, () => OnCreatePinningWorkOrder(item)));
                        itemsBuilder.AddAttribute(65, "IconColour", "success");
                        itemsBuilder.AddAttribute(66, "ChildContent", new RenderFragment(textBuilder =>
                            textBuilder.AddContent(67, T["GridCreate|Create"].Value)));
                        itemsBuilder.CloseComponent();

                        // Load Pins shows only for a positive work-order count. A row with
                        // WorkOrderCount 2 gets both items, and a row with 0 gets only Create.
                        if (item.WorkOrderCount > 0)
                        {
                            itemsBuilder.OpenComponent<DropdownItem>(68);
                            itemsBuilder.AddAttribute(69, "Icon", "file-download");
                            itemsBuilder.AddAttribute(70, "OnClick", EventCallback.Factory.Create(this, () => OnLoadAllPinningWorkOrder(item)));
                            itemsBuilder.AddAttribute(71, "IconColour", "warning");
                            itemsBuilder.AddAttribute(72, "ChildContent", new RenderFragment(textBuilder =>
                                textBuilder.AddContent(73, T["GridLoad|Load Pins"].Value)));
                            itemsBuilder.CloseComponent();
                        }
                    }));
                    menuBuilder.CloseComponent();
                }));
                columnsBuilder.CloseComponent();

                columnsBuilder.OpenComponent<PropertyColumn<DrawingModel, string>>(74);
                // Name uses a plain PropertyColumn. The other data columns use CustomColumn with
                // their own cell fragment.
                columnsBuilder.AddAttribute(75, "Property", (Expression<Func<DrawingModel, string>>)(t => t.Name));
                columnsBuilder.AddAttribute(76, "Size", 3);
                columnsBuilder.CloseComponent();

                columnsBuilder.OpenComponent<CustomColumn<DrawingModel, int>>(77);
                columnsBuilder.AddAttribute(78, "Property", (Expression<Func<DrawingModel, int>>)(e => e.Version));
                columnsBuilder.AddAttribute(79, "Size", 2);
                columnsBuilder.AddAttribute(80, "Custom", new RenderFragment<DrawingModel>(d => badgeBuilder =>
                {
                    badgeBuilder.OpenComponent<StatusBadge>(81);
                    badgeBuilder.AddAttribute(82, "Colour", "purple");
                    badgeBuilder.AddAttribute(83, "Title", "Version");
                    badgeBuilder.AddAttribute(84, "ChildContent", new RenderFragment(spanBuilder =>
                    {
                        spanBuilder.OpenElement(85, "span");
                        spanBuilder.AddAttribute(86, "style", "font-size: .8125rem;");
                        // The version is prefixed with "v", so Version 3 shows as "v3".
                        spanBuilder.AddContent(87, $"v{d.Version}");
                        spanBuilder.CloseElement();
                    }));
                    badgeBuilder.CloseComponent();
                }));
                columnsBuilder.CloseComponent();

                columnsBuilder.OpenComponent<CustomColumn<DrawingModel, int>>(88);
                columnsBuilder.AddAttribute(89, "Property", (Expression<Func<DrawingModel, int>>)(e => e.WorkOrderCount));
                columnsBuilder.AddAttribute(90, "Size", 2);
                columnsBuilder.AddAttribute(91, "Custom", new RenderFragment<DrawingModel>(d => badgeBuilder =>
                {
                    badgeBuilder.OpenComponent<StatusBadge>(92);
                    badgeBuilder.AddAttribute(93, "Colour", "indigo");
                    badgeBuilder.AddAttribute(94, "Title", "WorkOrderCount");
                    badgeBuilder.AddAttribute(95, "ChildContent", new RenderFragment(spanBuilder =>
                    {
                        spanBuilder.OpenElement(96, "span");
                        spanBuilder.AddAttribute(97, "style", "font-size: .8125rem;");
                        // Counts are shown with int.ToString, so 0 shows as "0" and is not left
                        // blank.
                        spanBuilder.AddContent(98, d.WorkOrderCount.ToString());
                        spanBuilder.CloseElement();
                    }));
                    badgeBuilder.CloseComponent();
                }));
                columnsBuilder.CloseComponent();

                columnsBuilder.OpenComponent<CustomColumn<DrawingModel, int>>(99);
                columnsBuilder.AddAttribute(100, "Property", (Expression<Func<DrawingModel, int>>)(e => e.PinCount));
                columnsBuilder.AddAttribute(101, "Size", 2);
                columnsBuilder.AddAttribute(102, "Custom", new RenderFragment<DrawingModel>(d => badgeBuilder =>
                {
                    badgeBuilder.OpenComponent<StatusBadge>(103);
                    badgeBuilder.AddAttribute(104, "Colour", "teal");
                    badgeBuilder.AddAttribute(105, "Title", "PinCount");
                    badgeBuilder.AddAttribute(106, "ChildContent", new RenderFragment(spanBuilder =>
                    {
                        spanBuilder.OpenElement(107, "span");
                        spanBuilder.AddAttribute(108, "style", "font-size: .8125rem;");
                        spanBuilder.AddContent(109, d.PinCount.ToString());
                        spanBuilder.CloseElement();
                    }));
                    badgeBuilder.CloseComponent();
                }));
                columnsBuilder.CloseComponent();

                columnsBuilder.OpenComponent<CustomColumn<DrawingModel, DateTimeOffset?>>(110);
                // The Created column is the widest, at size 4.
                columnsBuilder.AddAttribute(111, "Property", (Expression<Func<DrawingModel, DateTimeOffset?>>)(d => d.Created));
                columnsBuilder.AddAttribute(112, "Size", 4);
                columnsBuilder.AddAttribute(113, "Custom", new RenderFragment<DrawingModel>(drawingModel => cellBuilder =>
                {
                    // A null Created leaves the cell empty, with no placeholder text.
                    if (drawingModel.Created.HasValue)
                    {
                        // DateTimeOffset.DateTime gives the stored clock time with the offset
                        // dropped, not converted to local time or UTC. In the custom pattern, "/"
                        // is replaced by the current culture's date separator. The same text
                        // serves as both tooltip and cell content.
                        var created = drawingModel.Created.Value.DateTime.ToString("dd/MM/yyyy HH:mm");
                        cellBuilder.OpenElement(114, "span");
                        cellBuilder.AddAttribute(115, "title", created);
                        cellBuilder.AddContent(116, created);
                        cellBuilder.CloseElement();
                    }
                }));
                columnsBuilder.CloseComponent();

                columnsBuilder.OpenComponent<CustomColumn<DrawingModel, string>>(117);
                columnsBuilder.AddAttribute(118, "Property", (Expression<Func<DrawingModel, string>>)(t => t.BuildingName));
                columnsBuilder.AddAttribute(119, "Size", 3);
                // The next three columns take their headers from localised labels. Each cell
                // repeats its value as a Title tooltip.
                columnsBuilder.AddAttribute(120, "Name", T["BuildingNameFieldLabel|Building"].Value);
                columnsBuilder.AddAttribute(121, "Custom", new RenderFragment<DrawingModel>(drawingModel => cellBuilder =>
                {
                    cellBuilder.OpenElement(122, "span");
                    cellBuilder.AddAttribute(123, "Title", drawingModel.BuildingName);
                    cellBuilder.AddContent(124, drawingModel.BuildingName);
                    cellBuilder.CloseElement();
                }));
                columnsBuilder.CloseComponent();

                columnsBuilder.OpenComponent<CustomColumn<DrawingModel, string>>(125);
                columnsBuilder.AddAttribute(126, "Property", (Expression<Func<DrawingModel, string>>)(t => t.LevelDisplayName));
                columnsBuilder.AddAttribute(127, "Size", 3);
                columnsBuilder.AddAttribute(128, "Name", T["LevelDisplayNameFieldLabel|Level"].Value);
                columnsBuilder.AddAttribute(129, "Custom", new RenderFragment<DrawingModel>(drawingModel => cellBuilder =>
                {
                    cellBuilder.OpenElement(130, "span");
                    cellBuilder.AddAttribute(131, "Title", drawingModel.LevelDisplayName);
                    cellBuilder.AddContent(132, drawingModel.LevelDisplayName);
                    cellBuilder.CloseElement();
                }));
                columnsBuilder.CloseComponent();

                columnsBuilder.OpenComponent<CustomColumn<DrawingModel, string>>(133);
                columnsBuilder.AddAttribute(134, "Property", (Expression<Func<DrawingModel, string>>)(t => t.ProjectName));
                columnsBuilder.AddAttribute(135, "Size", 3);
                columnsBuilder.AddAttribute(136, "Name", T["ProjectNameFieldLabel|Project"].Value);
                columnsBuilder.AddAttribute(137, "Custom", new RenderFragment<DrawingModel>(drawingModel => cellBuilder =>
                {
                    cellBuilder.OpenElement(138, "span");
                    cellBuilder.AddAttribute(139, "Title", drawingModel.ProjectName);
                    cellBuilder.AddContent(140, drawingModel.ProjectName);
                    cellBuilder.CloseElement();
                }));
                columnsBuilder.CloseComponent();
            }));
            // Shown by the grid when the query returns no rows. It is a single td set to span the
            // full row width.
            builder.AddAttribute(141, "NoRows", new RenderFragment(noRowsBuilder =>
            {
                noRowsBuilder.OpenElement(142, "td");
                noRowsBuilder.AddAttribute(143, "class", "d-inline-block col-12");
                noRowsBuilder.AddContent(144, T["Global_NoDataFoundMessage|No Data Found"].Value);
                noRowsBuilder.CloseElement();
            }));
            // Replaces the placeholder from the field initializer with the rendered grid. That
            // grid is the instance later handed to the dropdown filters when the filter fragment
            // renders.
            builder.AddComponentReferenceCapture(145, value => queryGrid = (QueryGrid<DrawingModel>)value);
            builder.CloseComponent();

            builder.CloseElement();
        }

        /// <summary>
        /// The viewer receives the drawing's StringId together with its building, level and project
        /// ids, with CreateWorkOrder set to true. Back navigation is routed to OnHideImageViewer
        /// through UseCallbackBack and OnBackEvent. The fragment is assigned before the flag, and
        /// both assignments run synchronously in the handler, so the next render sees them
        /// together.
        /// </summary>
        public void OnCreatePinningWorkOrder(DrawingModel drawing)
        {
            pinEditorRenderFragment = builder =>
            {
                builder.OpenComponent<MobImageViewer>(0);
                builder.AddAttribute(1, "DrawingId", drawing.StringId);
                builder.AddAttribute(2, "BuildingId", drawing.BuildingId);
                builder.AddAttribute(3, "LevelId", drawing.LevelId);
                builder.AddAttribute(4, "ProjectId", drawing.ProjectId);
                builder.AddAttribute(5, "CreateWorkOrder", true);
                builder.AddAttribute(6, "UseCallbackBack", true);
                builder.AddAttribute(7, "OnBackEvent", EventCallback.Factory.Create(this, () => OnHideImageViewer()));
                builder.AddComponentReferenceCapture(8, value => mobImageViewer = (MobImageViewer)value);
                builder.CloseComponent();
            };

            showImageViewer = true;
        }

        /// <summary>
        /// This differs from OnCreatePinningWorkOrder only in passing CreateWorkOrder as false.
        /// Only a count of exactly 0 is redirected to the create path. For example, WorkOrderCount
        /// 0 opens the viewer in create mode, and 4 opens it with CreateWorkOrder false.
        /// </summary>
        public void OnLoadAllPinningWorkOrder(DrawingModel drawing)
        {

            if (drawing.WorkOrderCount == 0)
            {
                OnCreatePinningWorkOrder(drawing);
                return;
            }

            pinEditorRenderFragment = builder =>
            {

                builder.OpenComponent<MobImageViewer>(0);
                builder.AddAttribute(1, "DrawingId", drawing.StringId);
                builder.AddAttribute(2, "BuildingId", drawing.BuildingId);
                builder.AddAttribute(3, "LevelId", drawing.LevelId);
                builder.AddAttribute(4, "ProjectId", drawing.ProjectId);
                builder.AddAttribute(5, "CreateWorkOrder", false);
                builder.AddAttribute(6, "UseCallbackBack", true);
                builder.AddAttribute(7, "OnBackEvent", EventCallback.Factory.Create(this, () => OnHideImageViewer()));
                builder.AddComponentReferenceCapture(8, value => mobImageViewer = (MobImageViewer)value);
                builder.CloseComponent();
            };

            showImageViewer = true;
        }

        /// <summary>
        /// Clearing the flag makes the next render rebuild the grid. The stored
        /// pinEditorRenderFragment is kept, but it is not rendered until another row action
        /// replaces it. The field is then given a new MobImageViewer instance that is never placed
        /// in the render tree.
        /// </summary>
        public void OnHideImageViewer()
        {
            showImageViewer = false;
            mobImageViewer = new MobImageViewer();
        }

        /// <summary>
        /// Because the method is async void, the ResetFilters callback returns without waiting for
        /// the refresh to finish. It depends on projectsFilter having been captured by an earlier
        /// render of the filter area.
        /// </summary>
        private async void OnFilterReset()
        {
            await projectsFilter.Refresh();
        }
    }
}
