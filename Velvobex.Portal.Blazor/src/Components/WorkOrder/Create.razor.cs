/*
 * Drives a Blazor form that collects a new work order and posts it to the web service. The render
 * tree is built by hand: BuildRenderTree wraps an EditForm bound to request, and BuildFormContent
 * emits fields whose visibility comes from hideFields and whose editability comes from
 * readOnlyFields. Lookups cascade, so a building loads its levels, a level loads its locations and
 * a category loads its problems, and each loader clears the choices below it. CreateNewTask resets
 * request and runs that cascade, or copies building, level and location from an asset when one is
 * loaded. HandleValidSubmit posts request and, after a successful read-back, calls CreateNewTask
 * again for a blank order.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Shared.Components.Inputs;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;
using Velvobex.Portal.Blazor.Shared.Components.Modals;
using Velvobex.Portal.Blazor.Shared.Components.Notification.Interfaces;
using Velvobex.Portal.Blazor.Shared.Extensions;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Domain.Asset.Models;
using Velvobex.Portal.ServiceModel.Domain.Asset.Queries;
using Velvobex.Portal.ServiceModel.Domain.Location.Models;
using Velvobex.Portal.ServiceModel.Domain.Location.Queries;
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Commands;
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Models;
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Queries;
using Velvobex.Portal.ServiceModel.Infrastructure;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types.WorkOrder;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Velvobex.Portal.Blazor.Components.WorkOrder
{
    /// <summary>
    /// ExecuteWithSpinner, Modal and Block are not declared in this class and come from
    /// VelvobexComponentBase; every loader and the submit run their service calls through
    /// ExecuteWithSpinner.
    /// </summary>
    public class CreateWorkOrderComponent : VelvobexComponentBase
    {
        [Inject]
        private IStringLocalizer<CreateWorkOrderComponent> T { get; set; }

        [CascadingParameter]
        public VelvobexIdentity LoggedInUser { get; set; }
                
        /// <summary>
        /// Cap on request.Photos: AddPhoto returns early at this count, and the Attach Photo button
        /// is disabled once Photos.Count reaches it.
        /// </summary>
        [Parameter]
        public int MaxPhotos { get; set; } = 2;

        //Section Properties
        [Parameter]
        public string Title { get; set; }

        [Parameter]
        public string LocationTitle { get; set; }

        /// <summary>
        /// Compared with each contract's Prefix in FindContract; on a match that contract's Id
        /// becomes request.ContractId, otherwise ContractId stays at its default.
        /// </summary>
        [Parameter]
        public string Contract { get; set; }

        [Inject]
        private INotificationService NotificationService { get; set; }

        [Inject]
        private ClientInjectionService SpinnerService { get; set; }

        [Inject]
        private JsonHttpClient Client { get; set; }

        [Inject]
        private IJSRuntime JSRuntime { get; set; }

        [Inject]
        private NavigationManager NavigationManager { get; set; }

        /// <summary>
        /// Comma-separated field names, split and trimmed once in OnInitialized; for example
        /// "Email, DeskNumber" hides those two read-only rows. Names are compared exactly, so case
        /// matters.
        /// </summary>
        [Parameter]
        public string HideFields { get; set; }

        /// <summary>
        /// Handed to Client.GetAdditionalParameters by GetProblems and GetLocations, each with
        /// lambdas that keep entries starting with "Problem" or "Location" and strip that prefix
        /// plus one following character.
        /// </summary>
        [Parameter]
        public string Filters { get; set; }

        /// <summary>
        /// Rendered as raw markup inside a warning alert, not as encoded text.
        /// </summary>
        [Parameter]
        public string Notice { get; set; }

        [Parameter]
        public string ConfirmationMessage { get; set; }

        /// <summary>
        /// When set, GetAsset loads this asset and CreateNewTask copies its building, level and
        /// location into the form instead of picking defaults.
        /// </summary>
        [Parameter]
        public string AssetId { get; set; }

        [Parameter]
        public string IsProblemFreeText { get; set; }

        /// <summary>
        /// Invoked with the created order's WorkOrderNo after a successful submit, before the form
        /// is reset.
        /// </summary>
        [Parameter]
        public EventCallback<string> OnTaskCreated { get; set; }

        private Camera cameraDialog;
        private WebServiceValidator webServiceValidator;
        private List<BuildingModel> buildings;
        private List<WorkOrderProblemModel> problems;
        /// <summary>
        /// Keeps the whole query result, unlike buildings and locations, so rendering and loaders
        /// read Levels.Results.
        /// </summary>
        private QueryList<LevelModel> Levels;
        private List<LocationModel> locations;
        /// <summary>
        /// Whole query result; CreateNewTask uses its Total to decide whether to auto-pick the only
        /// category.
        /// </summary>
        private QueryList<CategoryModel> categories;
        private QueryList<ContractModel> contracts;
        private AssetModel asset;
        private ContractModel selectedContract;
        private WorkOrderProblemModel selectedProblem;
        private LevelModel selectedLevel;
        private BuildingModel selectedBuilding;
        private LocationModel selectedLocation;
        private CategoryModel selectedCategory;
        /// <summary>
        /// The chosen level lives here rather than in request; GetLocations sends it together with
        /// request.BuildingId.
        /// </summary>
        private string selectedlevelId;
        private string clientRequestId;
        private bool takePhoto;
        private string photoUrl;
        private string cameraErrorMessage;
        /// <summary>
        /// Set once in OnInitialized and extended by InheritAssetFields; CreateNewTask never resets
        /// it, so fields hidden for an asset stay hidden for later orders from the same component
        /// instance.
        /// </summary>
        private string[] hideFields;
        /// <summary>
        /// Names of selects rendered as disabled inputs; also kept across CreateNewTask, and
        /// duplicates do no harm because it is only searched with Contains.
        /// </summary>
        private List<string> readOnlyFields;
        /// <summary>
        /// Set by any typing in the notes box; once true, OnProblemChanged keeps non-empty notes
        /// instead of overwriting them with the problem's Information.
        /// </summary>
        private bool notesChanged;

        /// <summary>
        /// A non-empty value shows a red message above the fields and removes the submit button.
        /// </summary>
        private string errorMessage;
        /// <summary>
        /// The form model and the posted command; CreateNewTask replaces the instance, and the
        /// EditForm receives the new one on the next render.
        /// </summary>
        private CreateWorkOrder request = new();

        /// <summary>
        /// Lays out a centered card with a localized header and a body holding Block and the
        /// EditForm. Sequence numbers are fixed literals so the renderer can match frames between
        /// renders; they must stay unique and ascending within this method.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row justify-content-md-center");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col col-sm-10 col-md-8 col-lg-6");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "card");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "card-header bg-primary");
            builder.OpenElement(8, "h4");
            builder.AddAttribute(9, "class", "mb-0");
            builder.AddContent(10, (string)T["CreateWorkOrder|Create Work Order"]);
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "card-body");
            builder.OpenComponent<Block>(13);
            builder.AddAttribute(14, "ShowOnLoad", false);
            // Stores the rendered Block instance into the inherited Block member each time the
            // frame is built.
            builder.AddComponentReferenceCapture(15, value => Block = (Block)value);
            builder.CloseComponent();
            builder.OpenComponent<EditForm>(16);
            builder.AddAttribute(17, "Model", request);
            // Runs only after the validators find no errors on request.
            builder.AddAttribute(18, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, HandleValidSubmit));
            // The EditContext argument is ignored; BuildFormContent reads the component's fields
            // directly.
            builder.AddAttribute(19, "ChildContent", (RenderFragment<EditContext>)(context => BuildFormContent));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Renders the form body in a fixed order: validators, error and notice, user details, the
        /// five selects, descriptions, photos and buttons. Each select block recomputes its
        /// selected item from the ids in request on every render, falling back to a placeholder
        /// with a Guid.Empty id and a localized prompt when nothing matches.
        /// </summary>
        private void BuildFormContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DataAnnotationsValidator>(0);
            builder.CloseComponent();
            builder.OpenComponent<WebServiceValidator>(1);
            // Kept so HandleValidSubmit can clear old server errors and show new ones.
            builder.AddComponentReferenceCapture(2, value => webServiceValidator = (WebServiceValidator)value);
            builder.CloseComponent();
            builder.OpenComponent<ValidationSummary>(3);
            builder.CloseComponent();

            if (!string.IsNullOrWhiteSpace(errorMessage))
            {
                builder.OpenElement(4, "p");
                builder.AddAttribute(5, "class", "text-danger mt-2");
                builder.AddMarkupContent(6, "<i class=\"far fa-exclamation-circle mr-2\"></i>");
                builder.AddContent(7, errorMessage);
                builder.CloseElement();
            }

            // Notice is shown only when it has non-whitespace text.
            if (!string.IsNullOrWhiteSpace(Notice))
            {
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "alert alert-warning");
                builder.AddContent(10, new MarkupString(Notice));
                builder.CloseElement();
            }

            // LoggedInUser is cascaded and may be null; then both parts are null and the
            // concatenation yields a single space.
            if (ShowField("LastName"))
                RenderReadOnlyField(builder, 11, LoggedInUser?.FirstName + " " + LoggedInUser?.LastName, "user");

            if (ShowField("Email"))
                RenderReadOnlyField(builder, 12, LoggedInUser?.Email, "at");

            if (ShowField("DeskNumber"))
                RenderReadOnlyField(builder, 13, LoggedInUser?.DeskNumber, "lamp-desk");

            if (ShowField("DeskPhoneNumber"))
                RenderReadOnlyField(builder, 14, LoggedInUser?.DeskPhoneNumber, "phone");

            // The asset description is shown whenever an asset loaded, with no HideFields check.
            if (asset != null)
                RenderReadOnlyField(builder, 15, asset.Description, "box-open");

            // Shown only with a non-empty building list; GetBuildings leaves buildings null when
            // BuildingId is hidden.
            if (buildings != null && buildings.Any() && ShowField("BuildingId"))
            {
                // Looked up by request.BuildingId, so after InheritAssetFields sets the asset's
                // building this picks that item.
                selectedBuilding = buildings.FirstOrDefault(c => c.Id == request.BuildingId)
                    ?? new BuildingModel { Id = Guid.Empty.ToString(), Name = T["SelectBuildingLabel|Select the building where the problem is..."] };

                builder.OpenElement(16, "div");
                builder.AddAttribute(17, "class", "form-group form-group-feedback form-group-feedback-left");
                builder.OpenElement(18, "div");
                builder.AddAttribute(19, "class", "form-group form-group-feedback form-group-feedback-left");
                // A field locked by InheritAssetFields shows a disabled text input with the same
                // icon instead of the select.
                if (EntryField("BuildingId"))
                {
                    builder.OpenComponent<DynamicSelect<BuildingModel>>(20);
                    builder.AddAttribute(21, "FieldName", "buildingId");
                    builder.AddAttribute(22, "SelectedItem", selectedBuilding);
                    builder.AddAttribute(23, "Items", buildings);
                    // Choosing a building goes through OnBuildingChanged, which reloads levels
                    // and, through them, locations.
                    builder.AddAttribute(24, "OnSelectedItemChanged", EventCallback.Factory.Create<BuildingModel>(this, n => OnBuildingChanged(n.Id)));
                    builder.AddAttribute(25, "Icon", "building");
                    // Case-insensitive substring match by upper-casing both sides; items with a
                    // blank name never match.
                    builder.AddAttribute(26, "SearchFilter", new Func<BuildingModel, string, bool>((i, t) => !string.IsNullOrWhiteSpace(i.Name) && i.Name.ToUpper().Contains(t.ToUpper())));
                    builder.AddAttribute(27, "Item", (RenderFragment<BuildingModel>)(n => itemBuilder => itemBuilder.AddContent(0, n?.Name)));
                    builder.CloseComponent();
                }
                else
                {
                    RenderReadOnlyInput(builder, 28, selectedBuilding.Name, "building");
                }
                builder.CloseElement();
                RenderValidationMessage(builder, 29, () => request.BuildingId);
                builder.CloseElement();
            }

            if (Levels != null && Levels.Results.Any() && ShowField("LevelId"))
            {
                // Matched against selectedlevelId, not against a field of request.
                selectedLevel = Levels.Results.FirstOrDefault(c => c.Id == selectedlevelId)
                    ?? new LevelModel { Id = Guid.Empty.ToString(), Description = T["SelectLevelLabel|Select the level where the problem is..."] };

                builder.OpenElement(30, "div");
                builder.AddAttribute(31, "class", "form-group form-group-feedback form-group-feedback-left");
                builder.OpenElement(32, "div");
                builder.AddAttribute(33, "class", "form-group form-group-feedback form-group-feedback-left");
                if (EntryField("LevelId"))
                {
                    builder.OpenComponent<DynamicSelect<LevelModel>>(34);
                    builder.AddAttribute(35, "FieldName", "levelId");
                    builder.AddAttribute(36, "SelectedItem", selectedLevel);
                    builder.AddAttribute(37, "Items", Levels.Results);
                    // OnlevelChanged stores the id and reloads locations for the current building
                    // and that level.
                    builder.AddAttribute(38, "OnSelectedItemChanged", EventCallback.Factory.Create<LevelModel>(this, n => OnlevelChanged(n.Id)));
                    builder.AddAttribute(39, "Icon", "layer-group");
                    builder.AddAttribute(40, "SearchFilter", new Func<LevelModel, string, bool>((i, t) => !string.IsNullOrWhiteSpace(i.Description) && i.Description.ToUpper().Contains(t.ToUpper())));
                    // Each option shows the level code, two spaces, then its description.
                    builder.AddAttribute(41, "Item", (RenderFragment<LevelModel>)(n => itemBuilder =>
                    {
                        itemBuilder.AddContent(0, n?.Code);
                        itemBuilder.AddContent(1, "  ");
                        itemBuilder.AddContent(2, n?.Description);
                    }));
                    builder.CloseComponent();
                }
                else
                {
                    // Locked levels show the same code-then-description text as the options.
                    RenderReadOnlyInput(builder, 42, selectedLevel.Code + "  " + selectedLevel.Description, "layer-group");
                }
                builder.CloseElement();
                RenderValidationMessage(builder, 43, () => request.LevelId);
                builder.CloseElement();
            }

            if (locations != null && locations.Any() && ShowField("LocationId"))
            {
                // Looked up by request.LocationId; a placeholder is shown while it is null, for
                // example right after GetLevels cleared it.
                selectedLocation = locations.FirstOrDefault(c => c.Id == request.LocationId)
                    ?? new LocationModel { Id = Guid.Empty.ToString(), Description = T["SelectLocationLabel|Select the location of the problem..."] };

                builder.OpenElement(44, "div");
                builder.AddAttribute(45, "class", "form-group form-group-feedback form-group-feedback-left");
                builder.OpenElement(46, "div");
                builder.AddAttribute(47, "class", "form-group form-group-feedback form-group-feedback-left");
                if (EntryField("LocationId"))
                {
                    builder.OpenComponent<DynamicSelect<LocationModel>>(48);
                    builder.AddAttribute(49, "FieldName", "locationId");
                    builder.AddAttribute(50, "SelectedItem", selectedLocation);
                    builder.AddAttribute(51, "Items", locations);
                    // Only sets request.LocationId; nothing else loads from the location.
                    builder.AddAttribute(52, "OnSelectedItemChanged", EventCallback.Factory.Create<LocationModel>(this, n => { request.LocationId = n.Id; }));
                    builder.AddAttribute(53, "Icon", "map-marker-exclamation");
                    builder.AddAttribute(54, "SearchFilter", new Func<LocationModel, string, bool>((i, t) => !string.IsNullOrWhiteSpace(i.Description) && i.Description.ToUpper().Contains(t.ToUpper())));
                    builder.AddAttribute(55, "Item", (RenderFragment<LocationModel>)(n => itemBuilder => itemBuilder.AddContent(0, n?.Description)));
                    builder.CloseComponent();
                }
                else
                {
                    RenderReadOnlyInput(builder, 56, selectedLocation.Description, "map-marker-exclamation");
                }
                builder.CloseElement();
                RenderValidationMessage(builder, 57, () => request.LocationId);
                builder.CloseElement();
            }

            if (categories != null && categories.Results.Any() && ShowField("Category"))
            {
                // Matched by Name because request.Category holds the category's name rather than
                // its id.
                selectedCategory = categories.Results.FirstOrDefault(c => c.Name == request.Category)
                    ?? new CategoryModel { Id = Guid.Empty.ToString(), Name = T["SelectCategoryLabel|Select the category of the problem..."] };

                builder.OpenElement(58, "div");
                builder.AddAttribute(59, "class", "form-group form-group-feedback form-group-feedback-left");
                builder.OpenElement(60, "div");
                builder.AddAttribute(61, "class", "form-group form-group-feedback form-group-feedback-left");
                // Always an editable select; InheritAssetFields never locks the category.
                builder.OpenComponent<DynamicSelect<CategoryModel>>(62);
                builder.AddAttribute(63, "FieldName", "categoryId");
                builder.AddAttribute(64, "SelectedItem", selectedCategory);
                builder.AddAttribute(65, "Items", categories.Results);
                // OnCategoryChanged stores the name and reloads problems filtered by it.
                builder.AddAttribute(66, "OnSelectedItemChanged", EventCallback.Factory.Create<CategoryModel>(this, n => OnCategoryChanged(n.Name)));
                builder.AddAttribute(67, "Icon", "tags");
                builder.AddAttribute(68, "SearchFilter", new Func<CategoryModel, string, bool>((i, t) => !string.IsNullOrWhiteSpace(i.Name) && i.Name.ToUpper().Contains(t.ToUpper())));
                builder.AddAttribute(69, "Item", (RenderFragment<CategoryModel>)(n => itemBuilder => itemBuilder.AddContent(0, n?.Name)));
                builder.CloseComponent();
                builder.CloseElement();
                RenderValidationMessage(builder, 70, () => request.Category);
                builder.CloseElement();
            }

            if (problems != null && problems.Any() && ShowField("ProblemId"))
            {
                // Looked up by request.ProblemId, which GetProblems clears on every reload.
                selectedProblem = problems.FirstOrDefault(c => c.Id == request.ProblemId)
                    ?? new WorkOrderProblemModel { Id = Guid.Empty.ToString(), Name = T["SelectProblemLabel|Select the problem..."] };

                builder.OpenElement(71, "div");
                builder.AddAttribute(72, "class", "form-group form-group-feedback form-group-feedback-left");
                builder.OpenElement(73, "div");
                builder.AddAttribute(74, "class", "form-group form-group-feedback form-group-feedback-left");
                builder.OpenComponent<DynamicSelect<WorkOrderProblemModel>>(75);
                builder.AddAttribute(76, "FieldName", "categoryId");
                builder.AddAttribute(77, "SelectedItem", selectedProblem);
                builder.AddAttribute(78, "Items", problems);
                // OnProblemChanged also fills ShortDescription and possibly LongDescription from
                // the chosen problem.
                builder.AddAttribute(79, "OnSelectedItemChanged", EventCallback.Factory.Create<WorkOrderProblemModel>(this, n => OnProblemChanged(n.Id)));
                builder.AddAttribute(80, "Icon", "exclamation-circle");
                builder.AddAttribute(81, "SearchFilter", new Func<WorkOrderProblemModel, string, bool>((i, t) => !string.IsNullOrWhiteSpace(i.Name) && i.Name.ToUpper().Contains(t.ToUpper())));
                builder.AddAttribute(82, "Item", (RenderFragment<WorkOrderProblemModel>)(n => itemBuilder => itemBuilder.AddContent(0, n?.Name)));
                builder.CloseComponent();
                builder.CloseElement();
                RenderValidationMessage(builder, 83, () => request.ProblemId);
                // ShortDescription's message also appears here, beside the problem that fills it.
                RenderValidationMessage(builder, 84, () => request.ShortDescription);
                builder.CloseElement();
            }

            if (ShowField("ShortDescription"))
            {
                builder.OpenElement(85, "div");
                builder.AddAttribute(86, "class", "form-group form-group-feedback form-group-feedback-left");
                builder.OpenComponent<InputText>(87);
                builder.AddAttribute(88, "class", "form-control");
                builder.AddAttribute(89, "placeholder", "Description");
                // Caps typed input at 100 characters in the browser.
                builder.AddAttribute(90, "maxlength", "100");
                builder.AddAttribute(91, "Value", request.ShortDescription);
                // ValueChanged and ValueExpression together stand in for a two-way binding; the
                // expression lets the input find its validation state in the EditContext.
                builder.AddAttribute(92, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { request.ShortDescription = value; }));
                builder.AddAttribute(93, "ValueExpression", (Expression<Func<string>>)(() => request.ShortDescription));
                builder.CloseComponent();
                builder.AddMarkupContent(94, "<div class=\"form-control-feedback form-control-feedback-lg\"><i class=\"far fa-question\"></i></div>");
                RenderValidationMessage(builder, 95, () => request.ShortDescription);
                builder.CloseElement();
            }

            if (ShowField("LongDescription"))
            {
                builder.OpenElement(96, "div");
                builder.AddAttribute(97, "class", "form-group form-group-feedback form-group-feedback-left");
                builder.OpenComponent<InputTextArea>(98);
                builder.AddAttribute(99, "class", "form-control");
                builder.AddAttribute(100, "placeholder", (string)T["NotesLabel|Notes"]);
                builder.AddAttribute(101, "rows", "8");
                // Only flags that the user typed notes; the text itself is still written back
                // through ValueChanged.
                builder.AddAttribute(102, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, () => NotesChaged()));
                builder.AddAttribute(103, "Value", request.LongDescription);
                builder.AddAttribute(104, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { request.LongDescription = value; }));
                builder.AddAttribute(105, "ValueExpression", (Expression<Func<string>>)(() => request.LongDescription));
                builder.CloseComponent();
                builder.AddMarkupContent(106, "<div class=\"form-control-feedback form-control-feedback-lg\"><i class=\"far fa-sticky-note\"></i></div>");
                RenderValidationMessage(builder, 107, () => request.LongDescription);
                builder.CloseElement();
            }

            // Shown only when photoUrl holds text.
            if (!string.IsNullOrWhiteSpace(photoUrl))
            {
                builder.OpenElement(108, "div");
                builder.AddAttribute(109, "class", "form-group");
                builder.OpenElement(110, "div");
                builder.AddAttribute(111, "class", "card mb-3");
                builder.OpenElement(112, "div");
                builder.AddAttribute(113, "class", "card-body");
                builder.OpenElement(114, "img");
                builder.AddAttribute(115, "src", photoUrl);
                builder.AddAttribute(116, "class", "mx-auto d-block w-50");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            // Renders a card for each attached photo; the list starts empty in CreateNewTask.
            if (request != null && request.Photos != null)
            {
                builder.OpenElement(117, "div");
                builder.AddAttribute(118, "class", "row");
                // Each photo reuses the same sequence numbers and no key is set, so cards are
                // matched between renders by position.
                foreach (var photo in request.Photos)
                {
                    builder.OpenElement(119, "div");
                    builder.AddAttribute(120, "class", "col-sm-6 col-lg-3");
                    builder.OpenElement(121, "div");
                    builder.AddAttribute(122, "class", "card");
                    builder.OpenElement(123, "div");
                    builder.AddAttribute(124, "class", "card-img-actions");
                    builder.OpenElement(125, "img");
                    builder.AddAttribute(126, "class", "card-img-top img-fluid");
                    // The stored bytes are embedded as a base64 data URL labelled image/jpeg for
                    // every photo.
                    builder.AddAttribute(127, "src", "data:image/jpeg;base64," + Convert.ToBase64String(photo.Photo));
                    builder.AddAttribute(128, "alt");
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.OpenElement(129, "div");
                    builder.AddAttribute(130, "class", "card-body text-left border-top");
                    // The type name and delete icon appear only for photos with a picture type;
                    // others show just their notes.
                    if (photo.PictureType != null)
                    {
                        builder.OpenElement(131, "div");
                        builder.AddAttribute(132, "class", "d-flex justify-content-between");
                        builder.OpenElement(133, "span");
                        builder.AddAttribute(134, "class", "ms-auto text-truncate");
                        builder.AddContent(135, photo.PictureType != null ? photo.PictureType.Name : "No Picture Type");
                        builder.CloseElement();
                        builder.OpenElement(136, "span");
                        builder.AddAttribute(137, "class", "ms-auto text-center");
                        // Removes this photo from request.Photos; the callback re-renders, which
                        // also re-enables Attach Photo once the count drops below MaxPhotos.
                        builder.AddAttribute(138, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { request.Photos.Remove(photo); }));
                        builder.AddAttribute(139, "style", "cursor:pointer;");
                        builder.AddMarkupContent(140, "<i class=\"far fa-trash-alt text-danger\"></i>");
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    builder.OpenElement(141, "p");
                    builder.AddContent(142, photo.Notes);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
            }

            builder.OpenElement(143, "div");
            builder.AddAttribute(144, "class", "d-flex flex-column text-center mt-3");
            builder.OpenElement(145, "div");
            builder.AddAttribute(146, "class", "align-self-center");
            // The submit button is left out while errorMessage is set, for example when
            // InheritAssetFields cannot find the asset's building. With no type attribute it
            // submits the EditForm.
            if (string.IsNullOrWhiteSpace(errorMessage))
            {
                builder.OpenElement(147, "button");
                builder.AddAttribute(148, "class", "btn btn-success");
                builder.AddAttribute(149, "name", "button");
                builder.AddAttribute(150, "value", "login");
                builder.AddMarkupContent(151, "<i class=\"far fa-check mr-2\"></i>");
                builder.AddContent(152, (string)T["Global_SubmitButtonLabel|Submit"]);
                builder.CloseElement();
            }
            if (ShowField("Photo"))
            {
                builder.OpenElement(153, "button");
                // type=button keeps Attach Photo from submitting the form.
                builder.AddAttribute(154, "type", "button");
                builder.AddAttribute(155, "class", "btn btn-primary ml-2 ");
                builder.AddAttribute(156, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AddPhoto()));
                // With MaxPhotos 2 and two photos attached this is true; Blazor leaves out the
                // attribute when the value is false.
                builder.AddAttribute(157, "disabled", request != null && request.Photos != null ? request.Photos.Count >= MaxPhotos : false);
                builder.AddMarkupContent(158, "<i class=\"far fa-image mr-2\"></i>");
                builder.AddContent(159, (string)T["AttachPhotoButtonLabel|Attach Photo"]);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Wraps a read-only input in a form-group div; the region makes the inner sequence numbers
        /// local, so callers pass just one number.
        /// </summary>
        private static void RenderReadOnlyField(RenderTreeBuilder builder, int sequence, object value, string icon)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "form-group form-group-feedback form-group-feedback-left");
            RenderReadOnlyInput(builder, 2, value, icon);
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Emits a disabled text input plus an icon block whose class is built as "far fa-" plus
        /// icon, e.g. "building" gives "far fa-building".
        /// </summary>
        private static void RenderReadOnlyInput(RenderTreeBuilder builder, int sequence, object value, string icon)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "input");
            builder.AddAttribute(1, "type", "text");
            builder.AddAttribute(2, "class", "form-control");
            builder.AddAttribute(3, "value", value);
            builder.AddAttribute(4, "disabled", "disabled");
            builder.CloseElement();
            builder.AddMarkupContent(5, "<div class=\"form-control-feedback form-control-feedback-lg\"><i class=\"far fa-" + icon + "\"></i></div>");
            builder.CloseRegion();
        }

        /// <summary>
        /// Adds a ValidationMessage bound to a string property of request inside its own region.
        /// </summary>
        private static void RenderValidationMessage(RenderTreeBuilder builder, int sequence, Expression<Func<string>> field)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<ValidationMessage<string>>(0);
            builder.AddAttribute(1, "For", field);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// CreateNewTask is not awaited, so the first render uses the empty request from the field
        /// initializer while loading continues; CreateNewTask calls StateHasChanged when it
        /// finishes.
        /// </summary>
        protected override void OnInitialized()
        {
            notesChanged = false;
            // e.g. "Email, DeskNumber" becomes ["Email", "DeskNumber"]; a null or blank value
            // gives an empty array.
            hideFields = string.IsNullOrWhiteSpace(HideFields) ? Array.Empty<string>() : HideFields.Split(',').Select(f => f.Trim()).ToArray();
            readOnlyFields = new List<string>();         

            CreateNewTask();
        }

        private bool ShowField(string field)
        {
            // True unless the name appears in hideFields; an empty array shows every field.
            return !hideFields.Any() || !hideFields.Contains(field);
        }

        private bool EntryField(string field)
        {
            // True unless the name appears in readOnlyFields, so every select starts editable.
            return !readOnlyFields.Any() || !readOnlyFields.Contains(field);
        }

        /// <summary>
        /// A null error becomes an empty string, which hides the message and brings back the submit
        /// button.
        /// </summary>
        private void SetErrorMessage(string error)
        {
            errorMessage = error ?? "";
            StateHasChanged();
        }

        /// <summary>
        /// Lets the user add a photo through a modal, unless MaxPhotos is already reached.
        /// </summary>
        private async Task AddPhoto()
        {
            if (request.Photos.Count >= MaxPhotos)
                return;

            // Opens the photo modal with a fresh AddPhotoToWorkOrder carrying a new Guid id;
            // awaiting Result waits until the modal closes.
            var result = await Modal.Show<AddPhotoModal<AddPhotoToWorkOrder>>(
                    "Add Photo",
                    new { Request = new AddPhotoToWorkOrder { Id = Guid.NewGuid().ToString() }, ReturnRequest = true },
                    new ModalOptions { Size = Shared.Components.Modal.ModalSize.Small }
                ).Result;

            if (!result.Cancelled)
            {
                // The exact type check turns away any subclass of AddPhotoToWorkOrder as well as
                // other data.
                if (result.Data is AddPhotoToWorkOrder photo && result.Data.GetType() == typeof(AddPhotoToWorkOrder))
                {
                    // Copies only notes, bytes and picture type into the order; the modal
                    // request's Id is not kept.
                    request.Photos.Add(new WorkOrderPhoto
                    {
                        Notes = photo.Notes,
                        Photo = photo.Photo,
                        PictureType = photo.PictureType
                    });
                }
            }
        }

        /// <summary>
        /// Runs synchronously despite being async. If no contract's Prefix equals Contract,
        /// request.ContractId keeps its default.
        /// </summary>
        private async Task FindContract()
        {
            selectedContract = contracts.Results.FirstOrDefault(c => c.Prefix == Contract);
            if (selectedContract != null)
            {
                request.ContractId = selectedContract.Id;
            }
        }

        /// <summary>
        /// Starts a blank order and fills defaults. The order matters: contract, buildings and
        /// categories load first, then the asset decides between copying its fields and
        /// auto-selecting single choices.
        /// </summary>
        private async Task CreateNewTask()
        {
            await ExecuteWithSpinner(async () =>
            {
                // Each order gets its own Guid id, and Photos starts as an empty list so AddPhoto
                // and the photo cards can use it directly.
                request = new CreateWorkOrder { Id = Guid.NewGuid().ToString(), Photos = new() };
                // Contracts are fetched again on every reset, before FindContract reads them.
                contracts = await Client.GetAsync<QueryList<ContractModel>>(new GetContracts(), null);
                locations = null;
                Levels = null;

                await FindContract();

                // GetBuildings cascades into levels and locations when buildings are shown.
                await GetBuildings();

                // GetCategories cascades into problems for the first category.
                await GetCategories();

                await GetAsset();

                // return leaves only this lambda: the single-choice defaults below are skipped,
                // while StateHasChanged after it still runs.
                if(asset != null)
                {
                    await InheritAssetFields(asset);

                    return;
                }

                //If no building is set yet, the first building is selected.
                if (string.IsNullOrWhiteSpace(request.BuildingId) && buildings != null && buildings.Count >= 1)
                {
                    // Reached only when buildings are loaded but no building id is set.
                    request.BuildingId = buildings.First().Id;
                    await GetLevels();
                }

                //If building with 1 level: select the level, and locations
                if (string.IsNullOrWhiteSpace(selectedlevelId) && Levels != null && Levels.Results.Count == 1)
                {
                    // A building with exactly one level gets that level picked and its locations
                    // loaded.
                    selectedlevelId = Levels.Results.First().Id;
                    await GetLocations();
                }

                //Only if there is 1 locations to select (and the level is selected) then we select the location.
                if (string.IsNullOrWhiteSpace(request.LocationId) && locations != null && locations.Count == 1)
                {
                    // Filled only when exactly one location is offered and none is chosen yet.
                    request.LocationId = locations.First().Id;
                }

                

                //If there is only 1 category selected
                if (string.IsNullOrWhiteSpace(request.Category) && categories != null && categories.Total == 1)
                {
                    // Total is the count reported by the query result, not Results.Count.
                    request.Category = categories.Results.First().Name;
                    await GetProblems();
                }

                // If there is 1 problem
                if (string.IsNullOrWhiteSpace(request.ProblemId) && problems != null && problems.Count == 1 && !string.IsNullOrWhiteSpace(request.Category))
                {
                    // A single problem is applied through OnProblemChanged, which also fills the
                    // descriptions; this needs a chosen category.
                    await OnProblemChanged(problems.First().Id);
                }
            });

            StateHasChanged();
        }

        /// <summary>
        /// Building, level and location are applied in that order because each load reads the
        /// previous choice. GetLevels uses request.BuildingId and GetLocations uses
        /// selectedlevelId. A matched id selects and locks the field. A hidden field loads no list,
        /// so the asset's id is taken as it is. A blank id hides the field.
        /// An unknown id sets errorMessage, which also removes the submit button.
        /// </summary>
        private async Task InheritAssetFields(AssetModel asset)
        {
            // Nested inside CreateNewTask's own ExecuteWithSpinner call.
            await ExecuteWithSpinner(async () =>
            {
                request.AssetId = asset.Id;
                if (!string.IsNullOrWhiteSpace(asset.BuildingId))
                {
                    // GetBuildings runs again here: it clears selectedlevelId and LocationId and,
                    // with a non-empty list, picks the first building before the asset's id
                    // replaces it.
                    await GetBuildings();
                    if (buildings == null || buildings.Any(b => b.Id == asset.BuildingId))
                    {
                        // OnBuildingChanged reloads levels, which pick the first level and its
                        // locations; the level step below then replaces that choice.
                        await OnBuildingChanged(asset.BuildingId);
                        readOnlyFields.Add("BuildingId");
                    }
                    else
                    {
                        // Level and location are still processed after this error; the message
                        // stays and submit remains hidden.
                        SetErrorMessage($"Cannot find building with id {asset.BuildingId}");
                    }
                }
                else
                {
                    //hide field if it is not set up due to work order creation
                    if (ShowField("BuildingId"))
                        hideFields = hideFields.Append("BuildingId").ToArray();
                }

                if (!string.IsNullOrWhiteSpace(asset.LevelId))
                {
                    // GetLevels queries by request.BuildingId, so it sees the building chosen just
                    // above.
                    await GetLevels();
                    if (Levels == null || Levels.Results.Any(b => b.Id == asset.LevelId))
                    {
                        // OnlevelChanged reloads locations for this level before the location step
                        // checks them.
                        await OnlevelChanged(asset.LevelId);
                        readOnlyFields.Add("LevelId");
                    }
                    else
                    {
                        SetErrorMessage($"Cannot find level with id {asset.LevelId}");
                    }
                }
                else
                {
                    //hide field if it is not set up due to work order creation
                    if (ShowField("LevelId"))
                        hideFields = hideFields.Append("LevelId").ToArray();
                }

                if (!string.IsNullOrWhiteSpace(asset.LocationId))
                {
                    // If LevelId was hidden above because the asset had none, GetLocations queries
                    // without building or level.
                    await GetLocations();
                    if (locations == null || locations.Any(b => b.Id == asset.LocationId))
                    {
                        // Set directly; no further load depends on the location.
                        request.LocationId = asset.LocationId;
                        readOnlyFields.Add("LocationId");
                        StateHasChanged();
                    }
                    else
                    {
                        SetErrorMessage($"Cannot find location with id {asset.LocationId}");
                    }
                }
                else
                {
                    //hide field if it is not set up due to work order creation
                    if (ShowField("LocationId"))
                        hideFields = hideFields.Append("LocationId").ToArray();
                }
            });            
                      
        }

        /// <summary>
        /// Sets the flag that keeps OnProblemChanged from overwriting typed notes.
        /// </summary>
        private async Task NotesChaged()
        {
            notesChanged = true;
        }

        /// <summary>
        /// Applies a chosen problem: an unknown id sets ProblemId and ShortDescription to null.
        /// Notes are replaced by the problem's Information when empty or never typed, e.g.
        /// untouched notes are replaced, while typed "leak under sink" is kept.
        /// </summary>
        private async Task OnProblemChanged(string value)
        {
            selectedProblem = problems?.FirstOrDefault(p => p.Id == value);
            request.ProblemId = selectedProblem?.Id;
            request.ShortDescription = selectedProblem?.Name;

            if(string.IsNullOrWhiteSpace(request.LongDescription) || !notesChanged)
            {
                request.LongDescription = selectedProblem?.Information;
            }
        }

        /// <summary>
        /// Stores the building, then reloads levels, which cascade into locations.
        /// </summary>
        private async Task OnBuildingChanged(string value)
        {
            request.BuildingId = value;

            await GetLevels();

            StateHasChanged();
        }

        /// <summary>
        /// Stores the level, then reloads locations for the current building and this level.
        /// </summary>
        private async Task OnlevelChanged(string value)
        {
            selectedlevelId = value;

            await GetLocations();

            StateHasChanged();
        }

        /// <summary>
        /// Stores the category name, then reloads problems for it.
        /// </summary>
        private async Task OnCategoryChanged(string value)
        {
            request.Category = value;
            await GetProblems();
            StateHasChanged();
        }

        /// <summary>
        /// Loads buildings and picks the first one, cascading into levels and locations.
        /// </summary>
        private async Task GetBuildings()
        {
            await ExecuteWithSpinner(async () =>
            {
                buildings = null;

                // An empty id falls back to the logged-in user's building.
                request.BuildingId = string.IsNullOrEmpty(request.BuildingId) ? LoggedInUser?.BuildingId : request.BuildingId;

                // With buildings hidden, that id is kept, nothing loads and buildings stays null.
                if (!ShowField("BuildingId"))
                    return;

                // Clears the choices that depend on the building before the list is fetched.
                selectedlevelId = null;
                request.LocationId = null;

                buildings = (await Client.GetAsync<QueryList<BuildingModel>>(new GetBuildings(), null)).Results;

                // Picking the first building replaces any id set above with that building's id.
                if (buildings.Any())
                {
                    await OnBuildingChanged(buildings.FirstOrDefault().Id);
                }
            });
        }

        /// <summary>
        /// Loads levels for request.BuildingId and picks the first one, which loads its locations;
        /// with LevelId hidden, Levels stays null.
        /// </summary>
        private async Task GetLevels()
        {
            await ExecuteWithSpinner(async () =>
            {
                Levels = null;

                if (!ShowField("LevelId"))
                    return;

                // Clears the location, which depended on the previous level.
                request.LocationId = null;

                // Queries levels of the current building with Assigned set.
                var result = await Client.GetAsync<QueryList<LevelModel>>(new GetLevelsByBuilding() { BuildingId = request.BuildingId, Assigned = true }, null);

                Levels = result;


                if (Levels.Results.Any())
                {
                    await OnlevelChanged(Levels.Results.FirstOrDefault().Id);
                }
            });
        }

        /// <summary>
        /// Loads the asset named by AssetId; asset stays null when AssetId is blank or the response
        /// or its item is null.
        /// </summary>
        private async Task GetAsset()
        {
            await ExecuteWithSpinner(async () =>
            {
                asset = null;

                if (string.IsNullOrWhiteSpace(AssetId))
                    return;

                var result = await Client.GetAsync<QuerySingleton<AssetModel>>(new GetAssetById { Id = AssetId }, null);

                if (result == null || result.Item == null)
                    return;

                asset = result.Item;
            });
        }

        /// <summary>
        /// Loads categories and picks the first, which loads its problems; the hidden check here
        /// tests "CategoryId".
        /// </summary>
        private async Task GetCategories()
        {
            await ExecuteWithSpinner(async () =>
            {
                categories = null;

                if (!ShowField("CategoryId"))
                    return;

                // Clears the category before the list is fetched, so a failed load leaves none
                // selected.
                request.Category = null;

                categories = await Client.GetAsync<QueryList<CategoryModel>>(new GetCategories(), null);

                if (categories.Results.Any())
                {
                    await OnCategoryChanged(categories.Results.FirstOrDefault().Name);
                }
            });
        }

        /// <summary>
        /// Loads problems, optionally filtered by category and by Problem entries of Filters; with
        /// ProblemId hidden, problems stays null and the current ProblemId is kept.
        /// </summary>
        private async Task GetProblems()
        {
            await ExecuteWithSpinner(async () =>
            {
                problems = null;

                if (!ShowField("ProblemId"))
                    return;

                // Clears the problem, which depended on the previous category.
                request.ProblemId = null;

                var queryGetProblem = new GetProblems();

                // With Category hidden the query carries no category filter.
                if (ShowField("Category"))
                    queryGetProblem.Category = request.Category;

                // An entry "Problem:Priority" passes the first lambda and becomes "Priority"
                // through the second.
                var result = await Client.GetAsync<List<WorkOrderProblemModel>>(queryGetProblem, Client.GetAdditionalParameters(Filters, s => s.StartsWith("Problem"), s => s.Substring("Problem".Length + 1)));

                problems = result;
            });
        }

        /// <summary>
        /// Loads locations, or leaves them null when LocationId is hidden.
        /// </summary>
        private async Task GetLocations()
        {
            await ExecuteWithSpinner(async () =>
            {
                locations = null;

                if (!ShowField("LocationId"))
                    return;

                QueryList<LocationModel> result;
                // With levels hidden, locations are fetched without building or level; otherwise
                // by request.BuildingId and selectedlevelId.
                if (!ShowField("LevelId"))
                {
                    result = await Client.GetAsync<QueryList<LocationModel>>(new GetLocations(), Client.GetAdditionalParameters(Filters, s => s.StartsWith("Location"), s => s.Substring("Location".Length + 1)));
                }
                else
                {
                    result = await Client.GetAsync<QueryList<LocationModel>>(new GetLocations(request.BuildingId, selectedlevelId), Client.GetAdditionalParameters(Filters, s => s.StartsWith("Location"), s => s.Substring("Location".Length + 1)));
                }

                locations = result.Results;

            });
        }

        /// <summary>
        /// Clears takePhoto, stores the error and shows it in a modal without waiting for the modal
        /// to close.
        /// </summary>
        private async Task OnCameraDenied(string error)
        {
            takePhoto = false;
            cameraErrorMessage = error;
            Modal.Show<CameraErrorModal>("Camera Request Error", new { Error = cameraErrorMessage });
        }

        /// <summary>
        /// Posts the order and reads it back; success is judged by whether the created order can be
        /// fetched.
        /// </summary>
        private async Task HandleValidSubmit()
        {
            // Removes server errors left by an earlier attempt.
            webServiceValidator.ClearErrors();
            try
            {
                await ExecuteWithSpinner(async () =>
                {
                    // The response's dictionary is read by the keys "WorkOrderId" and "ErrorCode";
                    // a missing key throws KeyNotFoundException.
                    var result = await Client.PostAsync<CreateWorkOrder, ScalarResponse<Dictionary<string, string>>>(request);
                    
                    var workorderresult = await Client.GetAsync<QuerySingleton<WorkOrderModel>>(new GetWorkOrderDetail(result.Value["WorkOrderId"]), null);
                    if (workorderresult == null || workorderresult.Item == null)
                    {
                        string errormessage = result.Value["ErrorCode"];
                        // Codes -1 to -5 select specific localized error messages; any other code
                        // gives a generic retrieval error.
                        if (errormessage == "-1")
                        {
                            NotificationService.ShowNotification(Shared.Components.Notification.Interfaces.NotificationType.Error, T["WorkOrderContractError|Contract not found in Concept"], 2500);
                        }
                        else if (errormessage == "-2")
                        {
                            NotificationService.ShowNotification(Shared.Components.Notification.Interfaces.NotificationType.Error, T["WorkOrderBuildingError|Building not found in Concept"], 2500);
                        }
                        else if (errormessage == "-3")
                        {
                            NotificationService.ShowNotification(Shared.Components.Notification.Interfaces.NotificationType.Error, T["WorkOrderLocationAssetError|Location or Asset not found in Concept"], 2500);
                        }
                        else if (errormessage == "-4")
                        {
                            NotificationService.ShowNotification(Shared.Components.Notification.Interfaces.NotificationType.Error, T["WorkOrderUserError|User External Id not found in Concept"], 2500);
                        }
                        else if (errormessage == "-5")
                        {
                            NotificationService.ShowNotification(Shared.Components.Notification.Interfaces.NotificationType.Error, T["WorkOrderProblemError|Problem not found in Concept"], 2500);
                        }
                        else
                        {
                            NotificationService.ShowNotification(Shared.Components.Notification.Interfaces.NotificationType.Error, T["WorkOrderRetrievalError|Work Order not found in Concept"], 2500);
                        }
                    }
                    else
                    {
                        // The work order number, not the request Id, is what is reported and
                        // passed to OnTaskCreated.
                        clientRequestId = workorderresult.Item.WorkOrderNo;

                        NotificationService.ShowNotification(Shared.Components.Notification.Interfaces.NotificationType.Success, $"Work order {clientRequestId} created", 2500);
                        await OnTaskCreated.InvokeAsync(clientRequestId);
                        // Not awaited; starts a fresh order with a new id, empty photos and
                        // reloaded defaults.
                        CreateNewTask();
                    }        
                });
            }
            catch (ServiceStack.WebServiceException wse)
            {
                // A WebServiceException reaching this handler is shown through the validator next
                // to the fields.
                webServiceValidator.DisplayErrors(wse);
            }
        }
    }
}
