/*
 * Edits one building in a modal form. On the first parameter set it loads the building by Id, or
 * starts a new one with a fresh GUID when none comes back. It also loads the area and project pick
 * lists, the status names and the building's level rows, then binds everything to an EditContext
 * that it hands to the modal instance. The form is built by hand as four tabs. The level and
 * pinning-project tabs fetch their lists only when selected, and collect pending assign and
 * unassign lists from dual list boxes. Saving validates, posts each level row, then posts the
 * building with those pending lists and force-closes the modal.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using System.Linq.Expressions;
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Web;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.AspNetCore.Components.WebAssembly.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.JSInterop;
using ServiceStack;
using Velvobex.Portal.ServiceModel.Infrastructure;
using Velvobex.Portal.ServiceModel.Domain.Location.Models;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.Blazor.Shared.Components.Displays;
using Velvobex.Portal.Blazor.Shared.Components.Inputs;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Shared.Components.Administration;
using Velvobex.Portal.Blazor.Shared.Components.Grids;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Extensions;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Domain.Location.Commands;
using Velvobex.Portal.ServiceModel.Domain.Projects.Models;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Models;
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Commands;
using Velvobex.Portal.ServiceModel.Domain.Projects.Queries;
using Velvobex.Portal.ServiceModel.Domain.Location.Queries;
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Queries;
using Velvobex.Portal.ServiceModel.Types;
using GetProjectById = Velvobex.Portal.ServiceModel.Domain.Projects.Queries.GetProjectById;
using GetProjects = Velvobex.Portal.ServiceModel.Domain.Projects.Queries.GetProjects;

namespace Velvobex.Portal.Blazor.Modals.Administration.Settings;
/// <summary>
/// Modal component for a BuildingModel. All markup is produced in BuildRenderTree and its Render*
/// helpers rather than in Razor markup.
/// </summary>
[ModelModal(typeof(BuildingModel))]
[ModalAttribute("Building", Velvobex.Portal.Blazor.Shared.Components.Modal.ModalSize.Default)]
public class BuildingModal : VelvobexComponentBase
{
    /// <summary>
    /// Starts bound to an empty BuildingModel and is replaced by one over the loaded or new
    /// building in OnParametersSetAsync. DataAnnotations validation in HandleValidSubmit runs
    /// against whichever instance is current.
    /// </summary>
    private EditContext _editContext;
    /// <summary>
    /// Names of the BuildingStatus enum except None, shown as the items of the status select.
    /// </summary>
    private List<string> _buildingStatusList { get; set; }

    /// <summary>
    /// Null until loaded. RenderBody draws the form only once this is set, and every field input
    /// writes straight into it.
    /// </summary>
    private BuildingModel _buildingModel;
    /// <summary>
    /// Area pick list whose index 0 is a placeholder entry added by LoadAreas.
    /// </summary>
    private QueryList<AreaModel> _areaList;
    /// <summary>
    /// Currently selected area. When it is the placeholder, its Id is unset, so the save sends a
    /// null AreaId.
    /// </summary>
    private AreaModel? _areaModel;
    /// <summary>
    /// Project pick list whose index 0 is a placeholder entry added by LoadProjects.
    /// </summary>
    private QueryList<ProjectModel> _projectList;
    private ProjectModel _projectModel;

    /// <summary>
    /// Working lists bound to the level dual list box. They stay null until the level tab is first
    /// selected, and are filled only that first time, so moves made in the box survive reselecting
    /// the tab.
    /// </summary>
    public List<LevelModel> unassignedLevels;
    public List<LevelModel> assignedLevels;
    /// <summary>
    /// Server snapshot of assigned and unassigned levels. It is refreshed on every selection of the
    /// level tab and passed to the dual list box as its current lists.
    /// </summary>
    public List<LevelModel> baseUnassignedLevels = new List<LevelModel>();
    public List<LevelModel> baseAssignedLevels = new List<LevelModel>();
    /// <summary>
    /// Pending changes reported by the level dual list box. Both are sent with the building on
    /// save, and levelsToAssign is also passed to GetLevelBuildings.
    /// </summary>
    public List<LevelModel> levelsToAssign = new List<LevelModel>();
    public List<LevelModel> levelsToUnassign = new List<LevelModel>();
    /// <summary>
    /// Working lists for the pinning-project dual list box. They follow the same rule as the level
    /// lists: null until the project tab is first selected, then kept.
    /// </summary>
    public List<ProjectModel> unassignedProjects;
    public List<ProjectModel> assignedProjects;
    /// <summary>
    /// Server snapshot of pinned and unpinned projects, refreshed on every selection of the project
    /// tab.
    /// </summary>
    public List<ProjectModel> baseUnassignedProjects = new List<ProjectModel>();
    public List<ProjectModel> baseAssignedProjects = new List<ProjectModel>();
    /// <summary>
    /// Pending pin and unpin changes from the project dual list box, sent with the building on
    /// save.
    /// </summary>
    public List<ProjectModel> projectsToAssign = new List<ProjectModel>();
    public List<ProjectModel> projectsToUnassign = new List<ProjectModel>();

    /// <summary>
    /// Starts as a standalone instance and is replaced by the rendered grid through the reference
    /// capture in RenderLevelDetailsTab. LoadLevelBuildings pushes rows into whichever instance is
    /// current.
    /// </summary>
    public QueryGrid<LevelBuildingsModel> levelDetailsGrid = new QueryGrid<LevelBuildingsModel>();


    /// <summary>
    /// Level rows for this building. Their area values are edited in place by the Level Details
    /// tab, and each row is posted by HandleValidSubmit.
    /// </summary>
    private QueryList<LevelBuildingsModel> _levelBuildingsQuery;

    private GetLevelBuildings levelBuildingsQuery = new GetLevelBuildings();

    /// <summary>
    /// Modal host. It receives the edit context and change flags, and is closed on save or close.
    /// </summary>
    [CascadingParameter]
    Shared.Components.Modal.ModalInstance _ModalInstance { get; set; }

    /// <summary>
    /// Building to load. When GetBuildingById returns no item, a new building is created instead.
    /// </summary>
    [Parameter]
    public string Id { get; set; }

    /// <summary>
    /// Set by the reference capture in RenderForm. HandleValidSubmit clears it before validating
    /// and fills it from a WebServiceException.
    /// </summary>
    private WebServiceValidator _webServiceValidator;
    private ElementReference _elem;


    /// <summary>
    /// Gives _editContext a value before any data exists. The building-bound context replaces it in
    /// OnParametersSetAsync.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        _editContext = new EditContext(new BuildingModel());
       

    }

    /// <summary>
    /// Loads all data under the spinner. The isFirstRender guard means later parameter sets do not
    /// refetch and overwrite what the user has edited.
    /// </summary>
    protected override async Task OnParametersSetAsync()
	{
        await base.OnParametersSetAsync();

        await ExecuteWithSpinner(async () =>
        {
            if (isFirstRender)
            {
                // The result's Item is null when no building matches Id, which selects the
                // new-building branch below.
                var buildingModel = await Client.GetAsync(new GetBuildingById()
                {
                    BuildingId = Id
                });

                _buildingModel = buildingModel.Item;

                // Both lists must be loaded before the branches below, because those branches fall
                // back to Results[0], the placeholder entry.
                await LoadAreas();
                await LoadProjects();
                LoadBuildingStatuses();


                if (_buildingModel is not null)
                {
                    // Loads the level rows only for an existing building. A new building gets an
                    // empty QueryList instead.
                    await LoadLevelBuildings();

                    // A null or all-zero GUID string means no project is set, so the placeholder
                    // at index 0 is selected. Otherwise the project is fetched by its Id.
                    if (_buildingModel.ProjectId != Guid.Empty.ToString() && _buildingModel.ProjectId != null)
                    {
                        var projectModel = await Client.GetAsync(new GetProjectById()
                        {
                            ProjectId = _buildingModel.ProjectId
                        });
                        _projectModel = projectModel.Item;
                    }
                    else
                    {
                        _projectModel = _projectList.Results[0];
                    }

                    // The same rule applies to the area: a null or all-zero GUID string selects
                    // the placeholder, and any other value fetches the area by Id.
                    if (_buildingModel.AreaId != Guid.Empty.ToString() && _buildingModel.AreaId != null)
                    {
                        var areaModel = await Client.GetAsync(new GetAreaById()
                        {
                            AreaId = _buildingModel.AreaId
                        });
                        _areaModel = areaModel.Item;
                    }
                    else
                    {
                        _areaModel = _areaList.Results[0];
                    }

                }
                else
                {
                    // New building with a client-generated Id. The same Id is later sent in
                    // CreateUpdateBuilding, and its level and project tab queries use it.
                    _buildingModel = new BuildingModel { Id = Guid.NewGuid().ToString(), IsNew = true };
                    _areaModel = _areaList.Results[0];
                    _projectModel = _projectList.Results[0];
                    _levelBuildingsQuery = new QueryList<LevelBuildingsModel>();
                }

                // Rebinds validation to the real model and gives the modal instance the same
                // context.
                _editContext = new EditContext(_buildingModel);
                _ModalInstance.SetEditContext(_editContext);

            }

        });
        
    }
    /// <summary>
    /// Runs on the Save button. It returns true only when validation passes and both posts
    /// complete; a validation failure or a WebServiceException returns false and leaves the modal
    /// open.
    /// </summary>
    protected async Task<bool> HandleValidSubmit()
    {
        _webServiceValidator.ClearErrors();

        // Checks the DataAnnotations rules on _buildingModel. Server-side errors arrive only
        // through the catch below.
        if (_editContext.Validate())
        {
            try
            {
                await ExecuteWithSpinner(async () =>
                {
                    // Each level row is upserted first, carrying the GEA, NIA and GIA values
                    // edited in the Level Details tab. Its ids are string GUIDs parsed here.
                    if (_levelBuildingsQuery is not null)
                    {
                        foreach (var levelBuilding in _levelBuildingsQuery.Results)
                        {
                            await Client.PostAsync(new CreateUpdateLevelBuilding
                            {
                                Id = levelBuilding.Id,
                                BuildingId = Guid.Parse(levelBuilding.BuildingId),
                                LevelId = Guid.Parse(levelBuilding.LevelId),
                                GEA = levelBuilding.GEA,
                                NIA = levelBuilding.NIA,
                                GIA = levelBuilding.GIA
                            });

                            // A level that already has a row is dropped from the pending
                            // assignments, so the building post below does not assign it again.
                            levelsToAssign.RemoveAll(l => l.Id == levelBuilding.LevelId);
                        }
                    }

                    // An empty UPRN is sent as null. Placeholder area and project selections have
                    // a null Id and are sent as null ids; a null DataGroupId is sent as null too.
                    await Client.PostAsync(new CreateUpdateBuilding
                    {
                        Id = _buildingModel.Id,
                        Code = _buildingModel.Code,
                        Name = _buildingModel.Name,
                        UPRN = _buildingModel.UPRN.IsNullOrEmpty() ? null : _buildingModel.UPRN,
                        Alias = _buildingModel.Alias,
                        Address = _buildingModel.Address,
                        Postcode = _buildingModel.Postcode,
                        ContactName = _buildingModel.ContactName,
                        ContactNumber = _buildingModel.ContactNumber,
                        GIA = _buildingModel.GIA,
                        NIA = _buildingModel.NIA,
                        Latitude = _buildingModel.Latitude,
                        Longitude = _buildingModel.Longitude,
                        AreaId = _areaModel.Id == null ? null : Guid.Parse(_areaModel.Id),
                        ProjectId = _projectModel.Id == null ? null : Guid.Parse(_projectModel.Id),
                        DataGroupId = _buildingModel.DataGroupId == null ? null : Guid.Parse(_buildingModel.DataGroupId),
                        BuildingStatus = _buildingModel.BuildingStatus,
                        LevelsToAssign = levelsToAssign,
                        LevelsToUnassign = levelsToUnassign,
                        ProjectsToAssign = projectsToAssign,
                        ProjectsToUnassign = projectsToUnassign
                    });
                });

                // Force-closes with an Ok result carrying false once both posts have completed.
                await _ModalInstance.ForceCloseAsync(ModalResult.Ok(false));

                return true;
            }
            catch (WebServiceException wEx)
            {
                // Shows the server's validation errors in the form and falls through to return
                // false.
                _webServiceValidator.DisplayErrors(wEx);
            }
        }
        return false;
     
    }

    /// <summary>
    /// Stores the choice, then reloads the list. RenderDetailsTab then swaps the selection for the
    /// matching instance in the new list by Id.
    /// </summary>
    private async Task OnSelectArea(AreaModel area)
    {
        _areaModel = area;
        await LoadAreas();
    }

	/// <summary>
	/// Fetches all areas and inserts a localized placeholder at index 0. That entry has no Id, and
	/// the other methods rely on it being first.
	/// </summary>
	private async Task LoadAreas()
    {
        _areaList = await Client.GetAsync<QueryList<AreaModel>>(new GetAreas());
        _areaList.Results.Insert(0, new AreaModel { Name = T["SelectArea|Select Area..."] });
    }

    /// <summary>
    /// Stores the chosen project and reloads the project list, mirroring OnSelectArea.
    /// </summary>
    private async Task OnSelectProject(ProjectModel project)
    {
        _projectModel = project;
        await LoadProjects();
    }

    /// <summary>
    /// Fetches all projects and inserts an Id-less placeholder at index 0, the fallback used for
    /// new buildings and unset projects.
    /// </summary>
    private async Task LoadProjects()
    {
        _projectList = await Client.GetAsync<QueryList<ProjectModel>>(new GetProjects());
        _projectList.Results.Insert(0, new ProjectModel { Name = T["SelectProject|Select Project..."] });
    }

    /// <summary>
    /// Copies only the Id of the chosen data group onto the building, which the save later parses
    /// as a GUID.
    /// </summary>
    private void OnDataGroupSelected(DataGroupModel dataGroup)
    {
        _buildingModel.DataGroupId = dataGroup.Id;
    }

    /// <summary>
    /// Takes every BuildingStatus name except None. Statuses are stored on the model as their name
    /// strings.
    /// </summary>
    private void LoadBuildingStatuses()
    {
        _buildingStatusList = Enum.GetNames(typeof(BuildingStatus)).Where(bs => bs != BuildingStatus.None.ToString()).ToList();
    }

    private void OnSelectBuildingStatus(string buildingStatus)
    {
        _buildingModel.BuildingStatus = buildingStatus;
    }

    /// <summary>
    /// Queries level rows for this building only, passing the pending level assignments. Only rows
    /// with a LevelCode are pushed to the grid.
    /// </summary>
    private async Task LoadLevelBuildings()
    {
        var levelBuildings = await Client.GetAsync(new GetLevelBuildings{ BuildingIds = new List<string>() { _buildingModel.Id }, LevelsToAssign = levelsToAssign });
        _levelBuildingsQuery = levelBuildings;

        if (_levelBuildingsQuery is not null) await levelDetailsGrid.UpdateDataSource(_levelBuildingsQuery.Results.Where(lb => lb.LevelCode is not null).ToList());
    }

    // Level assignment logic
    private async Task OnLevelTabSelected()
    {
        await ExecuteWithSpinner(async () =>
        {
            var getUnassignedLevels = await Client.GetAsync(new GetLevelsByBuilding { Assigned = false, BuildingId = _buildingModel.Id });
            var getAssignedLevels = await Client.GetAsync(new GetLevelsByBuilding { Assigned = true, BuildingId = _buildingModel.Id });

            if (unassignedLevels is null)
            {
                unassignedLevels = new List<LevelModel>();
                unassignedLevels.AddRange(getUnassignedLevels.Results);
            }

            if (assignedLevels is null)
            {
                assignedLevels = new List<LevelModel>();
                assignedLevels.AddRange(getAssignedLevels.Results);
            }

            baseAssignedLevels.Clear();
            baseAssignedLevels.AddRange(getAssignedLevels.Results);

            baseUnassignedLevels.Clear();
            baseUnassignedLevels.AddRange(getUnassignedLevels.Results);

            _ModalInstance.SetHasChanges();
        });
    }

    /// <summary>
    /// Replaces the pending assignments with the list the dual list box reports, re-renders this
    /// component and flags unsaved changes.
    /// </summary>
    private void OnLevelsAssigned(List<LevelModel> levels) { levelsToAssign = levels; StateHasChanged(); _ModalInstance.SetHasChanges(); }

    /// <summary>
    /// Replaces the pending unassignments with the box's list and flags unsaved changes.
    /// </summary>
    private void OnLevelsUnassigned(List<LevelModel> levels) { levelsToUnassign = levels; _ModalInstance.SetHasChanges(); }

    // Project pinning logic
    private async Task OnProjectTabSelected()
    {
        await ExecuteWithSpinner(async () =>
        {
            var getUnassignedProjects = await Client.GetAsync(new GetProjectsByBuilding { Assigned = false, BuildingId = _buildingModel.Id, Pinning = true});
            var getAssignedProjects = await Client.GetAsync(new GetProjectsByBuilding { Assigned = true, BuildingId = _buildingModel.Id, Pinning = true});

            if (unassignedProjects is null)
            {
                unassignedProjects = new List<ProjectModel>();
                unassignedProjects.AddRange(getUnassignedProjects.Results);
            }

            if (assignedProjects is null)
            {
                assignedProjects = new List<ProjectModel>();
                assignedProjects.AddRange(getAssignedProjects.Results);
            }

            baseAssignedProjects.Clear();
            baseAssignedProjects.AddRange(getAssignedProjects.Results);

            baseUnassignedProjects.Clear();
            baseUnassignedProjects.AddRange(getUnassignedProjects.Results);

            _ModalInstance.SetHasChanges();
        });
    }

    /// <summary>
    /// Replaces the pending pin and unpin lists from the project dual list box and flags unsaved
    /// changes.
    /// </summary>
    private void OnProjectsAssigned(List<ProjectModel> projects) { projectsToAssign = projects; _ModalInstance.SetHasChanges(); }

    private void OnProjectsUnassigned(List<ProjectModel> projects) { projectsToUnassign = projects; _ModalInstance.SetHasChanges(); }

    // Layout
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ModalComponent>(0);
        builder.AddAttribute(1, "Header", new RenderFragment(header =>
        {
            header.OpenElement(0, "h5");
            header.AddAttribute(1, "class", "modal-title");
            header.AddContent(2, T["BuildingLabel|Building"]);
            header.CloseElement();
        }));
        builder.AddAttribute(2, "Body", new RenderFragment(RenderBody));
        builder.AddAttribute(3, "Footer", new RenderFragment(RenderFooter));
        builder.CloseComponent();
    }

    /// <summary>
    /// The Block component is always rendered and captured into the inherited Block property. The
    /// form appears only once _buildingModel is set, that is, after loading.
    /// </summary>
    private void RenderBody(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Block>(0);
        builder.AddAttribute(1, "ShowOnLoad", false);
        builder.AddComponentReferenceCapture(2, value => Block = (Block)value);
        builder.CloseComponent();

        if (_buildingModel is not null)
        {
            builder.OpenComponent<EditForm>(3);
            builder.AddAttribute(4, "EditContext", _editContext);
            builder.AddAttribute(5, "ChildContent", new RenderFragment<EditContext>(context => new RenderFragment(RenderForm)));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// DataAnnotationsValidator enforces the model's attributes. WebServiceValidator is captured so
    /// HandleValidSubmit can clear and show server errors, and ValidationSummary lists the errors
    /// from both.
    /// </summary>
    private void RenderForm(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DataAnnotationsValidator>(0);
        builder.CloseComponent();

        builder.OpenComponent<WebServiceValidator>(1);
        builder.AddComponentReferenceCapture(2, value => _webServiceValidator = (WebServiceValidator)value);
        builder.CloseComponent();

        builder.OpenComponent<ValidationSummary>(3);
        builder.CloseComponent();

        builder.OpenComponent<TabContainer>(4);
        builder.AddAttribute(5, "Tabs", new RenderFragment(RenderTabs));
        builder.CloseComponent();
    }

    /// <summary>
    /// Four tabs. Only the level-assignment and pinning-project tabs have OnTabSelected handlers,
    /// so their lists load lazily on first view.
    /// </summary>
    private void RenderTabs(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Tab>(0);
        builder.AddAttribute(1, "Title", "Details");
        builder.AddAttribute(2, "Icon", "far fa-info");
        builder.AddAttribute(3, "ChildContent", new RenderFragment(RenderDetailsTab));
        builder.CloseComponent();

        builder.OpenComponent<Tab>(4);
        builder.AddAttribute(5, "Title", T["AssignedLevelsField|Assign Levels"]);
        builder.AddAttribute(6, "Icon", "far fa-layer-plus");
        builder.AddAttribute(7, "OnTabSelected", EventCallback.Factory.Create(this, OnLevelTabSelected));
        builder.AddAttribute(8, "ChildContent", new RenderFragment(RenderLevelAssignmentTab));
        builder.CloseComponent();

        builder.OpenComponent<Tab>(9);
        builder.AddAttribute(10, "Title", T["LevelDetails|Level Details"]);
        builder.AddAttribute(11, "Icon", "far fa-layer-group");
        builder.AddAttribute(12, "ChildContent", new RenderFragment(RenderLevelDetailsTab));
        builder.CloseComponent();

        builder.OpenComponent<Tab>(13);
        builder.AddAttribute(14, "Title", T["AssignedPinningProjectsField|Assign Pinning Projects"]);
        builder.AddAttribute(15, "Icon", "far fa-layer-plus");
        builder.AddAttribute(16, "OnTabSelected", EventCallback.Factory.Create(this, OnProjectTabSelected));
        builder.AddAttribute(17, "ChildContent", new RenderFragment(RenderProjectAssignmentTab));
        builder.CloseComponent();
    }

    /// <summary>
    /// Builds the Details tab as a form-group div holding the area/project row and the text,
    /// status, address, area and coordinate fields; the data group select follows after that div
    /// closes. Each helper call opens its own region, so its inner sequence numbers do not clash
    /// with the ones used here.
    /// </summary>
    private void RenderDetailsTab(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "form-group");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "row");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "col-md-6");
        builder.AddContent(6, ModelListModalLink<AreaModel>(T["AreaLabel|Area:"]));
        if (_areaList is not null)
        {
            // The selected item is swapped for the matching instance in the current list, so
            // DynamicSelect can find it by reference. If there is no match, for example a deleted
            // area, the current selection is kept, or the placeholder when there is none.
            _areaModel = _areaList.Results.FirstOrDefault(c => c.Id == _areaModel?.Id) ?? _areaModel;

            // Searchable select over the area list. Items with blank names never match a search,
            // and matching ignores case by upper-casing both sides.
            builder.OpenComponent<DynamicSelect<AreaModel>>(7);
            builder.AddAttribute(8, "FieldName", "AreaId");
            builder.AddAttribute(9, "SelectedItem", _areaModel);
            builder.AddAttribute(10, "Items", _areaList.Results);
            builder.AddAttribute(11, "OnSelectedItemChanged", EventCallback.Factory.Create<AreaModel>(this, OnSelectArea));
            builder.AddAttribute(12, "SearchFilter", new Func<AreaModel, string, bool>((a, search) => !string.IsNullOrWhiteSpace(a.Name) && a.Name.ToUpper().Contains(search.ToUpper())));
            builder.AddAttribute(13, "Item", new RenderFragment<AreaModel>(area => itemBuilder => itemBuilder.AddContent(0, area?.Name)));
            builder.CloseComponent();
        }
        // Validation message keyed to the selected area's Id. It is rendered even when the list
        // has not loaded yet.
        RenderValidationMessage(builder, 14, () => _areaModel.Id);
        builder.CloseElement();

        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "col");
        builder.AddContent(17, ModelListModalLink<ProjectModel>(T["ProjectLabel|Project:"]));
        if (_projectList is not null)
        {
            // The same re-resolution by Id is done for the project, with the same fallback when
            // there is no match.
            _projectModel = _projectList.Results.FirstOrDefault(c => c.Id == _projectModel?.Id) ?? _projectModel;

            // Project select with the same search and item rendering as the area select.
            builder.OpenComponent<DynamicSelect<ProjectModel>>(18);
            builder.AddAttribute(19, "FieldName", "ProjectId");
            builder.AddAttribute(20, "SelectedItem", _projectModel);
            builder.AddAttribute(21, "Items", _projectList.Results);
            builder.AddAttribute(22, "OnSelectedItemChanged", EventCallback.Factory.Create<ProjectModel>(this, OnSelectProject));
            builder.AddAttribute(23, "SearchFilter", new Func<ProjectModel, string, bool>((p, search) => !string.IsNullOrWhiteSpace(p.Name) && p.Name.ToUpper().Contains(search.ToUpper())));
            builder.AddAttribute(24, "Item", new RenderFragment<ProjectModel>(project => itemBuilder => itemBuilder.AddContent(0, project?.Name)));
            builder.CloseComponent();
        }
        RenderValidationMessage(builder, 25, () => _projectModel.Id);
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(26, "<hr>");

        builder.OpenElement(27, "div");
        builder.AddAttribute(28, "class", "row mb-1");
        builder.OpenElement(29, "div");
        builder.AddAttribute(30, "class", "col-md-8");
        RenderLabel(builder, 31, T["NameLabel|Name"]);
        // Name and Code are the two inputs that pass true, so their inputs carry the HTML required
        // attribute.
        RenderTextInput(builder, 32, _buildingModel.Name, value => _buildingModel.Name = value, () => _buildingModel.Name, true);
        RenderValidationMessage(builder, 33, () => _buildingModel.Name);
        builder.CloseElement();
        builder.OpenElement(34, "div");
        builder.AddAttribute(35, "class", "col-md-4");
        RenderLabel(builder, 36, T["CodeLabel|Code"]);
        RenderTextInput(builder, 37, _buildingModel.Code, value => _buildingModel.Code = value, () => _buildingModel.Code, true);
        RenderValidationMessage(builder, 38, () => _buildingModel.Code);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(39, "div");
        builder.AddAttribute(40, "class", "row");
        builder.OpenElement(41, "div");
        builder.AddAttribute(42, "class", "col-md-8");
        RenderLabel(builder, 43, T["Alias|Alias"]);
        RenderTextInput(builder, 44, _buildingModel.Alias, value => _buildingModel.Alias = value, () => _buildingModel.Alias, false);
        RenderValidationMessage(builder, 45, () => _buildingModel.Alias);
        builder.CloseElement();
        builder.OpenElement(46, "div");
        builder.AddAttribute(47, "class", "col-md-4");
        RenderLabel(builder, 48, T["UPRN|UPRN"]);
        RenderTextInput(builder, 49, _buildingModel.UPRN, value => _buildingModel.UPRN = value, () => _buildingModel.UPRN, false);
        RenderValidationMessage(builder, 50, () => _buildingModel.UPRN);
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(51, "<hr>");

        builder.OpenElement(52, "div");
        builder.AddAttribute(53, "class", "row");
        builder.OpenElement(54, "div");
        builder.AddAttribute(55, "class", "col-md-12");
        RenderLabel(builder, 56, T["BuildingStatusLabel|Building Status"]);
        // The status select is drawn only after LoadBuildingStatuses has run. DefaultText shows
        // when the building has no status yet.
        if (_buildingStatusList is not null)
        {
            builder.OpenComponent<DynamicSelect<string>>(57);
            builder.AddAttribute(58, "FieldName", "BuildingStatusId");
            builder.AddAttribute(59, "SelectedItem", _buildingModel.BuildingStatus);
            builder.AddAttribute(60, "Items", _buildingStatusList);
            builder.AddAttribute(61, "OnSelectedItemChanged", EventCallback.Factory.Create<string>(this, OnSelectBuildingStatus));
            builder.AddAttribute(62, "DefaultText", T["SelectBuildingStatus|Select Building Status..."]);
            builder.AddAttribute(63, "Item", new RenderFragment<string>(status => itemBuilder => itemBuilder.AddContent(0, status)));
            builder.CloseComponent();
        }
        RenderValidationMessage(builder, 64, () => _buildingModel.BuildingStatus);
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(65, "<hr>");

        builder.OpenElement(66, "div");
        builder.AddAttribute(67, "class", "row");
        builder.OpenElement(68, "div");
        builder.AddAttribute(69, "class", "col-md-12");
        RenderLabel(builder, 70, T["AddressLabel|Address"]);
        // Address uses a four-row text area instead of the single-line helper, wired to the model
        // directly.
        builder.OpenComponent<InputTextArea>(71);
        builder.AddAttribute(72, "type", "text");
        builder.AddAttribute(73, "rows", "4");
        builder.AddAttribute(74, "class", "form-control mb-3");
        builder.AddAttribute(75, "Value", _buildingModel.Address);
        builder.AddAttribute(76, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _buildingModel.Address = value));
        builder.AddAttribute(77, "ValueExpression", (Expression<Func<string>>)(() => _buildingModel.Address));
        builder.CloseComponent();
        RenderValidationMessage(builder, 78, () => _buildingModel.Address);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(79, "div");
        builder.AddAttribute(80, "class", "row");
        builder.OpenElement(81, "div");
        builder.AddAttribute(82, "class", "col-md-2");
        RenderLabel(builder, 83, T["PostCodeLabel|Postcode"]);
        RenderTextInput(builder, 84, _buildingModel.Postcode, value => _buildingModel.Postcode = value, () => _buildingModel.Postcode, false);
        RenderValidationMessage(builder, 85, () => _buildingModel.Postcode);
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(86, "<hr>");

        builder.OpenElement(87, "div");
        builder.AddAttribute(88, "class", "row");
        builder.OpenElement(89, "div");
        builder.AddAttribute(90, "class", "col");
        RenderLabel(builder, 91, T["ContactName|Contact Name"]);
        RenderTextInput(builder, 92, _buildingModel.ContactName, value => _buildingModel.ContactName = value, () => _buildingModel.ContactName, false);
        RenderValidationMessage(builder, 93, () => _buildingModel.ContactName);
        builder.CloseElement();
        builder.OpenElement(94, "div");
        builder.AddAttribute(95, "class", "col");
        RenderLabel(builder, 96, T["ContactNumber|Contact Number"]);
        RenderTextInput(builder, 97, _buildingModel.ContactNumber, value => _buildingModel.ContactNumber = value, () => _buildingModel.ContactNumber, false);
        RenderValidationMessage(builder, 98, () => _buildingModel.ContactNumber);
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(99, "<hr>");

        builder.OpenElement(100, "div");
        builder.AddAttribute(101, "class", "row");
        builder.OpenElement(102, "div");
        builder.AddAttribute(103, "class", "col");
        RenderLabel(builder, 104, T["GIA|GIA"]);
        // GIA, NIA, Longitude and Latitude all use the decimal input helper with its fixed
        // parsing-error text.
        RenderAreaInput(builder, 105, _buildingModel.GIA, value => _buildingModel.GIA = value, () => _buildingModel.GIA);
        RenderValidationMessage(builder, 106, () => _buildingModel.GIA);
        builder.CloseElement();
        builder.OpenElement(107, "div");
        builder.AddAttribute(108, "class", "col");
        RenderLabel(builder, 109, T["NIA|NIA"]);
        RenderAreaInput(builder, 110, _buildingModel.NIA, value => _buildingModel.NIA = value, () => _buildingModel.NIA);
        RenderValidationMessage(builder, 111, () => _buildingModel.NIA);
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(112, "<hr>");

        builder.OpenElement(113, "div");
        builder.AddAttribute(114, "class", "row");
        builder.OpenElement(115, "div");
        builder.AddAttribute(116, "class", "col");
        RenderLabel(builder, 117, T["LongitudeLabel|Longitude"]);
        RenderAreaInput(builder, 118, _buildingModel.Longitude, value => _buildingModel.Longitude = value, () => _buildingModel.Longitude);
        RenderValidationMessage(builder, 119, () => _buildingModel.Longitude);
        builder.CloseElement();
        builder.OpenElement(120, "div");
        builder.AddAttribute(121, "class", "col");
        RenderLabel(builder, 122, T["LatitudeLabel|Latitude"]);
        RenderAreaInput(builder, 123, _buildingModel.Latitude, value => _buildingModel.Latitude = value, () => _buildingModel.Latitude);
        RenderValidationMessage(builder, 124, () => _buildingModel.Latitude);
        builder.CloseElement();
        builder.CloseElement();

        // Closes the form-group div opened at the start of this method. The data group row below
        // sits outside it.
        builder.CloseElement();

        builder.AddMarkupContent(125, "<hr>");

        builder.OpenElement(126, "div");
        builder.AddAttribute(127, "class", "row");
        builder.OpenElement(128, "div");
        builder.AddAttribute(129, "class", "col-md-12");
        // Data group picker. It receives the current DataGroupId and reports the chosen group to
        // OnDataGroupSelected.
        builder.OpenComponent<DataGroupSelect>(130);
        builder.AddAttribute(131, "ValueChanged", EventCallback.Factory.Create<DataGroupModel>(this, OnDataGroupSelected));
        builder.AddAttribute(132, "Id", _buildingModel.DataGroupId);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Dual list box for levels. The base lists are the server state and the working lists hold the
    /// user's moves; items are matched by Id, shown and searched by DisplayName, and changes flow
    /// back through OnLevelsAssigned and OnLevelsUnassigned.
    /// </summary>
    private void RenderLevelAssignmentTab(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DualListbox<LevelModel>>(0);
        builder.AddAttribute(1, "CurrentAssignedList", baseAssignedLevels);
        builder.AddAttribute(2, "CurrentUnassignedList", baseUnassignedLevels);
        builder.AddAttribute(3, "IsInstance", new Func<LevelModel, LevelModel, bool>((m1, m2) => m1.Id == m2.Id));
        builder.AddAttribute(4, "ItemName", new Func<LevelModel, string>(i => i.DisplayName));
        builder.AddAttribute(5, "ItemId", new Func<LevelModel, string>(i => i.Id));
        builder.AddAttribute(6, "SearchFilter", new Func<LevelModel, string, bool>((i, t) => !string.IsNullOrWhiteSpace(i.DisplayName) && i.DisplayName.ToUpper().Contains(t.ToUpper())));
        builder.AddAttribute(7, "OnAssignedListUpdated", new Action<List<LevelModel>>(OnLevelsAssigned));
        builder.AddAttribute(8, "OnUnassignedListUpdated", new Action<List<LevelModel>>(OnLevelsUnassigned));
        builder.AddAttribute(9, "UnassignedList", unassignedLevels);
        builder.AddAttribute(10, "AssignedList", assignedLevels);
        builder.CloseComponent();
    }

    private void RenderLevelDetailsTab(RenderTreeBuilder builder)
    {
        // Rows come only from _levelBuildingsQuery, which is loaded for a saved building, so
        // levels assigned in this session appear only after saving.
        builder.AddMarkupContent(0, "<p class=\"text-warning\"><i class=\"far fa-exclamation-triangle\"></i> Building must be saved for newly assigned levels to show in this grid!</p>");

        builder.OpenComponent<QueryGrid<LevelBuildingsModel>>(1);
        // Same LevelCode filter as LoadLevelBuildings. ToList builds a new list over the same row
        // objects, so edits in the grid change the rows that HandleValidSubmit posts.
        builder.AddAttribute(2, "DataSource", _levelBuildingsQuery.Results.Where(lb => lb.LevelCode is not null).ToList());
        builder.AddAttribute(3, "PagerStyle", PagerStyle.Small);
        builder.AddAttribute(4, "CssStyle", "height: 400px;");
        builder.AddAttribute(5, "DefaultPageSize", 25);
        builder.AddAttribute(6, "DefaultGridView", true);
        builder.AddAttribute(7, "Header", new RenderFragment<HeaderContext<LevelBuildingsModel>>(h => headerBuilder => RenderLevelHeader(headerBuilder, h)));
        builder.AddAttribute(8, "NoRows", new RenderFragment(noRowsBuilder =>
        {
            noRowsBuilder.OpenElement(0, "td");
            noRowsBuilder.AddAttribute(1, "class", "d-inline-block col-12");
            noRowsBuilder.AddContent(2, T["Global_NoDataFoundMessage|No Data Found"]);
            noRowsBuilder.CloseElement();
        }));
        builder.AddAttribute(9, "Row", new RenderFragment<LevelBuildingsModel>(i => rowBuilder => RenderLevelRow(rowBuilder, i)));
        builder.AddAttribute(10, "CardHeader", new RenderFragment<HeaderContext<LevelBuildingsModel>>(h => headerBuilder => RenderLevelHeader(headerBuilder, h)));
        builder.AddAttribute(11, "Card", new RenderFragment<LevelBuildingsModel>(i => cardBuilder => RenderLevelCard(cardBuilder, i)));
        // Replaces the levelDetailsGrid field with the rendered grid so LoadLevelBuildings can
        // update its data source.
        builder.AddComponentReferenceCapture(12, value => levelDetailsGrid = (QueryGrid<LevelBuildingsModel>)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Header row for the level grid. Each column appends the class that the header context gives
    /// for that column name.
    /// </summary>
    private static void RenderLevelHeader(RenderTreeBuilder builder, HeaderContext<LevelBuildingsModel> h)
    {
        builder.OpenElement(0, "tr");
        builder.OpenElement(1, "th");
        builder.AddAttribute(2, "class", "cw-5 " + h["Code"].Class);
        builder.AddContent(3, "Code");
        builder.CloseElement();
        builder.OpenElement(4, "th");
        builder.AddAttribute(5, "class", "cw-2 " + h["GEA"].Class);
        builder.AddContent(6, "GEA");
        builder.CloseElement();
        builder.OpenElement(7, "th");
        builder.AddAttribute(8, "class", "cw-2 " + h["NIA"].Class);
        builder.AddContent(9, "NIA");
        builder.CloseElement();
        builder.OpenElement(10, "th");
        builder.AddAttribute(11, "class", "cw-2 " + h["GIA"].Class);
        builder.AddContent(12, "GIA");
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// A null row still renders an empty tr. Otherwise it shows the code and three non-negative
    /// decimal inputs that write straight into the row object.
    /// </summary>
    private void RenderLevelRow(RenderTreeBuilder builder, LevelBuildingsModel i)
    {
        builder.OpenElement(0, "tr");
        if (i is not null)
        {
            builder.OpenElement(1, "td");
            builder.AddAttribute(2, "class", "cw-5");
            builder.AddContent(3, i.LevelCode);
            builder.CloseElement();

            builder.OpenElement(4, "td");
            builder.AddAttribute(5, "class", "cw-2");
            RenderLevelAreaInput(builder, 6, i.GEA, value => i.GEA = value, () => i.GEA);
            builder.CloseElement();

            builder.OpenElement(7, "td");
            builder.AddAttribute(8, "class", "cw-2");
            RenderLevelAreaInput(builder, 9, i.NIA, value => i.NIA = value, () => i.NIA);
            builder.CloseElement();

            builder.OpenElement(10, "td");
            builder.AddAttribute(11, "class", "cw-2");
            RenderLevelAreaInput(builder, 12, i.GIA, value => i.GIA = value, () => i.GIA);
            builder.CloseElement();
        }
        builder.CloseElement();
    }

    /// <summary>
    /// Card layout of the same row. The title comes from the nested Level's Code, so the heading is
    /// empty when Level is null.
    /// </summary>
    private void RenderLevelCard(RenderTreeBuilder builder, LevelBuildingsModel i)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "col-sm-12 col-md-6 col-lg-6 col-xl-3");
        builder.AddAttribute(2, "style", "margin-bottom:10px; margin-top:10px;");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "card card-body cursor-pointer");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "d-flex row");
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "col-10");
        builder.OpenElement(9, "h6");
        builder.AddAttribute(10, "class", "text-truncate");
        builder.AddAttribute(11, "title", i.Level?.Code);
        builder.AddContent(12, i.Level?.Code);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(13, "<hr>");
        RenderLevelAreaInput(builder, 14, i.GEA, value => i.GEA = value, () => i.GEA);
        RenderLevelAreaInput(builder, 15, i.NIA, value => i.NIA = value, () => i.NIA);
        RenderLevelAreaInput(builder, 16, i.GIA, value => i.GIA = value, () => i.GIA);
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Dual list box for pinning projects, set up like the level box but matched by Id and named
    /// and searched by Name.
    /// </summary>
    private void RenderProjectAssignmentTab(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DualListbox<ProjectModel>>(0);
        builder.AddAttribute(1, "CurrentAssignedList", baseAssignedProjects);
        builder.AddAttribute(2, "CurrentUnassignedList", baseUnassignedProjects);
        builder.AddAttribute(3, "IsInstance", new Func<ProjectModel, ProjectModel, bool>((m1, m2) => m1.Id == m2.Id));
        builder.AddAttribute(4, "ItemName", new Func<ProjectModel, string>(i => i.Name));
        builder.AddAttribute(5, "ItemId", new Func<ProjectModel, string>(i => i.Id));
        builder.AddAttribute(6, "SearchFilter", new Func<ProjectModel, string, bool>((i, t) => !string.IsNullOrWhiteSpace(i.Name) && i.Name.ToUpper().Contains(t.ToUpper())));
        builder.AddAttribute(7, "OnAssignedListUpdated", new Action<List<ProjectModel>>(OnProjectsAssigned));
        builder.AddAttribute(8, "OnUnassignedListUpdated", new Action<List<ProjectModel>>(OnProjectsUnassigned));
        builder.AddAttribute(9, "UnassignedList", unassignedProjects);
        builder.AddAttribute(10, "AssignedList", assignedProjects);
        builder.CloseComponent();
    }

    /// <summary>
    /// Save calls HandleValidSubmit directly from onclick. Close calls CloseAsync rather than the
    /// forced close used after a successful save.
    /// </summary>
    private void RenderFooter(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "type", "submit");
        builder.AddAttribute(2, "class", "btn btn-success text-white");
        builder.AddAttribute(3, "onclick", new Func<Task<bool>>(HandleValidSubmit));
        builder.AddContent(4, T["Global_Save|Save"]);
        builder.CloseElement();

        builder.OpenElement(5, "button");
        builder.AddAttribute(6, "type", "button");
        builder.AddAttribute(7, "class", "btn btn-danger text-white");
        builder.AddAttribute(8, "onclick", new Func<Task>(() => _ModalInstance.CloseAsync()));
        builder.AddContent(9, T["Global_Close|Close"]);
        builder.CloseElement();
    }

    /// <summary>
    /// Label with a colon appended. The region scopes sequences 0 to 2 so the caller's single
    /// sequence number covers the whole label.
    /// </summary>
    private static void RenderLabel(RenderTreeBuilder builder, int sequence, string text)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "label");
        builder.AddContent(1, text);
        builder.AddContent(2, ":");
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Text input bound through ValueChanged and ValueExpression so the EditContext tracks the
    /// field. The required attribute is added only when required is true.
    /// </summary>
    private void RenderTextInput(RenderTreeBuilder builder, int sequence, string value, Action<string> setter, Expression<Func<string>> expression, bool required)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<InputText>(0);
        builder.AddAttribute(1, "type", "text");
        builder.AddAttribute(2, "class", "form-control");
        if (required)
        {
            builder.AddAttribute(3, "required", true);
        }
        builder.AddAttribute(4, "Value", value);
        builder.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create(this, setter));
        builder.AddAttribute(6, "ValueExpression", expression);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Nullable decimal input for building-level figures. ParsingErrorMessage replaces the default
    /// message when the typed text cannot be parsed.
    /// </summary>
    private void RenderAreaInput(RenderTreeBuilder builder, int sequence, decimal? value, Action<decimal?> setter, Expression<Func<decimal?>> expression)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<InputNumber<decimal?>>(0);
        builder.AddAttribute(1, "type", "number");
        builder.AddAttribute(2, "class", "form-control");
        builder.AddAttribute(3, "ParsingErrorMessage", "Number out of range. Must be below 2,147,483,647");
        builder.AddAttribute(4, "Value", value);
        builder.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create(this, setter));
        builder.AddAttribute(6, "ValueExpression", expression);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Nullable decimal input for level rows, with an HTML min of 0 and the default parsing
    /// message.
    /// </summary>
    private void RenderLevelAreaInput(RenderTreeBuilder builder, int sequence, decimal? value, Action<decimal?> setter, Expression<Func<decimal?>> expression)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<InputNumber<decimal?>>(0);
        builder.AddAttribute(1, "type", "number");
        builder.AddAttribute(2, "min", "0");
        builder.AddAttribute(3, "class", "form-control");
        builder.AddAttribute(4, "Value", value);
        builder.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create(this, setter));
        builder.AddAttribute(6, "ValueExpression", expression);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Validation message for any field expression, wrapped in a region so each call needs only one
    /// sequence number from the caller.
    /// </summary>
    private static void RenderValidationMessage<TValue>(RenderTreeBuilder builder, int sequence, Expression<Func<TValue>> expression)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<ValidationMessage<TValue>>(0);
        builder.AddAttribute(1, "For", expression);
        builder.CloseComponent();
        builder.CloseRegion();
    }
}
