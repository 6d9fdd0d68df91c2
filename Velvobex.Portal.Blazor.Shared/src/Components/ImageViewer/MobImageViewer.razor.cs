/*
 * Shows a drawing as a pannable, zoomable SkiaSharp canvas and lets the user place, drag, edit and
 * delete pins that are grouped into layers, with each layer bound to a work order. Service queries
 * are sent through Client in a cascade: project, then building, then level, then drawing.
 * OnDrawingSelected passes the drawing bytes to LoadImage, which records them into a picture.
 * OnPaintSurface redraws that picture and every visible pin whenever Invalidate is called, and it
 * stores the screen-to-image matrix that the mouse handlers invert. LayerCollection is the shared
 * state that loading, creating, editing and saving all read and write. In anchoring mode the same
 * canvas instead records up to two anchor points and saves them as the drawing's metadata.
 */
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using SkiaSharp;
using SkiaSharp.Views.Blazor;
using Newtonsoft.Json;
using SkiaSharp.Extended.Svg;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml;
using Velvobex.Portal.ServiceModel.Infrastructure;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Domain.Pinning.Models;
using Velvobex.Portal.ServiceModel.Domain.Pinning.Queries;
using Velvobex.Portal.ServiceModel.Domain.Projects.Models;
using Velvobex.Portal.ServiceModel.Domain.Projects.Queries;
using GetProjects = Velvobex.Portal.ServiceModel.Domain.Projects.Queries.GetProjects;
using ProjectModel = Velvobex.Portal.ServiceModel.Domain.Projects.Models.ProjectModel;
using Velvobex.Portal.ServiceModel.Domain.Location.Models;
using Velvobex.Portal.ServiceModel.Domain.Location.Queries;
using Velvobex.Portal.ServiceModel.Domain.DocumentStorage.Models;
using Velvobex.Portal.ServiceModel.Domain.DocumentStorage.Queries;
using Velvobex.Portal.ServiceModel.Domain.DocumentStorage.Commands;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Domain.Navigation.Queries;
using Velvobex.Portal.ServiceModel.Domain.Icon.Queries;
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Queries;
using Velvobex.Portal.ServiceModel.Types.WorkOrder;
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Models;
using ServiceStack;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Commands;
using Velvobex.Portal.Blazor.Shared.Components.Modals;
using Velvobex.Portal.Blazor.Shared.Components.ImageViewer.Modals;
using Microsoft.AspNetCore.Components.Web;
using Velvobex.Portal.Blazor.Shared.Components.Notification.Interfaces;
using Velvobex.Portal.Blazor.Shared.Components.Displays;
using System.Xml.Linq;
using Velvobex.Portal.Blazor.Shared.Components.Notification.Services;

namespace Velvobex.Portal.Blazor.Shared.Components.ImageViewer;

public partial class MobImageViewer : VelvobexComponentBase
{
    [Inject] private IJSRuntime JSRuntime { get; set; }
    [Inject] private INotificationService NotificationService { get; set; }
    [Inject] private IContextMenuService ContextMenuService { get; set; }
    /// <summary>
    /// Every service query and command in this component is sent through this client.
    /// </summary>
    [Inject]
    [IgnoreDataMember]
    protected JsonHttpClient Client { get; set; }
    /// <summary>
    /// Loading overlay. All calls on it use the null-conditional operator, so while it is unset,
    /// Show and Hide do nothing.
    /// </summary>
    private Block block { get; set; }

    /// <summary>
    /// Set by OnMouseMove while the button is held. OnMouseUp reads it to tell a drag from a plain
    /// click, and only a plain click adds a pin. OnMouseUp's finally block clears it.
    /// </summary>
    private bool _mouseMoving = false;

    /// <summary>
    /// Both caches use the key "sprite-iconId" and are filled together by GetSvgForIcon. The scale
    /// cache holds the viewBox-derived divisor that OnPaintSurface applies when drawing that icon.
    /// </summary>
    private Dictionary<string, SKPicture> _iconCache = new();
    private Dictionary<string, float> _iconScaleCache = new();
    /// <summary>
    /// Search text read by ShowPinTemplate. When it is blank, every template passes the filter.
    /// </summary>
    private string _pinTemplateSearch;

    /// <summary>
    /// Reloaded for each chosen project. AddLayer and UpdateLayerAfterLoad take the first entry as
    /// a layer's default template when the layer has none.
    /// </summary>
    private List<PinTemplateModel> _pinTemplates = new List<PinTemplateModel>();
    private byte[] drawing { get; set; }
    private TabContainer _tabs;
    /// <summary>
    /// The selected ids form a cascade. Each On*Selected handler sets its own id and clears the ids
    /// and lists below it, so a lower selection never outlives a change above it.
    /// </summary>
    private string selectedProjectId { get; set; }
    private string selectedBuildingId { get; set; }
    private string selectedLevelId { get; set; }
    private string selectedDrawingId { get; set; }
    private List<ProjectModel> projects { get; set; }
    private List<BuildingModel> buildings { get; set; }
    private List<LevelModel> levels { get; set; }
    private List<DocumentModel> drawings { get; set; }
    private List<UserModel> users { get; set; }
    /// <summary>
    /// These start as empty lists, not null, so LoadWorkOrders still runs its query when nothing
    /// has been picked, and sends an empty user list.
    /// </summary>
    private List<UserModel> selectedUsers { get; set; } = new List<UserModel>();
    private List<WorkOrderModel> workOrders { get; set; }
    private List<WorkOrderModel> selectedWorkOrders { get; set; } = new List<WorkOrderModel>();
    /// <summary>
    /// The work orders whose layers are on the canvas. OnSave posts one update per entry, each
    /// containing only that work order's layers.
    /// </summary>
    private List<WorkOrderModel> loadedWorkOrders { get; set; } = new List<WorkOrderModel>();

    [Parameter(CaptureUnmatchedValues = true)]
    public IReadOnlyDictionary<string, object> AdditionalAttributes { get; set; }
    /// <summary>
    /// Caps how many points the current layer may hold when AddIcon runs. Anchoring mode forces it
    /// to 2.
    /// </summary>
    [Parameter] public int? PointLimit { get; set; }
    [Parameter] public bool HideMenu { get; set; }
    [Parameter] public bool SimpleMode { get; set; }
    [Parameter] public bool UseCallbackBack { get; set; }
    [Parameter] public EventCallback OnBackEvent { get; set; }
    [Parameter] public string LayerContent { get; set; }
    /// <summary>
    /// Either supplied by the parent or rebuilt here by anchoring, auto-select, LoadImage in simple
    /// mode, or OnResetFilters.
    /// </summary>
    [Parameter] public ImageLayerCollection LayerCollection { get; set; }

    [Parameter] public string BuildingId { get; set; }
    [Parameter] public string LevelId { get; set; }
    [Parameter] public string ProjectId { get; set; }
    [Parameter] public string DrawingId { get; set; }
    [Parameter] public bool CreateWorkOrder { get; set; }
    [Parameter] public bool AnchoringMode { get; set; }
    [Parameter] public bool UseCurrentDocument { get; set; }

    /// <summary>
    /// Holds one CSS class string per panel key. OnCollapseSection stores whatever string the
    /// collapse control reports, and the indexer adds any key that is missing.
    /// </summary>
    private Dictionary<string, string> collapseStates = new Dictionary<string, string>
    {
        {"DrawingExplorer","collapse show" },
        {"Tools","collapse show" },
        {"Layers","collapse show" },
        {"Drilldown","collapse show" },
        {"AnchoringTools","collapse show" },
        {"Menu","collapse show" },
    };

    private void OnCollapseSection(string collapseResponse, string key)
    {
        collapseStates[key] = collapseResponse;
    }

    /// <summary>
    /// Recorded picture of the current drawing. While it is null, OnPaintSurface paints only a
    /// white background and OnCreate refuses to run.
    /// </summary>
    private SKPicture _image;

    /// <summary>
    /// The first matrix is the canvas state after centring and fitting, before the user's zoom. The
    /// second adds Scale and the pan offsets, and the mouse handlers invert it to turn device
    /// pixels into point coordinates.
    /// </summary>
    private SKMatrix _canvasTranslateMatrix;
    private SKMatrix _canvasTransformationMatrix;
    private float _xGestureStart;
    private float _yGestureStart;
    private bool _mouseDown;
    /// <summary>
    /// Click position in image coordinates. SKPoint.Empty means no click is pending, which makes
    /// both AddIcon and OnMouseUp do nothing.
    /// </summary>
    private SKPoint _clickedPoint;
    /// <summary>
    /// The point that is highlighted, dragged by OnMouseMove and targeted by the context menu and
    /// the Delete key.
    /// </summary>
    private ImagePoint _selectedPoint;

    /// <summary>
    /// Icon size factor used when ScaleIcons is false. LoadImage resets it to twice IconScale.
    /// </summary>
    public float AlternateIconScale { get; set; } = 0.25f;
    public string Colour { get; set; } = "#000000";
    private Guid _id = Guid.NewGuid();
    private SKCanvasView _canvasView;

    /// <summary>
    /// Derived from the drawing's area in LoadImage. It sizes the crosshair stroke, the click hit
    /// radius and the anchor cross, so those stay in proportion to the drawing.
    /// </summary>
    private float baseScale = 0.5f;
    private float iconScale = 0.5f;

