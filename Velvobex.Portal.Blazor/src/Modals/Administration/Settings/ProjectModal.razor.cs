/*
 * Renders and drives a modal that creates or edits a project: a details tab with bound form fields
 * and, while the project is flagged for pinning, four tabs whose dual list boxes move buildings,
 * survey templates, pin templates and users between assigned and unassigned. On the first
 * parameter set it fetches the project by Id, or builds a new one with a fresh GUID when none
 * comes back, and hands an EditContext on that model to the modal instance. Each assignment tab
 * fetches its server lists only when selected, keeping working lists shown to the user, base
 * snapshots from the server, and to-assign and to-unassign lists reported back by the list box.
 * Saving posts one CreateUpdateProject command carrying the form fields and those change lists,
 * then force-closes the modal with Ok(true); server validation errors are shown in the form
 * instead.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Shared.Components.Inputs;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;
using Velvobex.Portal.Blazor.Shared.Components.Modals;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Queries;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Models;
using Velvobex.Portal.ServiceModel.Domain.Projects.Commands;
using Velvobex.Portal.ServiceModel.Domain.Location.Models;
using Velvobex.Portal.ServiceModel.Domain.Projects.Models;
using Velvobex.Portal.ServiceModel.Domain.Projects.Queries;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;
using Velvobex.Portal.ServiceModel.Domain.Survey.Queries;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;
using ServiceStack.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Velvobex.Portal.Blazor.Shared.Extensions;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.Blazor.Shared.Components.Displays;
using Velvobex.Portal.ServiceModel.Domain.Pinning.Models;
using Velvobex.Portal.ServiceModel.Domain.Pinning.Queries;
using Velvobex.Portal.ServiceModel.Domain.Location.Queries;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.Blazor.Modals.Administration.Settings
{
    /// <summary>
    /// The UI is built by hand in BuildRenderTree, and most state lives in public list fields
    /// passed straight to child components by reference, so changing those lists in place changes
    /// what the list boxes receive.
    /// </summary>
    [StringLocalizerKey("Project")]
    public class ProjectModal : VelvobexComponentBase
    {
        /// <summary>
        /// Working lists bound to the building list box's AssignedList and UnassignedList. They
        /// stay null until BuildingTabSelected first runs and are filled only that once, so moves
        /// made in the list box are not overwritten when the tab is selected again. The building
        /// tab body renders nothing while either is null.
        /// </summary>
        public List<BuildingModel> unassignedBuildings;
        public List<BuildingModel> assignedBuildings;
        /// <summary>
        /// Server snapshots passed as CurrentAssignedList and CurrentUnassignedList, cleared and
        /// refilled on every BuildingTabSelected call. They start as empty lists and are refilled
        /// in place rather than reassigned, so the reference already handed to the list box stays
        /// the same.
        /// </summary>
        public List<BuildingModel> baseUnassignedBuildings = new List<BuildingModel>();
        public List<BuildingModel> baseAssignedBuildings = new List<BuildingModel>();
        /// <summary>
        /// Change lists sent as they stand in the save command. They are empty until a list box
        /// callback replaces them with the list instance it reports; nothing merges or copies them.
        /// </summary>
        public List<BuildingModel> buildingsToAssign = new List<BuildingModel>();
        public List<BuildingModel> buildingsToUnassign = new List<BuildingModel>();

        /// <summary>
        /// Same three-part scheme as the building lists: working lists filled once by
        /// UserTabSelected, base snapshots refreshed on each selection, and change lists set by the
        /// callbacks.
        /// </summary>
        public List<UserModel> unassignedUsers;
        public List<UserModel> assignedUsers;
        public List<UserModel> baseUnassignedUsers = new List<UserModel>();
        public List<UserModel> baseAssignedUsers = new List<UserModel>();
        public List<UserModel> usersToAssign = new List<UserModel>();
        public List<UserModel> usersToUnassign = new List<UserModel>();

        /// <summary>
        /// Survey template lists in the same scheme, loaded by LoadSurveyTemplates. The assigned
        /// working list also feeds SelectDefaultPins, which turns it into the ids sent to
        /// GetDefaultPinTemplates, so the pin tab loads survey templates first.
        /// </summary>
        public List<SurveyTemplateModel> unassignedSurveyTemplates;
        public List<SurveyTemplateModel> assignedSurveyTemplates;
        public List<SurveyTemplateModel> baseUnassignedSurveyTemplates = new List<SurveyTemplateModel>();
        public List<SurveyTemplateModel> baseAssignedSurveyTemplates = new List<SurveyTemplateModel>();
        public List<SurveyTemplateModel> surveyTemplatesToAssign = new List<SurveyTemplateModel>();
        public List<SurveyTemplateModel> surveyTemplatesToUnassign = new List<SurveyTemplateModel>();

        /// <summary>
        /// Pin template lists in the same scheme, loaded by LoadPinTemplates.
        /// PinTemplateTabSelected also moves default pin templates from the unassigned to the
        /// assigned working list and queues them in pinTemplatesToAssign.
        /// </summary>
        public List<PinTemplateModel> unassignedPinTemplates;
        public List<PinTemplateModel> assignedPinTemplates;
        public List<PinTemplateModel> baseUnassignedPinTemplates = new List<PinTemplateModel>();
        public List<PinTemplateModel> baseAssignedPinTemplates = new List<PinTemplateModel>();
        public List<PinTemplateModel> pinTemplatesToAssign = new List<PinTemplateModel>();
        public List<PinTemplateModel> pinTemplatesToUnassign = new List<PinTemplateModel>();
        /// <summary>
        /// Last response from GetDefaultPinTemplates, set by SelectDefaultPins. It is null until
        /// the pin template tab is first selected; IsReadOnly and PinTemplateTabSelected read its
        /// Results.
        /// </summary>
        private QueryList<PinTemplateModel> defaultPinTemplates { get; set; }

        [Inject]
        IStringLocalizer<ProjectModal> T { get; set; }

        /// <summary>
        /// Supplied by the enclosing modal; used here to register the edit context, flag unsaved
        /// changes and close with a result.
        /// </summary>
        [CascadingParameter] private ModalInstance _ModalInstance { get; set; }
        /// <summary>
        /// Id of the project to load. When GetProjectById returns no item, the modal switches to
        /// creating a project with a generated id instead.
        /// </summary>
        [Parameter] public string Id { get; set; }

        private EditContext _editContext;

        /// <summary>
        /// Model bound to the details form and the source of every scalar field in the save
        /// command. It is null until the first fetch finishes, and BuildRenderTree renders no tabs
        /// while it is null.
        /// </summary>
        private ProjectModel _projectModel;
        private bool isNew { get; set; }
        /// <summary>
        /// Pinning flag as loaded from the server, kept apart from _projectModel.IsPinning, which
        /// the checkbox changes. HandleValidSubmit compares the two to detect pinning being
        /// switched off. For a new project this field is never set, so it stays false and no
        /// confirmation is asked.
        /// </summary>
        private bool IsPinning;

        /// <summary>
        /// References captured from the rendered TabContainer and Tab components so
        /// OnPinningChanged can remove the pinning tabs. The Tab references are only set once the
        /// IsPinning block has rendered those tabs.
        /// </summary>
        private TabContainer tabContainer;
        private Tab assignUsersTab;
        private Tab assignBuildingsTab;
        private Tab assignSurveyTemplatesTab;
        private Tab assignPinTemplatesTab;

        /// <summary>
        /// Captured from inside the form; HandleValidSubmit clears its errors before posting and
        /// passes any WebServiceException to it for display.
        /// </summary>
        private WebServiceValidator _webServiceValidator;

        /// <summary>
        /// Product names selected in the product picker, derived from _projectModel.Products on
        /// load and passed as SelectedItems. OnProductsChanged writes the selection back to the
        /// model, not to this list.
        /// </summary>
        public List<string> _products = new List<string>();
        /// <summary>
        /// Every Product name except None; the options offered by the product picker.
        /// </summary>
        private List<string> _productList;

        /// <summary>
        /// The sequence numbers passed to each builder call identify positions for Blazor's
        /// diffing, so they must stay fixed literals. Gaps between them are harmless, but a number
        /// must not be computed or reused for a different node when editing this tree.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ModalComponent>(0);
            builder.AddAttribute(1, "Header", (RenderFragment)(header =>
            {
                header.OpenElement(2, "h5");
                header.AddAttribute(3, "class", "modal-title");
                header.AddContent(4, T["ProjectLabel|Project"].Value);
                header.CloseElement();
            }));
            builder.AddAttribute(5, "Body", (RenderFragment)(body =>
            {
                // The Block is added outside the null check below, so its reference is captured
                // into the inherited Block property even while the project is still loading.
                body.OpenComponent<Block>(6);
                body.AddAttribute(7, "ShowOnLoad", false);
                body.AddComponentReferenceCapture(8, value => Block = (Block)value);
                body.CloseComponent();

                // Until OnParametersSetAsync has loaded or created the project, the body shows
                // only the Block, so none of the bound expressions below run against a null model.
                if (_projectModel != null)
                {
                    body.OpenComponent<TabContainer>(9);
                    body.AddAttribute(10, "Tabs", (RenderFragment)(tabs =>
                    {
                        tabs.OpenComponent<Tab>(11);
                        tabs.AddAttribute(12, "Title", T["DetailsTitle|Details"].Value);
                        tabs.AddAttribute(13, "Icon", "far fa-info");
                        tabs.AddAttribute(14, "ChildContent", (RenderFragment)(details =>
                        {
                            // The form uses _editContext, which OnParametersSetAsync rebuilt on
                            // _projectModel; the same EditContext instance is also given to
                            // _ModalInstance.
                            details.OpenComponent<EditForm>(15);
                            details.AddAttribute(16, "EditContext", _editContext);
                            details.AddAttribute(17, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                            {
                                // DataAnnotationsValidator applies the attributes on ProjectModel,
                                // the WebServiceValidator is captured for server errors on save,
                                // and ValidationSummary lists the messages held by the edit
                                // context.
                                form.OpenComponent<DataAnnotationsValidator>(18);
                                form.CloseComponent();
                                form.OpenComponent<WebServiceValidator>(20);
                                form.AddComponentReferenceCapture(21, value => _webServiceValidator = (WebServiceValidator)value);
                                form.CloseComponent();
                                form.OpenComponent<ValidationSummary>(23);
                                form.CloseComponent();

                                // Code and name
                                form.OpenElement(25, "div");
                                form.AddAttribute(26, "class", "row");
                                form.OpenElement(27, "div");
                                form.AddAttribute(28, "class", "col-md-6");
                                form.OpenElement(29, "div");
                                form.AddAttribute(30, "class", "form-group");
                                form.OpenElement(31, "label");
                                form.AddContent(32, T["CodeLabel|Code"].Value);
                                form.AddContent(33, ":");
                                form.CloseElement();
                                // Each input sets Value, ValueChanged and ValueExpression
                                // together, the expanded form of @bind-Value; ValueExpression
                                // names the field for the EditContext, which the input components
                                // and the ValidationMessage both need.
                                form.OpenComponent<InputText>(35);
                                form.AddAttribute(36, "type", "text");
                                form.AddAttribute(37, "class", "form-control");
                                form.AddAttribute(38, "required", true);
                                form.AddAttribute(39, "Value", _projectModel.Code);
                                form.AddAttribute(40, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _projectModel.Code = value));
                                form.AddAttribute(41, "ValueExpression", (Expression<Func<string>>)(() => _projectModel.Code));
                                form.CloseComponent();
                                form.OpenComponent<ValidationMessage<string>>(43);
                                form.AddAttribute(44, "For", (Expression<Func<string>>)(() => _projectModel.Code));
                                form.CloseComponent();
                                form.CloseElement();
                                form.CloseElement();
                                form.OpenElement(46, "div");
                                form.AddAttribute(47, "class", "col-md-6");
                                form.OpenElement(48, "div");
                                form.AddAttribute(49, "class", "form-group");
                                form.OpenElement(50, "label");
                                form.AddContent(51, T["NameLabel|Name"].Value);
                                form.AddContent(52, ":");
                                form.CloseElement();
                                form.OpenComponent<InputText>(54);
                                form.AddAttribute(55, "type", "text");
                                form.AddAttribute(56, "class", "form-control");
                                form.AddAttribute(57, "required", true);
                                form.AddAttribute(58, "Value", _projectModel.Name);
                                form.AddAttribute(59, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _projectModel.Name = value));
                                form.AddAttribute(60, "ValueExpression", (Expression<Func<string>>)(() => _projectModel.Name));
                                form.CloseComponent();
                                form.OpenComponent<ValidationMessage<string>>(62);
                                form.AddAttribute(63, "For", (Expression<Func<string>>)(() => _projectModel.Name));
                                form.CloseComponent();
                                form.CloseElement();
                                form.CloseElement();
                                form.CloseElement();

                                // Description
                                form.OpenElement(65, "div");
                                form.AddAttribute(66, "class", "row");
                                form.OpenElement(67, "div");
                                form.AddAttribute(68, "class", "col-md-12");
                                form.OpenElement(69, "div");
                                form.AddAttribute(70, "class", "form-group");
                                form.OpenElement(71, "label");
                                form.AddContent(72, T["DescriptionLabel|Description"].Value);
                                form.AddContent(73, ":");
                                form.CloseElement();
                                form.OpenComponent<InputTextArea>(75);
                                form.AddAttribute(76, "type", "text");
                                form.AddAttribute(77, "class", "form-control");
                                form.AddAttribute(78, "rows", "4");
                                form.AddAttribute(79, "Value", _projectModel.Description);
                                form.AddAttribute(80, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _projectModel.Description = value));
                                form.AddAttribute(81, "ValueExpression", (Expression<Func<string>>)(() => _projectModel.Description));
                                form.CloseComponent();
                                form.CloseElement();
                                form.CloseElement();
                                form.CloseElement();

                                // Start and end date
                                form.OpenElement(83, "div");
                                form.AddAttribute(84, "class", "row");
                                form.OpenElement(85, "div");
                                form.AddAttribute(86, "class", "col-md-6");
                                form.OpenElement(87, "div");
                                form.AddAttribute(88, "class", "form-group");
                                form.OpenElement(89, "label");
                                form.AddContent(90, T["StartDateLabel|Start Date"].Value);
                                form.AddContent(91, ":");
                                form.CloseElement();
                                // Both dates are nullable DateTimeOffset bound through InputDate,
                                // so either may be left empty; the shown code sets no rule tying
                                // the end date to the start date.
                                form.OpenComponent<InputDate<DateTimeOffset?>>(93);
                                form.AddAttribute(94, "class", "form-control");
                                form.AddAttribute(95, "Value", _projectModel.StartDate);
                                form.AddAttribute(96, "ValueChanged", EventCallback.Factory.Create<DateTimeOffset?>(this, value => _projectModel.StartDate = value));
                                form.AddAttribute(97, "ValueExpression", (Expression<Func<DateTimeOffset?>>)(() => _projectModel.StartDate));
                                form.CloseComponent();
                                form.CloseElement();
                                form.CloseElement();
                                form.OpenElement(99, "div");
                                form.AddAttribute(100, "class", "col-md-6");
                                form.OpenElement(101, "div");
                                form.AddAttribute(102, "class", "form-group");
                                form.OpenElement(103, "label");
                                form.AddContent(104, T["EndDateLabel|End Date"].Value);
                                form.AddContent(105, ":");
                                form.CloseElement();
                                form.OpenComponent<InputDate<DateTimeOffset?>>(107);
                                form.AddAttribute(108, "class", "form-control");
                                form.AddAttribute(109, "Value", _projectModel.EndDate);
                                form.AddAttribute(110, "ValueChanged", EventCallback.Factory.Create<DateTimeOffset?>(this, value => _projectModel.EndDate = value));
                                form.AddAttribute(111, "ValueExpression", (Expression<Func<DateTimeOffset?>>)(() => _projectModel.EndDate));
                                form.CloseComponent();
                                form.CloseElement();
                                form.CloseElement();
                                form.CloseElement();

                                form.AddMarkupContent(112, "<hr>");

                                // Pinning
                                form.OpenElement(113, "div");
                                form.AddAttribute(114, "class", "row mb-2");
                                form.OpenElement(115, "div");
                                form.AddAttribute(116, "class", "col-md-12");
                                form.OpenElement(117, "div");
                                form.AddAttribute(118, "class", "custom-control custom-checkbox");
                                // The checkbox writes the model flag and then removes the pinning
                                // tabs. When the flag becomes true again, the IsPinning block
                                // below renders the tabs afresh and their references are captured
                                // again.
                                form.OpenComponent<InputCheckbox>(119);
                                form.AddAttribute(120, "class", "custom-control-input");
                                form.AddAttribute(121, "id", "custom_checkbox_pinning");
                                form.AddAttribute(122, "ValueChanged", EventCallback.Factory.Create<bool>(this, value =>
                                {
                                    _projectModel.IsPinning = value;
                                    OnPinningChanged();
                                }));
                                form.AddAttribute(123, "ValueExpression", (Expression<Func<bool>>)(() => _projectModel.IsPinning));
                                form.AddAttribute(124, "Value", _projectModel.IsPinning);
                                form.CloseComponent();
                                form.OpenElement(126, "label");
                                form.AddAttribute(127, "class", "custom-control-label");
                                form.AddAttribute(128, "for", "custom_checkbox_pinning");
                                form.AddContent(129, T["PinningLabel|Pinning Project"].Value);
                                form.CloseElement();
                                form.CloseElement();
                                form.CloseElement();
                                form.CloseElement();

                                // Products
                                form.OpenElement(131, "div");
                                form.AddAttribute(132, "class", "row");
                                form.OpenElement(133, "div");
                                form.AddAttribute(134, "class", "col-md-12");
                                form.OpenElement(135, "label");
                                form.AddContent(136, T["ProductLabel|Product"].Value);
                                form.AddContent(137, ":");
                                form.CloseElement();
                                // Multi-select over product names, compared by plain string
                                // equality and shown unchanged. Each change goes through
                                // OnProductsChanged, which rebuilds the model's Products value
                                // from the full selection.
                                form.OpenComponent<DynamicSelect<string>>(139);
                                form.AddAttribute(140, "FieldName", "Products");
                                form.AddAttribute(141, "SelectedItems", _products);
                                form.AddAttribute(142, "Items", _productList);
                                form.AddAttribute(143, "OnSelectedItemsChanged", EventCallback.Factory.Create<List<string>>(this, OnProductsChanged));
                                form.AddAttribute(144, "MultiSelect", true);
                                form.AddAttribute(145, "IsInstance", new Func<string, string, bool>((p1, p2) => p1 == p2));
                                form.AddAttribute(146, "DisplayName", new Func<string, string>(p => p));
                                form.AddAttribute(147, "DefaultText", "Select Products");
                                form.AddAttribute(148, "Item", (RenderFragment<string>)(p => item => item.AddContent(149, p)));
                                form.CloseComponent();
                                form.CloseElement();
                                form.CloseElement();

                                form.AddMarkupContent(150, "<hr>");

                                // Data group
                                form.OpenElement(151, "div");
                                form.AddAttribute(152, "class", "row");
                                form.OpenElement(153, "div");
                                form.AddAttribute(154, "class", "col-md-12");
                                // The data group picker starts on _projectModel.DataGroupId and
                                // writes the chosen group's Id back through OnDataGroupSelected.
                                form.OpenComponent<DataGroupSelect>(155);
                                form.AddAttribute(156, "ValueChanged", EventCallback.Factory.Create<DataGroupModel>(this, OnDataGroupSelected));
                                form.AddAttribute(157, "Id", _projectModel.DataGroupId);
                                form.CloseComponent();
                                form.CloseElement();
                                form.CloseElement();
                            }));
                            details.CloseComponent();
                        }));
                        tabs.CloseComponent();

                        // The four assignment tabs exist only while the model's pinning flag is
                        // set, which includes every new project, where it starts true.
                        if (_projectModel.IsPinning)
                        {
                            tabs.OpenComponent<Tab>(158);
                            tabs.AddAttribute(159, "Title", T["AssignedBuildingsField|Assign Buildings"].Value);
                            tabs.AddAttribute(160, "Icon", "far fa-building");
                            // The lists are fetched when the tab is selected, not when the modal
                            // opens.
                            tabs.AddAttribute(161, "OnTabSelected", EventCallback.Factory.Create(this, BuildingTabSelected));
                            tabs.AddAttribute(162, "ChildContent", (RenderFragment)(content =>
                            {
                                // Rendering waits for both working lists, which
                                // BuildingTabSelected creates. IsInstance matches items by Id
                                // because the working and base lists can hold different object
                                // instances after a later fetch.
                                if (assignedBuildings != null && unassignedBuildings != null)
                                {
                                    content.OpenComponent<DualListbox<BuildingModel>>(163);
                                    content.AddAttribute(164, "CurrentAssignedList", baseAssignedBuildings);
                                    content.AddAttribute(165, "CurrentUnassignedList", baseUnassignedBuildings);
                                    content.AddAttribute(166, "IsInstance", new Func<BuildingModel, BuildingModel, bool>((m1, m2) => m1.Id == m2.Id));
                                    content.AddAttribute(167, "ItemName", new Func<BuildingModel, string>(i => i.Name));
                                    content.AddAttribute(168, "ItemId", new Func<BuildingModel, string>(i => i.Id));
                                    // The search compares upper-cased name and term, so it ignores
                                    // case; items with a blank name never match.
                                    content.AddAttribute(169, "SearchFilter", new Func<BuildingModel, string, bool>((i, t) => !string.IsNullOrWhiteSpace(i.Name) && i.Name.ToUpper().Contains(t.ToUpper())));
                                    content.AddAttribute(170, "OnAssignedListUpdated", new Action<List<BuildingModel>>(OnBuildingsAssigned));
                                    content.AddAttribute(171, "OnUnassignedListUpdated", new Action<List<BuildingModel>>(OnBuildingsUnassigned));
                                    content.AddAttribute(172, "UnassignedList", unassignedBuildings);
                                    content.AddAttribute(173, "AssignedList", assignedBuildings);
                                    content.CloseComponent();
                                }
                            }));
                            tabs.AddComponentReferenceCapture(174, value => assignBuildingsTab = (Tab)value);
                            tabs.CloseComponent();

                            tabs.OpenComponent<Tab>(176);
                            tabs.AddAttribute(177, "Title", T["AssignedSurveyTemplatesField|Assign Survey Templates"].Value);
                            tabs.AddAttribute(178, "Icon", "far fa-poll-h");
                            tabs.AddAttribute(179, "OnTabSelected", EventCallback.Factory.Create(this, SurveyTemplateTabSelected));
                            tabs.AddAttribute(180, "ChildContent", (RenderFragment)(content =>
                            {
                                // Unlike the building and pin template tabs, this list box renders
                                // with no null check, so before its first load it receives null
                                // working lists.
                                content.OpenComponent<DualListbox<SurveyTemplateModel>>(181);
                                content.AddAttribute(182, "CurrentAssignedList", baseAssignedSurveyTemplates);
                                content.AddAttribute(183, "CurrentUnassignedList", baseUnassignedSurveyTemplates);
                                content.AddAttribute(184, "IsInstance", new Func<SurveyTemplateModel, SurveyTemplateModel, bool>((m1, m2) => m1.Id == m2.Id));
                                content.AddAttribute(185, "ItemName", new Func<SurveyTemplateModel, string>(i => i.Name));
                                content.AddAttribute(186, "ItemId", new Func<SurveyTemplateModel, string>(i => i.Id));
                                content.AddAttribute(187, "SearchFilter", new Func<SurveyTemplateModel, string, bool>((i, t) => !string.IsNullOrWhiteSpace(i.Name) && i.Name.ToUpper().Contains(t.ToUpper())));
                                content.AddAttribute(188, "OnAssignedListUpdated", new Action<List<SurveyTemplateModel>>(OnSurveyTemplatesAssigned));
                                content.AddAttribute(189, "OnUnassignedListUpdated", new Action<List<SurveyTemplateModel>>(OnSurveyTemplatesUnassigned));
                                content.AddAttribute(190, "UnassignedList", unassignedSurveyTemplates);
                                content.AddAttribute(191, "AssignedList", assignedSurveyTemplates);
                                content.CloseComponent();
                            }));
                            tabs.AddComponentReferenceCapture(192, value => assignSurveyTemplatesTab = (Tab)value);
                            tabs.CloseComponent();

                            tabs.OpenComponent<Tab>(194);
                            tabs.AddAttribute(195, "Title", T["AssignedPinTemplatesField|Assign Pin Templates"].Value);
                            tabs.AddAttribute(196, "Icon", "far fa-map-marker");
                            tabs.AddAttribute(197, "OnTabSelected", EventCallback.Factory.Create(this, PinTemplateTabSelected));
                            tabs.AddAttribute(198, "ChildContent", (RenderFragment)(content =>
                            {
                                if (unassignedPinTemplates != null && assignedPinTemplates != null)
                                {
                                    content.OpenComponent<DualListbox<PinTemplateModel>>(199);
                                    content.AddAttribute(200, "CurrentAssignedList", baseAssignedPinTemplates);
                                    content.AddAttribute(201, "CurrentUnassignedList", baseUnassignedPinTemplates);
                                    content.AddAttribute(202, "IsInstance", new Func<PinTemplateModel, PinTemplateModel, bool>((m1, m2) => m1.Id == m2.Id));
                                    content.AddAttribute(203, "ItemName", new Func<PinTemplateModel, string>(i => i.Name));
                                    content.AddAttribute(204, "ItemId", new Func<PinTemplateModel, string>(i => i.Id));
                                    content.AddAttribute(205, "SearchFilter", new Func<PinTemplateModel, string, bool>((i, t) => !string.IsNullOrWhiteSpace(i.Name) && i.Name.ToUpper().Contains(t.ToUpper())));
                                    content.AddAttribute(206, "OnAssignedListUpdated", new Action<List<PinTemplateModel>>(OnPinTemplatesAssigned));
                                    content.AddAttribute(207, "OnUnassignedListUpdated", new Action<List<PinTemplateModel>>(OnPinTemplatesUnassigned));
                                    content.AddAttribute(208, "UnassignedList", unassignedPinTemplates);
                                    content.AddAttribute(209, "AssignedList", assignedPinTemplates);
                                    // Pin templates that are defaults of the assigned survey
                                    // templates are marked read-only in the list box. IsReadOnly
                                    // reads defaultPinTemplates, which SelectDefaultPins sets in
                                    // the same PinTemplateTabSelected call that first fills these
                                    // lists.
                                    content.AddAttribute(210, "ItemReadOnly", new Func<PinTemplateModel, bool>(IsReadOnly));
                                    content.CloseComponent();
                                }
                            }));
                            tabs.AddComponentReferenceCapture(211, value => assignPinTemplatesTab = (Tab)value);
                            tabs.CloseComponent();

                            tabs.OpenComponent<Tab>(213);
                            tabs.AddAttribute(214, "Title", T["AssignedUsersField|Assign Users"].Value);
                            tabs.AddAttribute(215, "Icon", "far fa-user");
                            tabs.AddAttribute(216, "OnTabSelected", EventCallback.Factory.Create(this, UserTabSelected));
                            tabs.AddAttribute(217, "ChildContent", (RenderFragment)(content =>
                            {
                                // Rendered without a null check, like the survey template list
                                // box.
                                content.OpenComponent<DualListbox<UserModel>>(218);
                                content.AddAttribute(219, "CurrentAssignedList", baseAssignedUsers);
                                content.AddAttribute(220, "CurrentUnassignedList", baseUnassignedUsers);
                                content.AddAttribute(221, "IsInstance", new Func<UserModel, UserModel, bool>((m1, m2) => m1.Id == m2.Id));
                                content.AddAttribute(222, "ItemName", new Func<UserModel, string>(i => i.Name));
                                content.AddAttribute(223, "ItemId", new Func<UserModel, string>(i => i.Id));
                                content.AddAttribute(224, "SearchFilter", new Func<UserModel, string, bool>((i, t) => !string.IsNullOrWhiteSpace(i.Name) && i.Name.ToUpper().Contains(t.ToUpper())));
                                content.AddAttribute(225, "OnAssignedListUpdated", new Action<List<UserModel>>(OnUsersAssigned));
                                content.AddAttribute(226, "OnUnassignedListUpdated", new Action<List<UserModel>>(OnUsersUnassigned));
                                content.AddAttribute(227, "UnassignedList", unassignedUsers);
                                content.AddAttribute(228, "AssignedList", assignedUsers);
                                content.CloseComponent();
                            }));
                            tabs.AddComponentReferenceCapture(229, value => assignUsersTab = (Tab)value);
                            tabs.CloseComponent();
                        }
                    }));
                    body.AddComponentReferenceCapture(230, value => tabContainer = (TabContainer)value);
                    body.CloseComponent();
                }
            }));
            builder.AddAttribute(231, "Footer", (RenderFragment)(footer =>
            {
                // Save calls HandleValidSubmit directly through onclick. The footer is a separate
                // fragment from the EditForm, and HandleValidSubmit does not call Validate on the
                // edit context; errors come back from the server through the WebServiceValidator.
                footer.OpenElement(232, "button");
                footer.AddAttribute(233, "type", "submit");
                footer.AddAttribute(234, "class", "btn btn-success text-white");
                footer.AddAttribute(235, "onclick", EventCallback.Factory.Create(this, HandleValidSubmit));
                footer.AddContent(236, T["Globsal_Save|Save"].Value);
                footer.CloseElement();
                // Close resolves the modal with Ok(false), which a caller can tell apart from the
                // Ok(true) that a successful save returns.
                footer.OpenElement(238, "button");
                footer.AddAttribute(239, "type", "button");
                footer.AddAttribute(240, "class", "btn btn-danger text-white");
                footer.AddAttribute(241, "onclick", EventCallback.Factory.Create(this, OnClose));
                footer.AddContent(242, T["Global_Close|Close"].Value);
                footer.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// True when the pin template's Id is among the current default pin templates. Each call
        /// projects Results to ids and scans them, so the cost grows with the number of defaults
        /// for every item checked.
        /// </summary>
        private bool IsReadOnly(PinTemplateModel pinTemplate)
        {
            return defaultPinTemplates.Results.Select(pt => pt.Id).Contains(pinTemplate.Id);
        }

        /// <summary>
        /// Gives _editContext a value before the project fetch in OnParametersSetAsync finishes;
        /// that later call replaces it with one built on the loaded or new model.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            _editContext = new EditContext(new ProjectModel());
        }

        /// <summary>
        /// State is loaded only while isFirstRender is true, so later parameter updates neither
        /// reload the project nor overwrite the user's edits.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();

            await ExecuteWithSpinner(async () =>
            {
                if (isFirstRender)
                {
                    //Get project model and set object
                    var result = await Client.GetAsync<QuerySingleton<ProjectModel>>(new GetProjectById { ProjectId = Id }, null);

                    _projectModel = result.Item;

                    if (_projectModel != null)
                    {
                        IsPinning = _projectModel.IsPinning;


                        // A combined enum value's ToString lists member names separated by ", ",
                        // so splitting on the comma and trimming yields one name per selected
                        // product, with None and blanks dropped. For example, a value printing as
                        // "A, B" becomes ["A", "B"], and one printing as None becomes an empty
                        // list.
                        _products = _projectModel.Products.ToString()
                        .Split(',').Select(x => x.Trim())
                                .Where(x=> !string.IsNullOrWhiteSpace(x) && x != Product.None.ToString()).ToList();
                    }
                    else
                    {
                        // No project came back, so the modal creates one: a client-generated GUID
                        // becomes the id used by the tab queries and sent with
                        // CreateUpdateProject, and pinning starts on so the assignment tabs are
                        // available.
                        _projectModel = new ProjectModel { Id = Guid.NewGuid().ToString() };

                        _projectModel.IsPinning = true;

                        isNew = true;
                    }

                    // Get product model for setting names
                    _productList = Enum.GetNames(typeof(Product))
                        .Where(p => p != Product.None.ToString()).ToList();

                    //Set edit context
                    _editContext = new EditContext(_projectModel);
                    // The modal instance gets the same EditContext that the form uses.
                    _ModalInstance.SetEditContext(_editContext);
                }
            });
        }

        /// <summary>
        /// Returns true only after a successful post and forced close. Switching pinning from on,
        /// as loaded, to off needs confirmation first, since the warning says pinning data will be
        /// deleted; declining leaves the modal open and returns false.
        /// </summary>
        protected async Task<bool> HandleValidSubmit()
        {
            var ValidSubmit = false;

            // Loaded true and now false asks for confirmation. Loaded false and now true, or
            // unchanged, saves directly.
            if ((!_projectModel.IsPinning) && (IsPinning))
            {
                var result = await Modal.Show<ConfirmModal>("Confirm Update", new
                {
                    Title = T["UpdateProjectWarning|Are you sure you want to do this?"].Value,
                    Message = T["UpdateProjectWarningMessage|This will delete all data associated with pinning on this project."].Value,
                    UseStandardModal = true
                }).Result;

                // Data is checked against true, so a dismissed confirm modal counts as No. Saving
                // goes ahead only when the user confirms.
                if (result.Data is true)
                {
                    ValidSubmit = true;
                }
            }
            else
            {
                ValidSubmit = true;
            }

            if (ValidSubmit)
            {
                // Errors from an earlier attempt are cleared first, so only those of the new
                // response are shown.
                _webServiceValidator.ClearErrors();

                try
                {
                    await ExecuteWithSpinner(async () =>
                    {
                        // DataGroupId must be null or a GUID string for Guid.Parse, and a parse
                        // failure is not a WebServiceException, so the catch below does not handle
                        // it. Products is sent as its integer value, and the change lists go as
                        // they stand.
                        await Client.PostAsync(new CreateUpdateProject
                        {
                            Id = _projectModel.Id,
                            Code = _projectModel.Code,
                            Name = _projectModel.Name,
                            Description = _projectModel.Description,
                            StartDate = _projectModel.StartDate,
                            EndDate = _projectModel.EndDate,
                            DataGroupId = _projectModel.DataGroupId == null ? null : Guid.Parse(_projectModel.DataGroupId),
                            BuildingsToAssign = buildingsToAssign,
                            BuildingsToUnassign = buildingsToUnassign,
                            SurveyTemplatesToAssign = surveyTemplatesToAssign,
                            SurveyTemplatesToUnassign = surveyTemplatesToUnassign,
                            UsersToAssign = usersToAssign,
                            UsersToUnassign = usersToUnassign,
                            PinTemplatesToAssign = pinTemplatesToAssign,
                            PinTemplatesToUnassign = pinTemplatesToUnassign,
                            IsPinning = _projectModel.IsPinning,
                            Products = (int)_projectModel.Products
                        });
                    });

                    // The modal closes only after the post completes without throwing.
                    await _ModalInstance.ForceCloseAsync(ModalResult.Ok(true));
                    return true;
                }
                catch (WebServiceException exception)
                {
                    _webServiceValidator.DisplayErrors(exception);
                }
            }
            return false;
        }

        protected async Task OnClose()
        {
            await _ModalInstance.CloseAsync(ModalResult.Ok(false));
        }

        /// <summary>
        /// Both queries run on every selection. The working lists are filled only the first time,
        /// keeping the user's moves, while the base snapshots are refreshed in place each time.
        /// </summary>
        private async Task BuildingTabSelected()
        {
            await ExecuteWithSpinner(async () =>
            {
                // The two requests are awaited one after the other, so the assigned query starts
                // only after the unassigned one returns.
                var getUnassignedBuildings = await
                    Client.GetAsync<QueryList<BuildingModel>>(new GetBuildingsByProject { Assigned = false, ProjectId = _projectModel.Id }, null);

                var getAssignedBuildings = await
                    Client.GetAsync<QueryList<BuildingModel>>(new GetBuildingsByProject { Assigned = true, ProjectId = _projectModel.Id }, null);

                if (unassignedBuildings == null)
                {
                    unassignedBuildings = new List<BuildingModel>();
                    unassignedBuildings.AddRange(getUnassignedBuildings.Results);
                }

                if (assignedBuildings == null)
                {
                    assignedBuildings = new List<BuildingModel>();
                    assignedBuildings.AddRange(getAssignedBuildings.Results);
                }

                baseUnassignedBuildings.Clear();
                baseUnassignedBuildings.AddRange(getUnassignedBuildings.Results);

                baseAssignedBuildings.Clear();
                baseAssignedBuildings.AddRange(getAssignedBuildings.Results);

                // The modal is flagged as changed after loading, even when nothing has been moved
                // yet.
                _ModalInstance.SetHasChanges();
            });

        }

        /// <summary>
        /// Same pattern as BuildingTabSelected, with the loading split into LoadSurveyTemplates so
        /// PinTemplateTabSelected can reuse it.
        /// </summary>
        private async Task SurveyTemplateTabSelected()
        {
            await ExecuteWithSpinner(async () =>
            {
                await LoadSurveyTemplates();
                _ModalInstance.SetHasChanges();
            });
        }

        /// <summary>
        /// Fetches the project's unassigned and assigned survey templates. The working lists are
        /// created once; the base snapshots are replaced in place on every call, so references held
        /// by the list box stay valid.
        /// </summary>
        private async Task LoadSurveyTemplates()
        {
            var getUnassignedSurveyTemplates = await
                Client.GetAsync<QueryList<SurveyTemplateModel>>(new GetSurveyTemplatesByProject { Scoped = true, Assigned = false, ProjectId = _projectModel.Id }, null);

            var getAssignedSurveyTemplates = await
                Client.GetAsync<QueryList<SurveyTemplateModel>>(new GetSurveyTemplatesByProject { Scoped = true, Assigned = true, ProjectId = _projectModel.Id }, null);

            if (unassignedSurveyTemplates == null)
            {
                unassignedSurveyTemplates = new List<SurveyTemplateModel>();
                unassignedSurveyTemplates.AddRange(getUnassignedSurveyTemplates.Results);
            }

            if (assignedSurveyTemplates == null)
            {
                assignedSurveyTemplates = new List<SurveyTemplateModel>();
                assignedSurveyTemplates.AddRange(getAssignedSurveyTemplates.Results);
            }

            baseUnassignedSurveyTemplates.Clear();
            baseUnassignedSurveyTemplates.AddRange(getUnassignedSurveyTemplates.Results);

            baseAssignedSurveyTemplates.Clear();
            baseAssignedSurveyTemplates.AddRange(getAssignedSurveyTemplates.Results);
        }

        /// <summary>
        /// Order matters: survey templates must be loaded before SelectDefaultPins reads
        /// assignedSurveyTemplates, and pin templates before the defaults are moved between the
        /// working lists.
        /// </summary>
        private async Task PinTemplateTabSelected()
        {
            await ExecuteWithSpinner(async () =>
            {
                await LoadSurveyTemplates();
                await LoadPinTemplates();
                await SelectDefaultPins();

                // Defaults still in the unassigned working list move to the assigned one. Example:
                // defaults {a, b}, unassigned {a, c} and assigned {d} give assigned {d, a} and
                // unassigned {c}. On later selections the moved defaults are already gone from the
                // unassigned list, so none are added twice.
                assignedPinTemplates.AddRange(unassignedPinTemplates.Where(pt => defaultPinTemplates.Results.Select(a => a.Id).Contains(pt.Id)));
                unassignedPinTemplates.RemoveAll(pt => defaultPinTemplates.Results.Select(a => a.Id).Contains(pt.Id));

                _ModalInstance.SetHasChanges();
            });
        }

        /// <summary>
        /// Same loading pattern as LoadSurveyTemplates: working lists filled once, base snapshots
        /// replaced in place on every call.
        /// </summary>
        private async Task LoadPinTemplates()
        {
            var getUnassignedPinTemplates = await
                Client.GetAsync<QueryList<PinTemplateModel>>(new GetPinTemplatesByProject { Assigned = false, ProjectId = _projectModel.Id }, null);

            var getAssignedPinTemplates = await
                Client.GetAsync<QueryList<PinTemplateModel>>(new GetPinTemplatesByProject { Assigned = true, ProjectId = _projectModel.Id }, null);

            if (unassignedPinTemplates == null)
            {
                unassignedPinTemplates = new List<PinTemplateModel>();
                unassignedPinTemplates.AddRange(getUnassignedPinTemplates.Results);
            }

            if (assignedPinTemplates == null)
            {
                assignedPinTemplates = new List<PinTemplateModel>();
                assignedPinTemplates.AddRange(getAssignedPinTemplates.Results);
            }

            baseUnassignedPinTemplates.Clear();
            baseUnassignedPinTemplates.AddRange(getUnassignedPinTemplates.Results);

            baseAssignedPinTemplates.Clear();
            baseAssignedPinTemplates.AddRange(getAssignedPinTemplates.Results);
        }

        /// <summary>
        /// Asks the server for the default pin templates of the assigned survey templates and
        /// queues each default that is neither assigned nor already queued.
        /// </summary>
        private async Task SelectDefaultPins()
        {
            // Ensures there is a list to project ids from; an empty one sends no ids.
            if (assignedSurveyTemplates == null)
            {
                assignedSurveyTemplates = new List<SurveyTemplateModel>();
            }

            // Each survey template Id must parse as a GUID for the request to be built.
            var qPins = await Client.PostAsync<GetDefaultPinTemplates, QueryList<PinTemplateModel>>(new GetDefaultPinTemplates
            {
                SurveyTemplateIds = assignedSurveyTemplates.Select(st => Guid.Parse(st.Id)).ToList()
            });

            defaultPinTemplates = qPins;

            if (!defaultPinTemplates.Results.IsNullOrEmpty())
            {
                // Filtering against both lists keeps repeated tab selections from queuing the same
                // template twice. Example: defaults {a, b, c}, assigned {a} and queued {b} add
                // only c.
                pinTemplatesToAssign.AddRange(defaultPinTemplates.Results.Where(pt => !assignedPinTemplates.Select(p => p.Id).Contains(pt.Id) && !pinTemplatesToAssign.Select(p => p.Id).Contains(pt.Id)));
            }
        }

        /// <summary>
        /// Same pattern as BuildingTabSelected for users: working lists filled once, base snapshots
        /// refreshed on each selection.
        /// </summary>
        private async Task UserTabSelected()
        {
            await ExecuteWithSpinner(async () =>
            {
                var getUnassignedUsers = await
                    Client.GetAsync<QueryList<UserModel>>(new GetUsersByProject { Assigned = false, ProjectId = _projectModel.Id }, null);

                var getAssignedUsers = await
                    Client.GetAsync<QueryList<UserModel>>(new GetUsersByProject { Assigned = true, ProjectId = _projectModel.Id }, null);

                if (unassignedUsers == null)
                {
                    unassignedUsers = new List<UserModel>();
                    unassignedUsers.AddRange(getUnassignedUsers.Results);
                }

                if (assignedUsers == null)
                {
                    assignedUsers = new List<UserModel>();
                    assignedUsers.AddRange(getAssignedUsers.Results);
                }

                baseUnassignedUsers.Clear();
                baseUnassignedUsers.AddRange(getUnassignedUsers.Results);

                baseAssignedUsers.Clear();
                baseAssignedUsers.AddRange(getAssignedUsers.Results);

                _ModalInstance.SetHasChanges();
            });
        }

        /// <summary>
        /// Stores only the group's Id; the save converts it with Guid.Parse.
        /// </summary>
        private void OnDataGroupSelected(DataGroupModel dataGroup)
        {
            _projectModel.DataGroupId = dataGroup.Id;
        }

        /// <summary>
        /// Drops all four pinning tabs from the container whichever way the flag changed; when it
        /// turns on, the IsPinning block in BuildingRenderTree renders them again.
        /// </summary>
        private void OnPinningChanged()
        {
            tabContainer.RemoveTab(assignUsersTab);
            tabContainer.RemoveTab(assignSurveyTemplatesTab);
            tabContainer.RemoveTab(assignBuildingsTab);
            tabContainer.RemoveTab(assignPinTemplatesTab);
        }

        /// <summary>
        /// Each list box callback replaces the whole change list with the one reported and flags
        /// unsaved changes; nothing is merged.
        /// </summary>
        private void OnBuildingsAssigned(List<BuildingModel> buildings)
        {
            buildingsToAssign = buildings;
            _ModalInstance.SetHasChanges();
        }

        private void OnBuildingsUnassigned(List<BuildingModel> buildings)
        {
            buildingsToUnassign = buildings;
            _ModalInstance.SetHasChanges();
        }

        private void OnSurveyTemplatesAssigned(List<SurveyTemplateModel> surveyTemplates)
        {
            surveyTemplatesToAssign = surveyTemplates;
            _ModalInstance.SetHasChanges();
        }

        private async void OnSurveyTemplatesUnassigned(List<SurveyTemplateModel> surveyTemplates)
        {
            surveyTemplatesToUnassign = surveyTemplates;
            _ModalInstance.SetHasChanges();
        }

        private void OnUsersAssigned(List<UserModel> user)
        {
            usersToAssign = user;
            _ModalInstance.SetHasChanges();
        }

        private void OnUsersUnassigned(List<UserModel> user)
        {
            usersToUnassign = user;
            _ModalInstance.SetHasChanges();
        }

        /// <summary>
        /// Rebuilds Products from the full selection: it resets to None, then adds each parsed
        /// member's integer value. Example: if None is 0 and the selected members are 1 and 4, the
        /// result is 5. The names come from _productList, which holds only Product member names, so
        /// Enum.Parse receives known names.
        /// </summary>
        private void OnProductsChanged(List<string> selectedProducts)
        {
            _projectModel.Products = Product.None;

            foreach (var product in selectedProducts)
            {
                _projectModel.Products += (int)(Product)Enum.Parse(typeof(Product), product);
            }

            _ModalInstance.SetHasChanges();
        }

        /// <summary>
        /// Replacing the list here also replaces any defaults SelectDefaultPins had queued in
        /// pinTemplatesToAssign with the list the list box reports.
        /// </summary>
        private void OnPinTemplatesAssigned(List<PinTemplateModel> pinTemplate)
        {
            pinTemplatesToAssign = pinTemplate;
            _ModalInstance.SetHasChanges();
        }

        private void OnPinTemplatesUnassigned(List<PinTemplateModel> pinTemplate)
        {
            pinTemplatesToUnassign = pinTemplate;
            _ModalInstance.SetHasChanges();
        }
    }
}