    private int canvasWidth;
    private int canvasHeight;

    /// <summary>
    /// Zoom factor applied after the fit-to-canvas scale. This setter, like the other view setters
    /// below, calls Invalidate so that any change repaints.
    /// </summary>
    public float Scale
    {
        get { return scale; }
        set
        {
            scale = value;
            Invalidate();
        }
    }

    private float scale = 0.8f;
    /// <summary>
    /// Pan offsets in device pixels, applied after zoom. OnMouseWheel, OnMouseMove and OnResetView
    /// change them through UpdateImageProperties.
    /// </summary>
    private float x;
    public float X
    {
        get { return x; }
        set
        {
            x = value;
            Invalidate();
        }
    }

    private float y;
    public float Y
    {
        get { return y; }
        set
        {
            y = value;
            Invalidate();
        }
    }

    public float IconScale
    {
        get { return iconScale; }
        set
        {
            iconScale = value;
            Invalidate();
        }
    }

    private bool scaleIcons = false;
    /// <summary>
    /// When true, pins are drawn at X/Y and sized by IconScale relative to each point's own Scale.
    /// When false, they are drawn at AlternateX/AlternateY with a leader line back to X/Y and a
    /// text label.
    /// </summary>
    public bool ScaleIcons
    {
        get { return scaleIcons; }
        set
        {
            scaleIcons = value;
            Invalidate();
        }
    }

    private bool fixedIconScale = false;
    /// <summary>
    /// When true, AddIcon gives new points a Scale of 1 rather than the zoom in effect when they
    /// are placed.
    /// </summary>
    public bool FixedIconScale
    {
        get { return fixedIconScale; }
        set
        {
            fixedIconScale = value;
            Invalidate();
        }
    }

    private bool showCrossHairs = true;
    private bool ShowCrossHairs
    {
        get { return showCrossHairs; }
        set
        {
            showCrossHairs = value;
            Invalidate();
        }
    }

    private int? layer;
    /// <summary>
    /// Reading goes through GetDefaultLayerIndex, so without an explicit choice this returns the
    /// first layer's number. Writing stores an explicit choice.
    /// </summary>
    public int Layer
    {
        get { return GetDefaultLayerIndex(); }
        set
        {
            layer = value;
            Invalidate();
        }
    }

    /// <summary>
    /// Only the auto-select branch of OnParametersSetAsync clears this, so that branch runs once
    /// per component instance.
    /// </summary>
    public bool _firstRender = true;

    /// <summary>
    /// Set by NavigateBackAsync so that the load-failure notification in OnParametersSetAsync is
    /// not shown while leaving the page.
    /// </summary>
    private bool NavigatingBack { get; set; } = false;
    private bool saving = false;
    private bool newPinningProject = false;
    private bool loadPinningProject = false;
    /// <summary>
    /// While true, OnMouseUp never adds a pin. Choosing a new or existing project sets it, and
    /// OnLoad and OnCreate clear it.
    /// </summary>
    private bool preview = false;
    private RenderFragment contextMenu;

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            // Runs only after the first render and passes this instance's _id to the script
            // function, so the call is made once per component.
            await JSRuntime.InvokeVoidAsync("PreventDefaultContextMenu", _id);
        }
        await base.OnAfterRenderAsync(firstRender);
    }

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();

        // Anchoring overrides the caller's display parameters: a simple single-layer view, scaled
        // icons and at most two points.
        if (_firstRender && AnchoringMode)
        {
            SimpleMode = true;
            HideMenu = true;
            ScaleIcons = true;
            PointLimit = 2;

            // The drawing's stored metadata is a JSON layer collection. A blank value means no
            // anchors exist yet, so a fresh collection with one layer is built.
            var response = await Client.GetAsync<ScalarResponse<string>>(new GetDrawingMetadata
            {
                DocumentId = DrawingId,
                UseCurrentDocument = UseCurrentDocument
            });

            if (!string.IsNullOrWhiteSpace(response.Value))
            {
                //Load Anchored Drawing Points
                LayerCollection = JsonConvert.DeserializeObject<ImageLayerCollection>(response.Value);
            }
            else
            {
                //Create Scale Point Settings
                LayerCollection = new ImageLayerCollection();
                // SimpleMode is already true here, so AddLayer only numbers and names the layer
                // and does not bind it to a work order.
                AddLayer();
            }

            // Fetches the drawing and calls LoadImage, which copies the bitmap size onto the
            // collection that was just set.
            await OnDrawingSelected(DrawingId);
        }

        //Auto-Select if Creation
        if (_firstRender && BuildingId != null && LevelId != null && ProjectId != null && DrawingId != null)
        {
            try
            {
                // Cleared before any awaits, so a parameter update that arrives while this branch
                // is still loading cannot start it a second time.
                _firstRender = false;
                newPinningProject = false;

                // canvasWidth and canvasHeight may still be 0 here. LoadImage, reached through
                // OnDrawingSelected, overwrites the collection's size with the real bitmap size.
                LayerCollection = new ImageLayerCollection(canvasWidth, canvasHeight);
                // These calls must stay in top-down order: each handler clears the selections
                // below it, so calling them in another order would wipe ids that were already set.
                await OnProjectSelected(ProjectId);
                await OnBuildingSelected(BuildingId);
                await OnLevelSelected(LevelId);
                await OnDrawingSelected(DrawingId);

                // Either creates one new pinning work order for this drawing, or loads every
                // user's work orders for it and shows all of their layers.
                if (CreateWorkOrder)
                {
                    //Create Work Order Instead of Loading
                    await OnCreate();
                }
                else
                {
                    //Load Work Orders Instead of Creating
                    await LoadUsersWithWorkOrders();
                    // Selects every returned user and then every one of their work orders. OnLoad
                    // returns void, so its fetches finish after this method has returned.
                    selectedUsers = users;

                    await LoadWorkOrders();
                    selectedWorkOrders = workOrders;
                    OnLoad();
                }
            }
            catch
            {
                //A 404 error has already been displayed by API
                if (!NavigatingBack)
                    NotificationService.ShowNotification(NotificationType.Error, "Error: Failed to load", 2500);

                // Closes both explorer modes after a failure. The fetched lists and the image are
                // left as they are.
                OnResetExplorer();
            }
        }
    }

    public void Invalidate()
    {
        // Does nothing until the canvas view reference has been assigned.
        _canvasView?.Invalidate();
    }

    private int GetDefaultLayerIndex()
    {
        // An explicit choice wins. Otherwise the first layer's number is cached: for example,
        // layers numbered 3 and 5 give 3 from then on, until OnResetFilters sets layer back to
        // null. An empty collection returns 0 and caches nothing.
        if (layer.HasValue) return layer.Value;

        if (LayerCollection != null)
        {
            layer = LayerCollection.Layers.FirstOrDefault()?.LayerNumber;
            return layer ?? 0;
        }

        return 0;
    }

    private async Task LoadProjects()
    {
        // Only projects flagged for pinning are requested.
        var response = await Client.GetAsync<QueryList<ProjectModel>>(new GetProjects { IsPinning = true });
        projects = response.Results;
        StateHasChanged();
    }

    private async Task OnProjectSelected(string id)
    {
        // Clears user and work-order picks, loads the project's buildings and pin templates, and
        // only then clears the levels, drawings and lower ids.
        selectedProjectId = id;
        selectedBuildingId = null;
        selectedUsers = new List<UserModel>();
        selectedWorkOrders = new List<WorkOrderModel>();
        await LoadBuildings();
        await LoadPinTemplates();
        levels = null;
        selectedLevelId = null;
        selectedDrawingId = null;
        drawings = null;
    }

    private async Task LoadBuildings()
    {
        // Without a project the existing buildings list is left untouched.
        if (selectedProjectId == null) return;

        var response = await Client.GetAsync<QueryList<BuildingModel>>(new GetBuildingsByProject { ProjectId = selectedProjectId, Assigned = true });
        buildings = response.Results;
        StateHasChanged();
    }

    private async Task OnBuildingSelected(string id)
    {
        selectedBuildingId = id;
        selectedLevelId = null;
        selectedUsers = new List<UserModel>();
        selectedWorkOrders = new List<WorkOrderModel>();
        await LoadLevels();
        drawings = null;
        selectedDrawingId = null;
    }

    private async Task LoadLevels()
    {
        if (selectedBuildingId == null) return;

        // Only levels assigned to the building are requested. Without a building, the method
        // returns early and the previous list is kept.
        var response = await Client.GetAsync<QueryList<LevelModel>>(new GetLevelsByBuilding { BuildingId = selectedBuildingId, Assigned = true });
        levels = response.Results;
        StateHasChanged();
    }

    private async Task OnLevelSelected(string id)
    {
        selectedLevelId = id;
        selectedDrawingId = null;
        selectedUsers = new List<UserModel>();
        selectedWorkOrders = new List<WorkOrderModel>();
        await LoadDrawings();
    }

    private async Task LoadDrawings()
    {
        // The query needs both the building and the level and returns anchored documents only, so
        // un-anchored drawings never appear for selection.
        if (selectedBuildingId == null || selectedLevelId == null) return;

        var response = await Client.GetAsync<QueryList<DocumentModel>>(new GetDocumentsByBuildingLevel
        {
            LevelId = selectedLevelId,
            BuildingId = selectedBuildingId,
            AnchoredOnly = true
        });

        drawings = response.Results;
        StateHasChanged();
    }

    private async Task OnDrawingSelected(string id)
    {
        // Replaces the drawing bytes and the picture. User and work-order picks are reset because
        // they belong to the previous drawing.
        block?.Show();
        selectedDrawingId = id;
        var response = await Client.GetAsync<ScalarResponse<byte[]>>(new GetDocument { DocumentId = selectedDrawingId });
        drawing = response.Value;
        selectedUsers = new List<UserModel>();
        selectedWorkOrders = new List<WorkOrderModel>();

        // In load mode, the users filter is refreshed for the new drawing. Create mode needs no
        // user list.
        if (loadPinningProject)
            await LoadUsersWithWorkOrders();

        LoadImage(drawing);
        block?.Hide();
        StateHasChanged();
    }

    private async Task LoadUsersWithWorkOrders()
    {
        // All four ids are required, and a missing one leaves users unchanged. DistinctBy keeps
        // the first record for each user Id, so a user with several work orders appears once.
        if (selectedBuildingId == null || selectedLevelId == null || selectedDrawingId == null || selectedProjectId == null) return;

        var response = await Client.GetAsync<QueryList<UserModel>>(new GetUsersWithPinningWorkOrders
        {
            LevelId = selectedLevelId,
            BuildingId = selectedBuildingId,
            ProjectId = selectedProjectId,
            DocumentId = selectedDrawingId
        });
        users = response.Results.DistinctBy(u => u.Id).ToList();
        StateHasChanged();
    }

    private async void OnUsersSelected(List<UserModel> users)
    {
        // Choosing users discards any work-order picks, because they may belong to users who are
        // no longer selected.
        selectedUsers = users;
        selectedWorkOrders = new List<WorkOrderModel>();
        await LoadWorkOrders();
    }

    private async Task LoadWorkOrders()
    {
        if (selectedUsers == null) return;

        var response = await Client.GetAsync<QueryList<WorkOrderModel>>(new GetPinningWorkOrdersByUsers
        {
            LevelId = selectedLevelId,
            BuildingId = selectedBuildingId,
            ProjectId = selectedProjectId,
            DocumentId = selectedDrawingId,
            Users = selectedUsers.Select(x => x.Id).ToList()
        });

        // Results are sorted by date logged, and ties are broken by contact name, so the list
        // order is stable for the picker.
        workOrders = response.Results;
        workOrders = workOrders.OrderBy(x => x.DateLogged).ThenBy(x => x.ContactName).ToList();
        StateHasChanged();
    }

    private void OnWorkOrderSelected(List<WorkOrderModel> workOrders)
    {
        selectedWorkOrders = workOrders;
    }

    private async void OnLoad()
    {
        block?.Show();
        // All current layers are discarded, and the canvas is rebuilt only from the selected work
        // orders' stored pinning data.
        LayerCollection.Layers.Clear();

        foreach (var workOrder in selectedWorkOrders)
        {
            try
            {
                var pinningResponse = await Client.GetAsync<ScalarResponse<string>>(new GetWorkOrderPinningData { Id = workOrder.Id });

                // Each work order's pinning data is its own JSON layer collection. A null result
                // or zero layers adds nothing for that work order.
                var imageLayerCollection = JsonConvert.DeserializeObject<ImageLayerCollection>(pinningResponse.Value);

                if (imageLayerCollection != null && imageLayerCollection.Layers.Count >= 1)
                {
                    foreach (var layer in imageLayerCollection.Layers)
                    {
                        // AddLayer renumbers each layer as the highest existing number plus one,
                        // so stored numbers are replaced. For example, two work orders each with
                        // one layer numbered 1 end up as layers 1 and 2.
                        AddLayer(layer, workOrder);
                    }
                }
            }
            catch
            {
                // A failure for one work order is reported by its number and the loop moves on, so
                // the other work orders still load.
                NotificationService.ShowNotification(NotificationType.Error, "Error: Failed to load Work Order: " + workOrder.WorkOrderNo, 2500);
            }
        }

        if (LayerCollection.Layers.Any())
        {
            // After loading, the first layer in list order becomes the current layer.
            SelectLayer(LayerCollection.Layers.FirstOrDefault().LayerNumber);
        }

        loadedWorkOrders.Clear();
        // From here loadedWorkOrders and selectedWorkOrders are the same list object, so a change
        // to one shows in the other until either is reassigned.
        loadedWorkOrders = selectedWorkOrders;
        preview = false;
        Invalidate();
        // Invalidate repaints only the canvas: the panel shows the loaded layers after a render.
        StateHasChanged();
        block?.Hide();
    }

    private async Task OnCreate()
    {
        try
        {
            // The overlay is hidden in the finally block, including on the early return when no
            // drawing is loaded.
            block?.Show();

            if (_image == null)
            {
                NotificationService.ShowNotification(NotificationType.Error, "A drawing must be selected before creating.", 2500);
                return;
            }

            // The service creates the PIN work order and returns its id, and a second call fetches
            // its details for display and layer binding.
            var createWorkOrderResponse = await Client.GetAsync<ScalarResponse<string>>(new CreatePinningWorkOrder
            {
                BuildingId = selectedBuildingId,
                LevelId = selectedLevelId,
                ProjectId = selectedProjectId ?? selectedProjectId,
                DocumentId = selectedDrawingId,
                Type = ServiceModel.Types.WorkOrder.WorkOrderType.PIN
            });

            var workOrderResponse = await Client.GetAsync<QuerySingleton<WorkOrderModel>>(new GetWorkOrderDetail(createWorkOrderResponse.Value));

            // The new work order becomes the only loaded one, so AddLayer binds the new layer to
            // it and OnSave posts only to it.
            loadedWorkOrders.Clear();
            loadedWorkOrders.Add(workOrderResponse.Item);

            AddLayer();
            preview = false;

            // Every layer, including any carried in by the caller, is rebound to the new work
            // order. Layers whose default template id is the empty Guid receive the first project
            // template without changing their points.
            foreach (var layer in LayerCollection.Layers)
            {
                UpdateLayerAfterLoad(layer.LayerNumber);
            }

            NotificationService.ShowNotification(NotificationType.Success, "Work Order: " + workOrderResponse.Item.WorkOrderNo + " Created", 2500);
            SelectLayer(LayerCollection.Layers.FirstOrDefault().LayerNumber);
            return;
        }

        catch (WebServiceException ex)
        {
            // Only service errors are caught here. Any other exception reaches the caller, such as
            // the catch in OnParametersSetAsync.
            NotificationService.ShowNotification(NotificationType.Error, ex.Message, 2500);
            return;
        }
        finally
        {
            block?.Hide();
        }
    }


    private async void OnSave()
    {
        try
        {

            block?.Show();

            foreach (var workOrder in loadedWorkOrders)
            {
                // Each work order receives a filtered copy that holds only its own layers, so one
                // work order never stores another's pins.
                await Client.PostAsync(new UpdatePinningData
                {
                    WorkOrderId = workOrder.Id,
                    ProjectId = selectedProjectId ?? ProjectId,
                    PinningData = GetImageLayerCollectionForWorkOrder(workOrder.Id)
                });
            }


            NotificationService.ShowNotification(NotificationType.Success, "Work Order(s) Saved", 2500);

            return;
        }

        catch (Exception ex)
        {
            // The first failed post stops the loop, so work orders later in the list are not
            // saved.
            NotificationService.ShowNotification(NotificationType.Error, ex.Message, 2500);
            return;
        }
        finally
        {
            block?.Hide();
        }
    }

    private async void OnSaveAnchorPoints()
    {
        try
        {
            // The whole layer collection is stored as the drawing's anchor metadata, which is the
            // same JSON that OnParametersSetAsync reads back in anchoring mode.
            await Client.PostAsync(new UpdateDrawingAnchor
            {
                DocumentId = selectedDrawingId,
                AnchorPoints = JsonConvert.SerializeObject(LayerCollection),
                UseCurrentDocument = UseCurrentDocument
            });

            NotificationService.ShowNotification(NotificationType.Success, "Anchor points have been successfully established. You will now be redirected to the previous page.", 3000);

            // Waits as long as the success message is shown before leaving the page.
            await Task.Delay(3000);
            await NavigateBackAsync();
        }
        catch
        {
            NotificationService.ShowNotification(NotificationType.Error, "Error: Failed to set anchor points", 2500);
        }
    }

    private async void OnClearPins()
    {
        // Empties the current layer's point list directly.
        LayerCollection.GetLayer(Layer).Points.Clear();
    }

    private string GetWorkOrderDisplay(WorkOrderModel model)
    {
        // For example, work order number 12 with contact "Ann" is shown as "12 Ann".
        return model.WorkOrderNo + " " + model.ContactName;
    }

    private async Task LoadPinTemplates()
    {
        if (selectedProjectId == null) return;

        // Only templates assigned to the selected project are requested. Without a project the
        // previous list is kept.
        var response = await Client.GetAsync<QueryList<PinTemplateModel>>(new GetPinTemplatesByProject
        {
            Assigned = true,
            ProjectId = selectedProjectId
        });
        _pinTemplates = response.Results;
        StateHasChanged();
    }

    public void LoadImage(byte[] image)
    {
        block?.Show();
        // The bitmap is recorded once into an SKPicture whose cull rectangle is the bitmap size.
        // OnPaintSurface reads that rectangle to fit and centre the drawing.
        SKBitmap imageBitmap = SKBitmap.Decode(image);

        var recorder = new SKPictureRecorder();
        SKCanvas recordingCanvas = recorder.BeginRecording(new SKRect(0, 0, imageBitmap.Width, imageBitmap.Height));

        canvasHeight = imageBitmap.Height;
        canvasWidth = imageBitmap.Width;

        recordingCanvas.DrawBitmap(imageBitmap, 0, 0);
        _image = recorder.EndRecording();
        Invalidate();

        // Icon size grows with the square root of the drawing's area compared with the reference
        // size. For example, a 4500 × 3000 drawing gives 0.5 × sqrt(13.5M / 54M) = 0.25, so
        // AlternateIconScale becomes 0.5.
        baseScale = GetScale(9000, 6000, 0.5f, imageBitmap.Width, imageBitmap.Height);
        IconScale = baseScale;
        AlternateIconScale = IconScale * 2;

        // An existing collection records the drawing size. In simple mode a missing collection is
        // created with a single layer so that clicks have a layer to land in.
        if (LayerCollection != null)
        {
            LayerCollection.CanvasHeight = canvasHeight;
            LayerCollection.CanvasWidth = canvasWidth;
        }

        //Auto Create Layer for Simple Mode
        if (SimpleMode && LayerCollection == null)
        {
            LayerCollection = new ImageLayerCollection(canvasWidth, canvasHeight);
            AddLayer();
        }
        block?.Hide();
    }


    public float GetScale(double refWidth, double refHeight, float refScale, double newWidth, double newHeight)
    {
        // Returns refScale × sqrt(newArea / refArea). For example, with a 300 × 300 reference and
        // scale 1, a 600 × 600 icon gives sqrt(4) = 2 and a 150 × 150 icon gives 0.5.
        var oldArea = refWidth * refHeight;
        var ratio = Math.Sqrt(newWidth * newHeight / oldArea);
        return Convert.ToSingle(refScale * ratio);
    }

    private async void OnNewProjectSelected()
    {
        // Entering new-project mode drops the loaded work orders, filters and image. preview stays
        // true until OnCreate, so clicks cannot add pins before a work order exists.
        loadedWorkOrders.Clear();
        OnResetFilters();
        newPinningProject = !newPinningProject;
        loadPinningProject = false;
        preview = true;
        await LoadProjects();
    }

    private async void OnLoadProjectSelected()
    {
        loadedWorkOrders.Clear();
        OnResetFilters();
        // Toggles load mode and turns new mode off, so the two explorer modes are never on
        // together. Clicks add no pins until OnLoad runs.
        loadPinningProject = !loadPinningProject;
        newPinningProject = false;
        preview = true;
        await LoadProjects();
    }

    private void OnSelectAllUsers()
    {
        // Passes a copy, so later changes to the selection do not alter the users list.
        OnUsersSelected(new List<UserModel>(users));
    }

    private void OnSelectAllWorkOrder()
    {
        // Also passes a copy, so later changes to selectedWorkOrders leave workOrders intact.
        OnWorkOrderSelected(new List<WorkOrderModel>(workOrders));
    }

    private void OnResetExplorer(bool resetImage = true)
    {
        // Only the mode flags are cleared.
        loadPinningProject = false;
        newPinningProject = false;
    }

    private void OnResetFilters(bool resetImage = true)
    {
        // Clears every level of the cascade, including users and work orders, so pickers start
        // again from the project list.
        selectedProjectId = null;
        projects = null;
        selectedLevelId = null;
        levels = null;
        selectedDrawingId = null;
        drawings = null;
        selectedBuildingId = null;
        buildings = null;
        selectedUsers = new List<UserModel>();
        users = null;
        selectedWorkOrders = new List<WorkOrderModel>();
        workOrders = null;

        // Also drops the picture and builds an empty collection using the last known canvas size.
        // Resetting layer to null lets GetDefaultLayerIndex pick the first layer of whatever is
        // loaded next.
        if (resetImage)
        {
            _image = null;
            Invalidate();
            LayerCollection = new ImageLayerCollection(canvasWidth, canvasHeight);
            layer = null;
        }

    }

    // Event handler for the PaintSurface event
    private async void OnPaintSurface(SKPaintSurfaceEventArgs e)
    {
        // Read first so that non-scaled icons can be divided by the device pixel ratio.
        double dpi = GetDpi();

        // Get the canvas from the event arguments
        SKCanvas canvas = e.Surface.Canvas;
        canvas.Clear(SKColors.White);

        // With no drawing loaded, the canvas stays plain white and no pins are drawn.
        if (_image == null) return;

        // Get the image information from the event arguments
        SKImageInfo info = e.Info;

        // Calculate the center of the canvas
        canvas.Translate(info.Width / 2, info.Height / 2);

        // Draw the image in the center of the canvas
        SKRect cullRect = _image.CullRect;
        // Landscape pictures are fitted by height and portrait or square ones by width. For
        // example, a 4500 × 3000 picture on a 1200 × 800 canvas gets 800 / 3000 ≈ 0.267.
        var canvasScale = cullRect.Width > cullRect.Height
                        ? info.Height / cullRect.Height
                        : info.Width / cullRect.Width;
        canvas.Scale(canvasScale);
        canvas.Translate(-cullRect.MidX, -cullRect.MidY);
        // Snapshot taken after fitting and centring but before the user's zoom.
        _canvasTranslateMatrix = canvas.TotalMatrix;
        canvas.Scale(Scale);
        _canvasTransformationMatrix = canvas.TotalMatrix;
        // X and Y are device pixels, so dividing by the total scale turns them into picture units.
        // For example, X = 100 with a total ScaleX of 0.5 moves the picture 200 units, which keeps
        // panning the same on screen at every zoom.
        var correctedXTranslation = X / canvas.TotalMatrix.ScaleX;
        var correctedYTranslation = Y / canvas.TotalMatrix.ScaleY;
        var pictureTranslation = SKMatrix.CreateTranslation(correctedXTranslation, correctedYTranslation);

        // Adding the same pan in device space keeps this matrix in line with the picture
        // translation. Its inverse then maps clicks into point coordinates with the pan removed.
        _canvasTransformationMatrix = _canvasTransformationMatrix.PostConcat(SKMatrix.CreateTranslation(X, Y));

        // Draw the image at the adjusted position
        canvas.DrawPicture(_image, ref pictureTranslation);

        // Only points from visible layers that are not soft-deleted are drawn, and soft-deleted
        // points inside those layers are skipped.
        foreach (var point in LayerCollection.Layers.Where(l => l.Visible && !l.Deleted.HasValue).SelectMany(l => l.Points.Where(x => !x.Deleted.HasValue)))
        {
            // With ScaleIcons, size is IconScale divided by the zoom at which the point was
            // placed. For example, 0.25 / 2 = 0.125 for a point added at Scale 2, so it keeps
            // roughly the on-screen size it had when placed.
            float pointScaleX = ScaleIcons ? IconScale / point.Scale : AlternateIconScale / (float)dpi;
            float pointScaleY = ScaleIcons ? IconScale / point.Scale : AlternateIconScale / (float)dpi;

            var svg = await GetSvgForIcon("solid", point.PinTemplate.Icon.Id, point.PinTemplate.Icon.Source);
            // GetSvgForIcon returns null when an icon cannot be loaded: that point is skipped and
            // the later points are still drawn, but for an anchor point, whose cross needs no icon.
            if (svg == null && !AnchoringMode) continue;
            // Dividing by the icon's viewBox factor evens out custom icons. For example, a 600 ×
            // 600 viewBox has factor 2 and is drawn at half size. Anchor points without an icon
            // use a factor of 1.
            var iconScale = svg == null ? 1 : _iconScaleCache["solid-" + point.PinTemplate.Icon.Id];
            SKRect iconRect = svg?.CullRect ?? default;

            pointScaleX /= iconScale;
            pointScaleY /= iconScale;

            // Half the drawn icon size in picture units. Subtracting it centres the icon on the
            // point instead of placing its corner there.
            float svgXAdjust = ScaleIcons ? iconRect.Width * pointScaleX / 2 : iconRect.Width * pointScaleX / 2;
            float svgYAdjust = ScaleIcons ? iconRect.Height * pointScaleY / 2 : iconRect.Height * pointScaleX / 2;

            // The position is the one the user sees: the real point when icons are scaled,
            // otherwise the displaced label position.
            float x = ScaleIcons ? point.X : point.AlternateX;
            float y = ScaleIcons ? point.Y : point.AlternateY;

            // Point coordinates are picture-local, so the picture's pan is added to move pins
            // together with the drawing.
            SKPoint shiftedImagePointFromCenter = new SKPoint(x + pictureTranslation.TransX, y + pictureTranslation.TransY);

            var translationMatrix = SKMatrix.CreateTranslation(shiftedImagePointFromCenter.X - svgXAdjust, shiftedImagePointFromCenter.Y - svgYAdjust);
            var scaleMatrix = SKMatrix.CreateScale(pointScaleX, pointScaleY);
            // Concat(T, S) applies S first, so the icon is scaled about its own origin and then
            // moved so that its centre sits on the point.
            var transformMatrix = SKMatrix.Concat(translationMatrix, scaleMatrix);

            // Create SKPaint to control how the SVG is drawn
            using SKPaint paint = new SKPaint();
            // If the string does not parse, colour keeps the default SKColor, whose channels are
            // all zero.
            SKColor.TryParse(point.Colour, out SKColor colour);


            //Highlighted Point
            if (_selectedPoint == point)
            {
                // Modulate multiplies the icon's pixels by the tint, so the selected pin turns
                // dark green and every other pin takes its own colour.
                paint.ColorFilter = SKColorFilter.CreateBlendMode(SKColors.DarkGreen, SKBlendMode.Modulate);
            }
            else
            {
                // Modify this paint to change the appearance of the SVG
                paint.ColorFilter = SKColorFilter.CreateBlendMode(colour, SKBlendMode.Modulate);
            }


            // Dashed, half-transparent red lines run from the selected icon's centre far past the
            // drawing in all four directions. Dividing the stroke width by Scale keeps its
            // on-screen thickness about the same at any zoom.
            if (_selectedPoint == point && ShowCrossHairs)
            {
                float dashLength = 40;

                using var crossHair = new SKPaint()
                {
                    Style = SKPaintStyle.Stroke,
                    Color = new SKColor(255, 0, 0, 127),
                    StrokeWidth = 25 * baseScale / Scale,
                    PathEffect = SKPathEffect.CreateDash(new[] { dashLength, dashLength }, dashLength / 2)
                };

                var YPoint = transformMatrix.TransY + svgYAdjust;
                var XPoint = transformMatrix.TransX + svgXAdjust;
                canvas.DrawLine(XPoint, YPoint, -100000, YPoint, crossHair);
                canvas.DrawLine(XPoint, YPoint, 200000, YPoint, crossHair);

                canvas.DrawLine(XPoint, YPoint, XPoint, 200000, crossHair);
                canvas.DrawLine(XPoint, YPoint, XPoint, -100000, crossHair);
            }

            if (!ScaleIcons)
            {
                // In the displaced layout, a green leader line joins the label position to the
                // real point, and its thickness follows AlternateIconScale.
                using var pointline = new SKPaint()
                {
                    Style = SKPaintStyle.Stroke,
                    Color = SKColors.Green,
                    StrokeCap = SKStrokeCap.Round,
                    StrokeWidth = 20 * AlternateIconScale,
                };

                canvas.DrawLine(point.AlternateX + pictureTranslation.TransX, point.AlternateY + pictureTranslation.TransY, point.X + pictureTranslation.TransX, point.Y + pictureTranslation.TransY, pointline);

                using var pointText = new SKPaint()
                {
                    Style = SKPaintStyle.Stroke,
                    Color = SKColors.Black,
                    StrokeWidth = 10 * AlternateIconScale,
                    TextSize = 100 * AlternateIconScale,
                    TextAlign = SKTextAlign.Center,
                };
                // The label is drawn to the left of the icon and below its centre, at 1.5
                // half-widths to the left and 1.7 half-heights down from the alternate position.
                canvas.DrawText(point.Text, point.AlternateX + pictureTranslation.TransX + (svgXAdjust * -1.5f), point.AlternateY + pictureTranslation.TransY + (svgYAdjust * 1.7f), pointText);
            }

            //Anchor Points
            if (AnchoringMode)
            {
                // The cross stroke gets thinner as the point's placement zoom grows, the same way
                // its arm length in AnchorPointLine does.
                using var anchorPointline = new SKPaint()
                {
                    Style = SKPaintStyle.Stroke,
                    Color = SKColors.Lime,
                    StrokeWidth = 50 * baseScale / point.Scale,
                };
                // In anchoring mode a lime cross is drawn instead of the icon, centred where the
                // icon would sit. It is drawn plainly: lime colour-dodged over a white or black
                // drawing leaves the drawing unchanged.
                canvas.DrawLine(transformMatrix.TransX + svgXAdjust - AnchorPointLine(point.Scale), transformMatrix.TransY + svgYAdjust, transformMatrix.TransX + svgXAdjust + AnchorPointLine(point.Scale), transformMatrix.TransY + svgYAdjust, anchorPointline);
                canvas.DrawLine(transformMatrix.TransX + svgXAdjust, transformMatrix.TransY + svgYAdjust - AnchorPointLine(point.Scale), transformMatrix.TransX + svgXAdjust, transformMatrix.TransY + svgYAdjust + AnchorPointLine(point.Scale), anchorPointline);
            }
            else
            {
                // Draw the SVG using the drawPath method with the custom SKPaint
                canvas.DrawPicture(svg, ref transformMatrix, paint);
            }
        }
    }

    private float AnchorPointLine(float pointScale)
    {
        // Returns the half-length of each cross arm: 500 × baseScale × e^(−0.15 × pointScale). For
        // example, baseScale 0.5 and pointScale 1 give 250 × 0.861 ≈ 215 units.
        var maxSize = 500 * baseScale;
        var decayRate = 0.15f;

        return (float)(maxSize * Math.Exp(-decayRate * pointScale));
    }

    private void ArrangePointsCircularAroundBounds(SKRect bounds, List<ImagePoint> imagePoints)
    {
        // Label positions are placed on a circle around the centre of the bounds, with a radius of
        // 1.2 × half the diagonal. For example, 300 × 400 bounds give a diagonal of 500 and a
        // radius of 300.
        System.Drawing.PointF center = new System.Drawing.PointF(bounds.Left + bounds.Width / 2, bounds.Top + bounds.Height / 2);

        // Step 2: Calculate radius
        float radius = (float)(Math.Sqrt(bounds.Width * bounds.Width + bounds.Height * bounds.Height) / 2 * 1.2);

        // Calculate even angular spacing based on the number of points
        double angularSpacing = 2 * Math.PI / imagePoints.Count;
        // Each point's angle is its own direction from the centre plus i × 2π / n, so with n = 4
        // the fourth point is turned 270° from its own direction. An empty list skips the loop.
        double angleOffset = 0; // No offset for even spacing

        for (int i = 0; i < imagePoints.Count; i++)
        {
            // Step 3: Calculate initial angle
            double initialAngle = Math.Atan2(imagePoints[i].Y - center.Y, imagePoints[i].X - center.X);

            // Step 4: Determine position
            imagePoints[i].AlternateX = (int)(center.X + radius * Math.Cos(initialAngle + angleOffset));
            imagePoints[i].AlternateY = (int)(center.Y + radius * Math.Sin(initialAngle + angleOffset));

            // Update offset for next point
            angleOffset += angularSpacing;
        }

        // The circular placement can leave leader lines crowded, so they are nudged apart
        // afterwards.
        AdjustPointsForOverlap(imagePoints, center, radius);
    }

    private void AdjustPointsForOverlap(List<ImagePoint> imagePoints, System.Drawing.PointF center, float radius)
    {
        // The number of passes is capped, so points that can never be separated cannot loop
        // forever.
        int maxAdjustments = 100; // Maximum number of adjustments
        int adjustmentCount = 0;
        bool overlapDetected;

        do
        {
            overlapDetected = false;

            for (int i = 0; i < imagePoints.Count; i++)
            {
                for (int j = i + 1; j < imagePoints.Count; j++)
                {
                    // Each pair whose leader-line midpoints are too close is turned apart: the
                    // first label by +10° and the second by −10°, each around its own real point.
                    // Any such pair forces another pass.
                    if (AreLinesTooClose(imagePoints[i], imagePoints[j]))
                    {
                        // Rotate the points slightly apart
                        RotatePointAroundTarget(imagePoints[i], 10 * (Math.PI / 180));
                        RotatePointAroundTarget(imagePoints[j], -10 * (Math.PI / 180));
                        overlapDetected = true;
                    }
                }
            }

            adjustmentCount++;
        } while (overlapDetected && adjustmentCount < maxAdjustments);

        // Passes stop on the first clean pass or at the cap. Reaching the cap is only logged.
        if (adjustmentCount >= maxAdjustments)
        {
            Console.WriteLine("Max adjustments reached, some overlap might still exist.");
        }
    }

    private void RotatePointAroundTarget(ImagePoint point, double angleOffset)
    {
        // Calculate initial angle and distance
        double initialAngle = Math.Atan2(point.AlternateY - point.Y, point.AlternateX - point.X);
        // The leader length is kept and only its angle changes. For example, real point (0, 0)
        // with label (100, 0) turned by +10° becomes (98.48, 17.36), truncated to (98, 17).
        double distance = Distance(new System.Drawing.PointF(point.X, point.Y), new System.Drawing.PointF(point.AlternateX, point.AlternateY));

        // Adjust the angle and recalculate position
        initialAngle += angleOffset;
        point.AlternateX = (int)(point.X + distance * Math.Cos(initialAngle));
        point.AlternateY = (int)(point.Y + distance * Math.Sin(initialAngle));
    }

    private bool AreLinesTooClose(ImagePoint p1, ImagePoint p2)
    {
        // Two leader lines count as too close when their midpoints are less than 20 units apart.
        System.Drawing.PointF mid1 = new System.Drawing.PointF((p1.X + p1.AlternateX) / 2, (p1.Y + p1.AlternateY) / 2);
        System.Drawing.PointF mid2 = new System.Drawing.PointF((p2.X + p2.AlternateX) / 2, (p2.Y + p2.AlternateY) / 2);

        // Distance between midpoints of two lines
        return Distance(mid1, mid2) < 20;
    }

    public static double Distance(System.Drawing.PointF a, System.Drawing.PointF b)
    {
        // Plain Euclidean distance: for example, (0, 0) to (3, 4) gives 5.
        return Math.Sqrt(Math.Pow(a.X - b.X, 2) + Math.Pow(a.Y - b.Y, 2));
    }

    private async Task<SKPicture> GetSvgForIcon(string sprite, string iconId, IconSource source)
    {
        var key = sprite + "-" + iconId;

        // A cache hit returns straight away, with no overlay and no fetch.
        if (_iconCache.ContainsKey(key)) return _iconCache[key];

        block?.Show();
        var scale = 1.0;
        string svgContent = string.Empty;
        var svg = new SKSvg();
        SKPicture picture = null;
        // For embedded-sprite icons, the sprite sheet is read from this assembly's manifest
        // resources, and the element whose id attribute equals iconId is located.
        if (source == IconSource.FontAwesome)
        {
            using (var sr = GetType().Assembly.GetManifestResourceStream("Velvobex.Portal.Blazor.Shared.Components.ImageViewer.Sprites." + sprite + ".svg"))
            {
                var doc = XDocument.Load(sr);
                var svgElement = doc.Descendants().FirstOrDefault(e => e.Attribute("id")?.Value == iconId);
                // Only the matched element's first child node is kept. An id that is not found
                // yields null, hides the overlay and returns null without caching anything.
                svgContent = svgElement?.FirstNode.ToString();

                if (svgContent == null)
                {
                    block?.Hide();
                    return null;
                }

                // The fragment is wrapped in a 512 × 512 SVG root in the SVG namespace so that
                // SKSvg can parse it as a whole document.
                svgContent = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><svg xmlns=\"http://www.w3.org/2000/svg\" height=\"512\" width=\"512\">" + svgContent + "</svg>";
                using (var reader = XmlReader.Create(new StringReader(svgContent)))
                {
                    picture = svg.Load(reader);
                }
            }
        }
        else if (source == IconSource.Custom)
        {
            // Custom icons are fetched from the service as SVG text.
            var customIconResponse = await Client.GetAsync<ScalarResponse<string>>(new GetCustomIconScalarPicture { Id = iconId });
            svgContent = customIconResponse.Value;
            var svgXml = new XmlDocument();

            svgXml.LoadXml(svgContent);
            try
            {
                // Create an instance of XmlNamespaceManager and add the SVG namespace
                XmlNamespaceManager nsMgr = new XmlNamespaceManager(svgXml.NameTable);
                nsMgr.AddNamespace("svg", "http://www.w3.org/2000/svg");
                // Removing width and height lets the viewBox alone define the icon size that SKSvg
                // loads.
                XmlNode svgElement = svgXml.SelectSingleNode("//svg:svg", nsMgr);

                // Remove width and height attributes from the SVG element
                if (svgElement.Attributes["width"] != null)
                {
                    svgElement.Attributes.Remove(svgElement.Attributes["width"]);
                }

                if (svgElement.Attributes["height"] != null)
                {
                    svgElement.Attributes.Remove(svgElement.Attributes["height"]);
                }

                if (svgElement.Attributes["viewBox"] != null)
                {
                    var viewBox = svgElement.Attributes["viewBox"].Value;
                    if (!string.IsNullOrWhiteSpace(viewBox))
                    {
                        // Only a viewBox of four space-separated numbers changes scale. For
                        // example, "0 0 600 600" gives 2, while a comma-separated or malformed
                        // value leaves it at 1.
                        var size = viewBox.Split(' ');

                        if (size.Length == 4)
                        {
                            double width = 0;
                            double height = 0;

                            if (double.TryParse(size[2], out width) && double.TryParse(size[3], out height))
                            {
                                scale = GetScale(300, 300, 1.0f, width, height);
                            }
                        }
                    }
                }
            }
            catch
            {

            }

            // Save the modified SVG
            using (var stream = new MemoryStream())
            {
                // The edited document is written to memory and rewound, so SKSvg reads it from the
                // start.
                svgXml.Save(stream);
                stream.Seek(0, SeekOrigin.Begin);

                using (var reader = XmlReader.Create(stream))
                {
                    picture = svg.Load(reader);
                }
            }
        }

        // The overlay shown for the load is hidden whether or not the icon loaded.
        block?.Hide();
        // A source that matches neither branch, or a load that fails, returns null and caches
        // nothing, so the next paint tries again.
        if (picture != null)
        {
            lock (_iconCache)
            {
                // Check again if the icon has been added to the cache by another thread
                if (_iconCache.ContainsKey(key))
                {
                    return _iconCache[key];
                }

                // Both caches are filled under the same key, which OnPaintSurface relies on when
                // it reads the scale after getting the picture.
                _iconCache.Add(key, picture);
                _iconScaleCache.Add(key, Convert.ToSingle(scale));
                // A paint that awaited this icon has already been shown without it: paint again.
                Invalidate();
                // Add the icon to the cache only if it doesn't exist
                return picture;
            }
        }
        return null;
    }

    private async void AddIcon(object sender, EventArgs e)
    {
        //Skip if no point has been clicked
        if (_clickedPoint == SKPoint.Empty) return;
        // The count covers every entry in the current layer's point list.
        if (PointLimit != null && LayerCollection.GetLayer(Layer).Points.Count >= PointLimit) return;

        // The new point is placed at the pending click with the layer's default template and
        // colour, and it becomes the selected point.
        _selectedPoint = new ImagePoint(_clickedPoint.X, _clickedPoint.Y);
        _selectedPoint.PinTemplate = LayerCollection.GetLayer(Layer).DefaultPinTemplate;
        _selectedPoint.Colour = LayerCollection.GetLayer(Layer).DefaultColour;
        _selectedPoint.Layer = Layer;
        // Records the zoom at placement, which OnPaintSurface later divides by so that the icon
        // keeps its placed on-screen size.
        _selectedPoint.Scale = fixedIconScale ? 1f : this.Scale;
        // The creation time decides the order in which ReorderPinNumbers renumbers points.
        _selectedPoint.Created = DateTimeOffset.Now;
        if (!AnchoringMode)
        {
            // Pin numbers take the form "Code:index", with the index supplied per template code by
            // the collection. Anchor points get no number or label.
            _selectedPoint.PinNumber = $"{_selectedPoint.PinTemplate.Code}:{LayerCollection.GetPointIndex(_selectedPoint.PinTemplate.Code)}";
            _selectedPoint.Text = _selectedPoint.PinNumber;
        }

        LayerCollection.GetLayer(Layer).Points.Add(_selectedPoint);
        Invalidate();
    }

    private void UpdateImageProperties(float x, float y, float? newScale = null)
    {
        // Each property setter also repaints, so the final Invalidate only adds one more request.
        X = x;
        Y = y;

        // When no new zoom is given, the current Scale is kept.
        Scale = newScale ?? Scale;

        Invalidate();
    }

    private double GetDpi()
    {
        // The device pixel ratio is read from a private field of SKCanvasView through reflection.
        // If that field is absent, GetField returns null and the next call throws.
        var type = typeof(SKCanvasView);
        var hidden = type.GetField("dpi", BindingFlags.NonPublic | BindingFlags.Instance);
        return (double)hidden.GetValue(_canvasView);
    }

    private SKSize GetCanvasSize()
    {
        // Reads the canvas size from a private field in the same way as GetDpi, with the same
        // dependency on the field name.
        var type = typeof(SKCanvasView);
        var hidden = type.GetField("canvasSize", BindingFlags.NonPublic | BindingFlags.Instance);
        return (SKSize)hidden.GetValue(_canvasView);
    }

    private void OnMouseWheel(WheelEventArgs e)
    {
        var dpi = GetDpi();
        var canvasSize = GetCanvasSize();

        // Wheel steps are divided by 1000, and the new zoom is Scale × (1 − step). For example,
        // DeltaY 100 turns 0.8 into 0.72, while negative deltas zoom in.
        var zoomChange = Convert.ToSingle(e.DeltaY) / 1000;

        var containerCoords = new
        {
            X = (float)(e.OffsetX / canvasSize.Width),
            Y = (float)(e.OffsetY / canvasSize.Height)
        };

        var modifier = Scale * (1 - zoomChange);

        var currentCenterInImage = new
        {
            X = (containerCoords.X * canvasSize.Width) - X,
            Y = (containerCoords.Y * canvasSize.Height) - Y,
        };

        // Keeps the image point under the cursor still. The new pan is the offset minus (offset −
        // old pan) × ratio: for example, offset 400, pan 0 and ratio 0.9 give 400 − 360 = 40.
        var desiredCenterInImage = new
        {
            X = (containerCoords.X * canvasSize.Width) - currentCenterInImage.X * (modifier / Scale),
            Y = (containerCoords.Y * canvasSize.Height) - currentCenterInImage.Y * (modifier / Scale),
        };

        UpdateImageProperties(desiredCenterInImage.X, desiredCenterInImage.Y, modifier);
    }

    private void OnMouseOut(MouseEventArgs e)
    {
        // Leaving the canvas ends any drag, so moving back over it with the button still held does
        // not pan.
        _mouseDown = false;
        Invalidate();
    }

    private async void OnMouseDown(MouseEventArgs e)
    {
        _mouseDown = true;
        var dpi = GetDpi();
        // Browser offsets are in CSS pixels, so they are multiplied by the device pixel ratio
        // before the saved matrix is inverted.
        _clickedPoint = new SKPoint(Convert.ToSingle(e.OffsetX * dpi), Convert.ToSingle(e.OffsetY * dpi));

        // Until a paint has stored an invertible matrix, the click stays in device pixels and no
        // hit test runs.
        if (!_canvasTransformationMatrix.TryInvert(out SKMatrix invertedMatrix)) return;
        _clickedPoint = invertedMatrix.MapPoint(_clickedPoint);

        _xGestureStart = Convert.ToSingle(e.OffsetX * dpi);
        _yGestureStart = Convert.ToSingle(e.OffsetY * dpi);

        //Check Overlap
        var point = IsPointCloseToAnyInList(FromSKPoint(_clickedPoint), LayerCollection.Layers.Where(l => l.Visible && !l.Deleted.HasValue).SelectMany(l => l.Points.Where(x => !x.Deleted.HasValue)), 256 * baseScale / Scale);

        // Pressing on the pin that is already selected clears the pending click, so the following
        // move drags the pin and the mouse-up adds nothing.
        if (_selectedPoint != null && point == _selectedPoint)
        {
            _clickedPoint = SKPoint.Empty;
            return;
        }

        if (_selectedPoint != null)
        {
            _selectedPoint = null;
            Invalidate();
        }

        // Pressing on another pin selects it and clears the pending click. Pressing on empty space
        // leaves the click pending, so a mouse-up without movement adds a pin there.
        if (point != null)
        {
            _clickedPoint = SKPoint.Empty;
            _selectedPoint = point;
            Invalidate();
        }
    }

    private void OnMouseMove(MouseEventArgs e)
    {
        // Moves only matter while the button is held.
        if (_mouseDown == false) return;

        _mouseMoving = true;

        var dpi = GetDpi();
        var point = new SKPoint(Convert.ToSingle(e.OffsetX * dpi), Convert.ToSingle(e.OffsetY * dpi));

        if (!_canvasTransformationMatrix.TryInvert(out SKMatrix invertedMatrix)) return;
        point = invertedMatrix.MapPoint(point);

        if (_selectedPoint != null)
        {
            // A selected pin follows the pointer. Which coordinates move depends on ScaleIcons,
            // matching where the pin is drawn.
            UpdatePointProperties(_selectedPoint, point.X, point.Y);
            return;
        }

        if (_mouseMoving)
        {
            // Without a selected pin, the image is panned. The image-space distance from the
            // pressed point, multiplied by the scale, gives device pixels to add to X and Y.
            var diffX = (point.X - _clickedPoint.X) * _canvasTransformationMatrix.ScaleX;
            var diffY = (point.Y - _clickedPoint.Y) * _canvasTransformationMatrix.ScaleY;

            UpdateImageProperties(X + diffX, Y + diffY);
        }
    }

    private void OnMouseUp(MouseEventArgs e)
    {
        try
        {
            // A pin is added only for a press and release on empty space with no movement, outside
            // preview mode.
            if (_clickedPoint == SKPoint.Empty || _mouseMoving || preview) return;

            AddIcon(this, EventArgs.Empty);
        }
        finally
        {
            // Both flags are cleared on every mouse-up, even when a pin was added or nothing
            // happened.
            _mouseDown = false;
            _mouseMoving = false;
        }
    }

    private void OnContextMenu(MouseEventArgs e)
    {
        // The context menu only opens for a selected pin, and it receives the pin plus callbacks
        // for delete, edit and the two survey actions.
        if (_selectedPoint == null) return;

        ContextMenuService.ShowMenu(e.PageX, e.PageY,
        typeof(PinContextMenu),
        new Dictionary <string, object>
        {
           {"Point",_selectedPoint},
           {"OnDeleteClicked", EventCallback.Factory.Create(this, () => DeleteSelectedPoint()) },
           {"OnViewSurveyClicked", EventCallback.Factory.Create(this, () => OnViewSurvey()) },
           {"OnEditClicked", EventCallback.Factory.Create(this, () => OnEditPoint()) },
           {"OnEditSurveyClicked", EventCallback.Factory.Create(this, () => OnEditSurvey()) },

        });

        Console.WriteLine("Console Menu Selected");
    }

    private async void OnEditPoint()
    {
        if (_selectedPoint == null) return;

        // The modal gets the pin's layer, the pin and the project templates, and returns an edited
        // ImagePoint in Data. A null Data means the edit was cancelled.
        var result = await Modal.Show<PinDetailsModal>("PinDetailsModal",new
        {
            ImageLayer = LayerCollection.GetLayerFromPoint(_selectedPoint.Id),
            Point = _selectedPoint,
            PinTemplates = _pinTemplates
        },
        new ModalOptions { Size = ModalSize.Small }).Result;

        if (result.Data != null)
        {
            var imagePoint = (ImagePoint)result.Data;
            // Only text, colour and template are copied back. The pin number keeps its current
            // value.
            _selectedPoint.Text = imagePoint.Text;
            _selectedPoint.Colour = imagePoint.Colour;

            if (imagePoint.PinTemplate.Id != _selectedPoint.PinTemplate.Id)
            {
                // Passing false changes only this pin's template, not the layer default.
                SetPinTemplate(imagePoint.PinTemplate, false);
            }
        }
    }


    private async void OnViewSurvey()
    {
        // Opens only for a pin linked to a survey header.
        if (_selectedPoint != null && !string.IsNullOrWhiteSpace(_selectedPoint.SurveyHeaderId))
        {
            var result = await Modal.Show<SurveyViewerModal>("SurveyViewer", new { SurveyHeaderId = _selectedPoint.SurveyHeaderId }, new ModalOptions { Size = ModalSize.FullSize }).Result;
        }
    }

    private async void OnEditSurvey()
    {
        if (_selectedPoint != null && !string.IsNullOrWhiteSpace(_selectedPoint.SurveyHeaderId))
        {
            var result = await Modal.Show<SurveyEditorModal>("SurveyEditor", new { SurveyHeaderId = _selectedPoint.SurveyHeaderId }, new ModalOptions { Size = ModalSize.FullSize }).Result;
        }
    }

    private void OnKeyDown(KeyboardEventArgs e)
    {
        // Matches the key value the browser reports for the Delete key.
        if (e.Key == "Delete")
        {
            DeleteSelectedPoint();
        }
    }

    private void DeleteSelectedPoint()
    {
        if (_selectedPoint != null)
        {
            // Matching is by reference and limited to the current layer, so a selected pin on
            // another visible layer triggers a warning instead of being deleted.
            if(LayerCollection.GetLayer(Layer).Points.Any(x => x == _selectedPoint))
            {
                LayerCollection.GetLayer(Layer).DeletePoint(_selectedPoint);
                _clickedPoint = SKPoint.Empty;
                _selectedPoint = null;
                Invalidate();
            }
            else
            {
                NotificationService.ShowNotification(NotificationType.Alert, "Warning: This point cannot be deleted because it is not part of the current layer.", 3000);
            }
        }
    }

    private ImagePoint IsPointCloseToAnyInList(ImagePoint targetPoint, IEnumerable<ImagePoint> pointList, float threshold)
    {
        foreach (var point in pointList)
        {
            // Points are tested at the position they are drawn at, chosen the same way as in
            // OnPaintSurface.
            float pointX = ScaleIcons ? point.X : point.AlternateX;
            float pointY = ScaleIcons ? point.Y : point.AlternateY;

            var distance = (float)Math.Sqrt(Math.Pow(targetPoint.X - pointX, 2) + Math.Pow(targetPoint.Y - pointY, 2));
            if (distance <= threshold)
            {
                return point; // A point is within the threshold
            }
        }

        return null; // No point is within the threshold
    }

    private void UpdatePointProperties(ImagePoint point, float x, float y)
    {
        // Dragging moves the real position when icons are scaled, and otherwise only the label
        // position, which leaves the anchor of the leader line in place.
        if (ScaleIcons)
        {
            point.X = x;
            point.Y = y;
        }
        else
        {
            point.AlternateX = x;
            point.AlternateY = y;
        }

        Invalidate();
    }

    public string GetJsonContent(string workOrderId = null)
    {
        var jsonContent = "";

        // Without an id the whole collection is serialised. With an id, only that work order's
        // layers are included.
        if (workOrderId == null)
        {
            jsonContent = JsonConvert.SerializeObject(LayerCollection);
        }
        else
        {
            jsonContent = JsonConvert.SerializeObject(GetImageLayerCollectionForWorkOrder(workOrderId));
        }

        return jsonContent;
    }

    public ImageLayerCollection GetImageLayerCollectionForWorkOrder(string workOrderId)
    {
        //Create a copy so we don't accidently affect the current savedstate in the event of a API failure.
        var exportLayerCollection = (ImageLayerCollection)LayerCollection.Clone();

        // ToList takes a snapshot first, because removing items from a list while enumerating it
        // would throw.
        foreach (var layer in exportLayerCollection.Layers.Where(il => il.WorkOrderId != workOrderId).ToList())
        {
            exportLayerCollection.Layers.Remove(layer);
        }

        return exportLayerCollection;
    }

    //Layer Methods
    private void SelectLayer(int layerIndex)
    {
        // The Layer setter already repaints.
        Layer = layerIndex;
        Invalidate();
    }

    private void ToggleLayerVisibility(int layerIndex, bool value)
    {
        // Visibility only affects drawing and hit testing. Points on a hidden layer are kept and
        // saved.
        LayerCollection.GetLayer(layerIndex).Visible = value;
        Invalidate();
    }

    private void RemoveLayer(int layerIndex)
    {
        // Refuses when only one non-deleted layer remains.
        if (LayerCollection.Layers.Where(x => !x.Deleted.HasValue).Count() == 1)
        {
            NotificationService.ShowNotification(NotificationType.Alert, "Warning: This layer cannot be deleted. There must always be at least one layer in the document.", 3000);
            return;
        }

        // Layers are soft-deleted with a timestamp and stay in the list, and the first remaining
        // layer becomes current. For example, removing layer 1 of layers 1, 2 and 3 selects 2.
        LayerCollection.Layers.Where(x => x.LayerNumber == layerIndex).FirstOrDefault().Deleted = DateTimeOffset.Now;
        SelectLayer(LayerCollection.Layers.Where(x => !x.Deleted.HasValue).FirstOrDefault().LayerNumber);
        Invalidate();
    }

    private void AddLayer()
    {
        var layer = new ImageLayer();
        // New layers belong to the first loaded work order. With none loaded, a blank model is
        // used.
        var loadedWorkOrder = loadedWorkOrders.FirstOrDefault() ?? new WorkOrderModel();
        AddLayer(layer, loadedWorkOrder);
    }

    private void AddLayer(ImageLayer layer, WorkOrderModel workOrder)
    {
        // The new number is the highest existing number plus one, with soft-deleted layers
        // counted, so numbers are never reused. For example, layers 1 and 3 give 4, and an empty
        // collection gives 1.
        var index = LayerCollection.Layers.Count > 0 ? LayerCollection.Layers.OrderByDescending(x => x.LayerNumber).FirstOrDefault().LayerNumber : 0;

        if (!SimpleMode)
        {
            layer.WorkOrderId = workOrder.Id;
            layer.WorkOrder = workOrder;
            // The layer's own template is kept when its id is not the empty Guid string, or when
            // the loaded template list is empty. Otherwise the first project template is used.
            layer.DefaultPinTemplate = layer.DefaultPinTemplate.Id != Guid.Empty.ToString() || _pinTemplates != null && !_pinTemplates.Any() ? layer.DefaultPinTemplate : _pinTemplates.FirstOrDefault();
        }

        layer.LayerNumber = index + 1;

        // A layer with a name keeps it. Otherwise it is named from its number, for example "Layer
        // 4".
        layer.Name = !string.IsNullOrWhiteSpace(layer.Name) ? layer.Name : $"Layer {index + 1}";
        LayerCollection.Layers.Add(layer);
    }

    private void UpdateLayerAfterLoad(int index)
    {
        // Binds the layer to the first loaded work order.
        UpdateLayerAfterLoad(index, loadedWorkOrders.FirstOrDefault());
    }

    private void UpdateLayerAfterLoad(int index, WorkOrderModel workOrder)
    {
        var layer = LayerCollection.GetLayer(index);
        layer.WorkOrder = workOrder;
        layer.WorkOrderId = workOrder.Id;

        // Only a layer whose default template id is the empty Guid receives the first project
        // template, and its points are left as they are.
        if (layer.DefaultPinTemplate.Id == Guid.Empty.ToString() && _pinTemplates.Any())
        {
            SetLayerPinTemplate(_pinTemplates.FirstOrDefault(), index, false);
        }
    }

    private void SetLayerPinColour(string defaultColour)
    {
        //If the colour is the same as the previous default template or its null. Update all points to new default
        var currentDefaultColour = LayerCollection.GetLayer(Layer).DefaultColour;
        LayerCollection.GetLayer(Layer).DefaultColour = defaultColour;
        // Points still on the old default, or with no colour, take the new one, while individually
        // chosen colours are kept. When the old default is null, the component's Colour acts as
        // the old default.
        LayerCollection.GetLayer(Layer).Points.Where(x => x.Colour == (currentDefaultColour == null ? Colour : currentDefaultColour) || x.Colour == null).ToList().ForEach(p => p.Colour = defaultColour);
        Invalidate();
    }

    private void SetLayerPinTemplate(PinTemplateModel model, bool updatePoints = true)
    {
        SetLayerPinTemplate(model, Layer, updatePoints);
    }
    private void SetLayerPinTemplate(PinTemplateModel model, int index, bool updatePoints = true)
    {
        // The old template is read before being replaced, so that points still using it can be
        // found by id.
        var currentTemplate = LayerCollection.GetLayer(index).DefaultPinTemplate;
        LayerCollection.GetLayer(index).DefaultPinTemplate = model;

        if (updatePoints)
        {
            // Only points whose template id equals the old default's id are switched. Points with
            // a template set on them individually are kept.
            LayerCollection.GetLayer(index).Points.Where(x => x.PinTemplate.Id == currentTemplate.Id).ToList().ForEach(p => p.PinTemplate = model);
        }

        Invalidate();
    }

    private void SetPointPinTemplate(PinTemplateModel model)
    {
        // Sets the template both on the selected object and on the stored point with the same Id
        // in its layer, in case they are different instances.
        _selectedPoint.PinTemplate = model;
        LayerCollection.GetLayerFromPoint(_selectedPoint.Id).Points.Where(x => x.Id == _selectedPoint.Id).FirstOrDefault().PinTemplate = model;
    }

    private void SetPinTemplate(PinTemplateModel model, bool UpdateLayer)
    {
        // true changes the current layer's default and the points that follow it. false changes
        // only the selected pin.
        if (UpdateLayer)
        {
            SetLayerPinTemplate(model);
        }
        else
        {
            SetPointPinTemplate(model);
        }

        Invalidate();
    }

    private bool ShowPinTemplate(PinTemplateModel model)
    {
        // Matching is a case-insensitive substring test on name or code. For example, a search of
        // "DOO" matches a name of "Door".
        if (string.IsNullOrWhiteSpace(_pinTemplateSearch))
        {
            return true;
        }

        if (model.Name != null && model.Name.Contains(_pinTemplateSearch, StringComparison.InvariantCultureIgnoreCase))
        {
            return true;
        }

        if (model.Code != null && model.Code.Contains(_pinTemplateSearch, StringComparison.InvariantCultureIgnoreCase))
        {
            return true;
        }

        return false;
    }
    //Helpers

    public ImagePoint FromSKPoint(SKPoint point)
    {
        // Wraps raw coordinates in an ImagePoint so they can be passed to IsPointCloseToAnyInList.
        return new ImagePoint(point.X, point.Y);
    }
    public ImagePoint FromPoint(float x, float y)
    {
        return new ImagePoint(x, y);
    }

    private async Task NavigateBackAsync()
    {
        // Set first so that errors raised while leaving the page do not show the load-failure
        // message.
        NavigatingBack = true;

        // The parent's callback is used when requested, and otherwise a script function handles
        // navigation.
        if (UseCallbackBack)
        {
            await OnBackEvent.InvokeAsync(this);
        }
        else
        {
            await JSRuntime.InvokeVoidAsync("NavigateBack");
        }
    }

    private void ReorderPinNumbers()
    {
        // Clears PointIndexes before GetPointIndex is asked again for every point.
        LayerCollection.PointIndexes = null;

        // Pins are renumbered layer by layer in order of work-order creation, and within each
        // layer in order of pin creation. Deleted layers and pins are skipped.
        foreach (var layer in LayerCollection.Layers.Where(x => !x.Deleted.HasValue).OrderBy(x => x.WorkOrder.Created))
        {
            foreach (var point in layer.Points.Where(x => !x.Deleted.HasValue).OrderBy(x => x.Created))
            {
                var updateText = false;

                // A label that still equals its pin number follows the new number: for example,
                // "A:3" becomes "A:1". A custom label such as "Door" is kept.
                if (point.PinNumber == point.Text)
                {
                    updateText = true;
                }

                point.PinNumber = $"{point.PinTemplate.Code}:{LayerCollection.GetPointIndex(point.PinTemplate.Code)}";

                if (updateText)
                {
                    point.Text = point.PinNumber;
                }
            }
        }
    }

    private void OnResetView()
    {
        // Sets the pan to zero and keeps the current zoom, so the drawing returns to its centred
        // position.
        UpdateImageProperties(0, 0, scale);
    }
}
