/*
 * Edits one survey template inside a modal dialog. Loading creates a CreateUpdateSurveyTemplate
 * command: an existing template is copied into it, or a new one is made. The render methods bind
 * every input to that command, so edits change it in place, and HandleValidSubmit posts it. Some
 * state lives beside the command: six tri-state strings that mirror SurveyConfig overrides, report
 * and role lists for the selects, and two pairs of project lists behind a DualListbox. The order
 * matters. OnInitializedAsync sets a placeholder EditContext, OnParametersSetAsync loads and
 * builds the command, and the form renders only after that. Projects load when their tab is
 * selected, and save adjusts the command just before posting.
 */
using System.Linq.Expressions;
using Humanizer;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Shared.Components.Administration;
using Velvobex.Portal.Blazor.Shared.Components.Displays;
using Velvobex.Portal.Blazor.Shared.Components.Inputs;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;
using Velvobex.Portal.Blazor.Shared.Extensions;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Domain.Authorisation.Models;
using Velvobex.Portal.ServiceModel.Domain.Authorisation.Queries;
using Velvobex.Portal.ServiceModel.Domain.Customer.Models;
using Velvobex.Portal.ServiceModel.Domain.Customer.Queries;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Models;
using Velvobex.Portal.ServiceModel.Domain.Resources.Models;
using Velvobex.Portal.ServiceModel.Domain.Resources.Queries;
using Velvobex.Portal.ServiceModel.Domain.Projects.Models;
using Velvobex.Portal.ServiceModel.Domain.Projects.Queries;
using Velvobex.Portal.ServiceModel.Domain.Survey.Commands;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;
using Velvobex.Portal.ServiceModel.Domain.Survey.Queries;
using Velvobex.Portal.ServiceModel.Extensions;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;

namespace Velvobex.Portal.Blazor.Modals.Administration.Surveys;

/// <summary>
/// The component builds its whole render tree in code. The Modal attribute gives it a title and an
/// extra-large size.
/// </summary>
[Modal("Survey Template Modal", ModalSize.ExtraLarge)]
public class SurveyTemplateModal : VelvobexComponentBase
{
    /// <summary>
    /// Cascaded from the modal host. It receives the EditContext, is flagged when project
    /// assignments change, and is used to close the dialog with or without a result.
    /// </summary>
    [CascadingParameter]
    private ModalInstance _ModalInstance { get; set; } = null!;

    [Inject]
    private IStringLocalizer<SurveyTemplateModal> T { get; set; } = null!;

    /// <summary>
    /// Id of the template to edit. It goes to GetSurveyTemplate and to both project queries, and
    /// LoadReports parses it with Guid.Parse. It must therefore be a GUID string even when no
    /// template exists yet, or loading throws FormatException.
    /// </summary>
    [Parameter]
    public string Id { get; set; } = null!;

    [Parameter]
    public Dictionary<string, string> Products { get; set; } = null!;

    /// <summary>
    /// Product codes offered in the product select. Each is displayed by turning '-' into '_' and
    /// parsing the result as a SurveyTemplateProduct member, so a code with no matching member
    /// makes Enum.Parse throw during render.
    /// </summary>
    [Parameter, EditorRequired]
    public List<string> productList { get; set; } = null!;

    /// <summary>
    /// Starts as a context over a blank command and is replaced by one over _updateSurveyTemplate
    /// once loading finishes. The EditForm, the validators and the modal instance all work with the
    /// current one.
    /// </summary>
    private EditContext _editContext = null!;
    /// <summary>
    /// The command that every input writes into and that HandleValidSubmit posts. It stays null
    /// until OnParametersSetAsync has loaded or created it, and RenderBody shows no form while it
    /// is null.
    /// </summary>
    private CreateUpdateSurveyTemplate _updateSurveyTemplate = null!;
    /// <summary>
    /// Captured by component reference when the form renders. HandleValidSubmit clears it before
    /// each save and fills it from a WebServiceException.
    /// </summary>
    private WebServiceValidator _webServiceValidator = null!;
    private AuthenticationState _authenticationState = null!;
    private CustomerModel _customer = null!;
    /// <summary>
    /// Choices for the default-report select. After LoadReports, index 0 holds a placeholder entry
    /// that has only its localized Name set.
    /// </summary>
    private QueryList<ResourceModel> _reportsList = new QueryList<ResourceModel>();
    /// <summary>
    /// Roles offered to the approval-level selects. LoadRoles fills it during the first load,
    /// before the form renders.
    /// </summary>
    private QueryList<RoleModel> _nonSystemRoleList = null!;
    private RoleModel _roleModel = null!;

    /// <summary>
    /// The base lists mirror the server's assignment and are refilled on every projects tab
    /// selection. The working lists below are created once and then kept, so moves made in the
    /// DualListbox survive tab switches. projectsToAssign and projectsToUnassign are replaced by
    /// the DualListbox callbacks and sent with the save.
    /// </summary>
    public List<ProjectModel> baseUnassignedProjects = new();
    public List<ProjectModel> baseAssignedProjects = new();
    public List<ProjectModel> unassignedProjects = null!;
    public List<ProjectModel> assignedProjects = null!;
    public List<ProjectModel> projectsToAssign = new();
    public List<ProjectModel> projectsToUnassign = new();

    /// <summary>
    /// Each field holds the selected tri-state value of one SurveyConfig override, as one of the
    /// _surveyPropertyOptions values. LoadSurveyProperties sets them for an existing template; for
    /// a new template they stay null until the user picks.
    /// </summary>
    private string _selectedShowSurveyDetailsOption = null!;
    private string _selectedEnableAnswerDetailsOption = null!;
    private string _selectedEnableAnswerPicturesOption = null!;
    private string _selectedEnableCorrectiveActionsOption = null!;
    private string _selectedEnableDeleteOption = null!;
    private string _selectedEnableSendToServerOption = null!;
    private string _selectedCopyIndicatorOption = null!;
    private string _selectedProduct = null!;
    /// <summary>
    /// Maps display label to stored option string. The selects list the values and show the key
    /// found by reverse lookup, so the values must stay distinct. The empty value means no
    /// override. Example: a SurveyConfig value of false becomes "False" and is shown as Disabled.
    /// </summary>
    private Dictionary<string, string> _surveyPropertyOptions = new Dictionary<string, string>
    {
        { "Default", "" },
        { "Enabled", "True" },
        { "Disabled", "False" },
    };
    private List<string> _resetCopyIndicatorOptions = new List<string>
    {
        "Leave as is",
        "Reset all to 'copy'",
        "Reset all to 'do not copy'",
    };

    /// <summary>
    /// Wraps everything in ModalComponent with three fragments: an inline header, RenderBody and
    /// RenderFooter. Sequence numbers are fixed per source position across all the helper methods
    /// so that Blazor's diff can match frames between renders. The footer starts at 495, above
    /// every number the body uses.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ModalComponent>(0);
        builder.AddAttribute(1, "Header", (RenderFragment)(header =>
        {
            header.OpenElement(2, "h5");
            header.AddAttribute(3, "class", "modal-title");
            header.AddContent(4, T["SurveyTemplateLabel|Survey Template"].Value);
            header.CloseElement();
        }));
        builder.AddAttribute(5, "Body", (RenderFragment)RenderBody);
        builder.AddAttribute(495, "Footer", (RenderFragment)RenderFooter);
        builder.CloseComponent();
    }

    /// <summary>
    /// Always emits the Block component and captures its instance into the inherited Block
    /// property. The tabbed form appears only once _updateSurveyTemplate exists, so a render before
    /// loading finishes shows just the Block.
    /// </summary>
    private void RenderBody(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Block>(6);
        builder.AddAttribute(7, "ShowOnLoad", false);
        builder.AddComponentReferenceCapture(8, value => Block = (Block)value);
        builder.CloseComponent();

        if (_updateSurveyTemplate != null)
        {
            builder.OpenComponent<TabContainer>(9);
            builder.AddAttribute(10, "Tabs", (RenderFragment)(tabs =>
            {
                tabs.OpenComponent<EditForm>(11);
                tabs.AddAttribute(12, "EditContext", _editContext);
                // The fragment ignores its EditContext argument and returns RenderForm, which
                // reads the command fields directly. The EditForm itself is driven by
                // _editContext.
                tabs.AddAttribute(13, "ChildContent", (RenderFragment<EditContext>)(context => RenderForm));
                tabs.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }

    private void RenderForm(RenderTreeBuilder builder)
    {
        // These validators sit inside the EditForm, so they attach to its cascaded EditContext.
        // Data-annotation errors, server errors pushed through WebServiceValidator, and a summary
        // of both all show here.
        builder.OpenComponent<DataAnnotationsValidator>(14);
        builder.CloseComponent();
        builder.OpenComponent<WebServiceValidator>(16);
        builder.AddComponentReferenceCapture(17, value => _webServiceValidator = (WebServiceValidator)value);
        builder.CloseComponent();
        builder.OpenComponent<ValidationSummary>(19);
        builder.CloseComponent();

        builder.OpenComponent<Tab>(21);
        builder.AddAttribute(22, "Title", T["DetailsField|Details"].Value);
        builder.AddAttribute(23, "Icon", "far fa-info");
        builder.AddAttribute(24, "ChildContent", (RenderFragment)RenderDetailsTab);
        builder.CloseComponent();

        builder.OpenComponent<Tab>(114);
        builder.AddAttribute(115, "Title", T["PropertiesField|Template Properties"].Value);
        builder.AddAttribute(116, "Icon", "far fa-sliders-h");
        builder.AddAttribute(117, "ChildContent", (RenderFragment)RenderPropertiesTab);
        builder.CloseComponent();

        // The Approvals tab exists only when the customer has the approvals feature.
        // OnParametersSetAsync also forces approvals off when the feature is missing, so a
        // template saved without the tab keeps approvals disabled.
        if (_customer.Features.Survey.I.EnableSurveyApprovals)
        {
            builder.OpenComponent<Tab>(383);
            builder.AddAttribute(384, "Title", T["AuthorisationField|Approvals"].Value);
            builder.AddAttribute(385, "Icon", "far fa-key");
            builder.AddAttribute(386, "ChildContent", (RenderFragment)RenderApprovalsTab);
            builder.CloseComponent();
        }

        builder.OpenComponent<Tab>(479);
        builder.AddAttribute(480, "Title", T["AssignedPinningProjectsField|Assign Pinning Projects"].Value);
        builder.AddAttribute(481, "Icon", "far fa-layer-plus");
        // Projects are fetched only when this tab is selected. Until then the DualListbox receives
        // null working lists and empty base lists.
        builder.AddAttribute(482, "OnTabSelected", EventCallback.Factory.Create(this, OnProjectsTabSelected));
        builder.AddAttribute(483, "ChildContent", (RenderFragment)RenderProjectsTab);
        builder.CloseComponent();
    }

    /// <summary>
    /// Details tab: name, description, survey type, product and data group. Each text input gets
    /// the binding triple from AddBinding and a ValidationMessage for the same expression, so field
    /// errors show under each input.
    /// </summary>
    private void RenderDetailsTab(RenderTreeBuilder builder)
    {
        builder.OpenElement(25, "div");
        builder.AddAttribute(26, "class", "row");
        builder.OpenElement(27, "div");
        builder.AddAttribute(28, "class", "col-md-12");
        builder.OpenElement(29, "div");
        builder.AddAttribute(30, "class", "form-group");
        builder.OpenElement(31, "label");
        builder.AddContent(32, T["NameLabel|Name"].Value);
        builder.AddContent(33, ":");
        builder.CloseElement();
        builder.OpenComponent<InputText>(35);
        builder.AddAttribute(36, "type", "type");
        builder.AddAttribute(37, "class", "form-control");
        // AddBinding uses sequence numbers 38 to 40 and the validation message uses 42 and 43.
        // That spacing is the pattern for every input that follows.
        AddBinding(builder, 38, _updateSurveyTemplate.Name, v => _updateSurveyTemplate.Name = v, () => _updateSurveyTemplate.Name);
        builder.CloseComponent();
        RenderValidationMessage(builder, 42, () => _updateSurveyTemplate.Name);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(45, "div");
        builder.AddAttribute(46, "class", "row");
        builder.OpenElement(47, "div");
        builder.AddAttribute(48, "class", "col-md-12");
        builder.OpenElement(49, "div");
        builder.AddAttribute(50, "class", "form-group");
        builder.OpenElement(51, "label");
        builder.AddContent(52, T["DescriptionLabel|Description"].Value);
        builder.AddContent(53, ":");
        builder.CloseElement();
        builder.OpenComponent<InputTextArea>(55);
        builder.AddAttribute(56, "type", "text");
        builder.AddAttribute(57, "rows", "2");
        builder.AddAttribute(58, "class", "form-control");
        AddBinding(builder, 59, _updateSurveyTemplate.Description, v => _updateSurveyTemplate.Description = v, () => _updateSurveyTemplate.Description);
        builder.CloseComponent();
        RenderValidationMessage(builder, 63, () => _updateSurveyTemplate.Description);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(66, "div");
        builder.AddAttribute(67, "class", "row");
        builder.OpenElement(68, "div");
        builder.AddAttribute(69, "class", "col-md-4");
        builder.OpenElement(70, "div");
        builder.AddAttribute(71, "class", "form-group");
        builder.OpenElement(72, "label");
        builder.AddContent(73, T["SurveyTypeLabel|Survey Type"].Value);
        builder.AddContent(74, ":");
        builder.CloseElement();
        builder.OpenComponent<InputText>(76);
        builder.AddAttribute(77, "type", "type");
        builder.AddAttribute(78, "class", "form-control");
        AddBinding(builder, 79, _updateSurveyTemplate.SurveyType, v => _updateSurveyTemplate.SurveyType = v, () => _updateSurveyTemplate.SurveyType);
        builder.CloseComponent();
        RenderValidationMessage(builder, 83, () => _updateSurveyTemplate.SurveyType);
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(86, "div");
        builder.AddAttribute(87, "class", "col-md-4");
        builder.OpenElement(88, "div");
        builder.AddAttribute(89, "class", "form-group");
        builder.OpenElement(90, "label");
        builder.AddContent(91, T["SurveyProductLabel|Survey Product"].Value);
        builder.AddContent(92, ":");
        builder.CloseElement();
        // The selected product is passed as the raw stored string. OnProductSelected writes the
        // choice back with '_' turned into '-'.
        builder.OpenComponent<DynamicSelect<string>>(94);
        builder.AddAttribute(95, "FieldName", "Product");
        builder.AddAttribute(96, "SelectedItem", _updateSurveyTemplate.Product);
        builder.AddAttribute(97, "Items", (IEnumerable<string>)productList);
        builder.AddAttribute(98, "OnSelectedItemChanged", EventCallback.Factory.Create<string>(this, OnProductSelected));
        builder.AddAttribute(99, "DefaultText", T["SelectProductLabel|Select Product"].Value);
        // Display text for each code: '-' is replaced by '_' so the code can name an enum member,
        // then the enum description is humanized and title-cased. Example: a code "x-y" is parsed
        // as member x_y. Enum.Parse throws ArgumentException when no such member exists.
        builder.AddAttribute(100, "Item", (RenderFragment<string>)(productCode => item =>
            item.AddContent(101, Enum.Parse<SurveyTemplateProduct>(productCode.Replace('-', '_')).ToDescription().Humanize().ToTitleCase())));
        builder.CloseComponent();
        RenderValidationMessage(builder, 103, () => _updateSurveyTemplate.Product);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(105, "<hr>");
        builder.OpenElement(106, "div");
        builder.AddAttribute(107, "class", "row");
        builder.OpenElement(108, "div");
        builder.AddAttribute(109, "class", "col-md-12");
        // The data group picker receives the current id as text and reports the chosen group
        // through OnDataGroupSelected.
        builder.OpenComponent<DataGroupSelect>(110);
        builder.AddAttribute(111, "ValueChanged", EventCallback.Factory.Create<DataGroupModel>(this, OnDataGroupSelected));
        builder.AddAttribute(112, "Id", _updateSurveyTemplate.DataGroupId.ToString());
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Properties tab. templateConfig is read once to supply the current values. Setters and
    /// validation expressions go through _updateSurveyTemplate.TemplateConfig, so they follow the
    /// command's config object.
    /// </summary>
    private void RenderPropertiesTab(RenderTreeBuilder builder)
    {
        var templateConfig = _updateSurveyTemplate.TemplateConfig;

        builder.OpenElement(118, "div");
        builder.AddAttribute(119, "class", "row");
        builder.OpenElement(120, "div");
        builder.AddAttribute(121, "class", "col-md-3");
        builder.OpenElement(122, "div");
        builder.AddAttribute(123, "class", "custom-control custom-checkbox");
        // RenderCheckbox takes sequence numbers 124 to 129, the InputCheckbox plus its three
        // binding frames. The label comes at 131, and its for attribute must match the id passed
        // in.
        RenderCheckbox(builder, 124, "LocationAutofillEnabled", _updateSurveyTemplate.LocationAutofillEnabled, v => _updateSurveyTemplate.LocationAutofillEnabled = v, () => _updateSurveyTemplate.LocationAutofillEnabled);
        builder.AddMarkupContent(131, "<label class=\"custom-control-label mt-1\" for=\"LocationAutofillEnabled\">Location Auto Fill</label>");
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(133, "div");
        builder.AddAttribute(134, "class", "col-md-9");
        builder.OpenComponent<InputText>(135);
        builder.AddAttribute(136, "type", "text");
        builder.AddAttribute(137, "class", "form-control");
        // The expression input stays bound while it is disabled. Its text is kept until save, which
        // clears it if the checkbox is off.
        builder.AddAttribute(138, "disabled", !_updateSurveyTemplate.LocationAutofillEnabled);
        builder.AddAttribute(139, "placeholder", !_updateSurveyTemplate.LocationAutofillEnabled ? "Manual Entry" : "Enter auto fill key expression");
        AddBinding(builder, 140, templateConfig.LocationAutofill, v => _updateSurveyTemplate.TemplateConfig.LocationAutofill = v, () => _updateSurveyTemplate.TemplateConfig.LocationAutofill);
        builder.CloseComponent();
        RenderValidationMessage(builder, 144, () => _updateSurveyTemplate.TemplateConfig.LocationAutofill);
        builder.AddMarkupContent(147, "<p class=\"mt-2\">Location on audit details can be filled automatically from audit answers. Use question names in curly brackets to specify format string, e.g. {Question1}\\n{Question2}, {Question3}</p>");
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(148, "<hr>");
        builder.OpenElement(149, "div");
        builder.AddAttribute(150, "class", "row");
        builder.AddMarkupContent(151, "<div class=\"col-md-3\"><label class=\"mt-1\" for=\"BuildingString\">Building Reference</label></div>");
        builder.OpenElement(152, "div");
        builder.AddAttribute(153, "class", "col-md-9");
        builder.OpenComponent<InputText>(154);
        builder.AddAttribute(155, "id", "BuildingReference");
        builder.AddAttribute(156, "type", "text");
        builder.AddAttribute(157, "class", "form-control");
        // The building and coordinates question names are plain text with no enabling checkbox, so
        // whatever is typed, including nothing, is saved as it is.
        AddBinding(builder, 158, templateConfig.BuildingQuestionName, v => _updateSurveyTemplate.TemplateConfig.BuildingQuestionName = v, () => _updateSurveyTemplate.TemplateConfig.BuildingQuestionName);
        builder.CloseComponent();
        RenderValidationMessage(builder, 162, () => _updateSurveyTemplate.TemplateConfig.BuildingQuestionName);
        builder.AddMarkupContent(165, "<p class=\"mt-2\">Question name that will be used for populating Building Reference for audits</p>");
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(166, "<hr>");
        builder.OpenElement(167, "div");
        builder.AddAttribute(168, "class", "row");
        builder.AddMarkupContent(169, "<div class=\"col-md-3\"><label class=\"mt-1\" for=\"CoordinatesAutofill\">Coordinates Auto Fill</label></div>");
        builder.OpenElement(170, "div");
        builder.AddAttribute(171, "class", "col-md-9");
        builder.OpenComponent<InputText>(172);
        builder.AddAttribute(173, "type", "text");
        builder.AddAttribute(174, "class", "form-control");
        AddBinding(builder, 175, templateConfig.CoordinatesQuestionName, v => _updateSurveyTemplate.TemplateConfig.CoordinatesQuestionName = v, () => _updateSurveyTemplate.TemplateConfig.CoordinatesQuestionName);
        builder.CloseComponent();
        RenderValidationMessage(builder, 179, () => _updateSurveyTemplate.TemplateConfig.CoordinatesQuestionName);
        builder.AddMarkupContent(182, "<p class=\"mt-2\">Coordinates on audit details can be filled automatically from a location audit answer. Enter question name to read value from</p>");
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(183, "<hr>");
        builder.OpenElement(184, "div");
        builder.AddAttribute(185, "class", "row");
        builder.OpenElement(186, "div");
        builder.AddAttribute(187, "class", "col-md-3");
        builder.OpenElement(188, "div");
        builder.AddAttribute(189, "class", "custom-control custom-checkbox");
        // ScoringEnabled is a plain flag on the command with no dependent input.
        RenderCheckbox(builder, 190, "ScoringEnabled", _updateSurveyTemplate.ScoringEnabled, v => _updateSurveyTemplate.ScoringEnabled = v, () => _updateSurveyTemplate.ScoringEnabled);
        builder.AddMarkupContent(197, "<label class=\"custom-control-label\" for=\"ScoringEnabled\">Enable Scoring</label>");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(198, "<hr>");
        builder.OpenElement(199, "div");
        builder.AddAttribute(200, "class", "row");
        builder.OpenElement(201, "div");
        builder.AddAttribute(202, "class", "col-md-3");
        builder.OpenElement(203, "div");
        builder.AddAttribute(204, "class", "custom-control custom-checkbox");
        RenderCheckbox(builder, 205, "AutofillEnabled", _updateSurveyTemplate.AutofillEnabled, v => _updateSurveyTemplate.AutofillEnabled = v, () => _updateSurveyTemplate.AutofillEnabled);
        builder.AddMarkupContent(212, "<label class=\"custom-control-label mt-1\" for=\"AutofillEnabled\">Enable Auto Fill</label>");
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(214, "div");
        builder.AddAttribute(215, "class", "col-md-9");
        builder.OpenComponent<InputText>(216);
        builder.AddAttribute(217, "type", "text");
        builder.AddAttribute(218, "class", "form-control");
        // Disabled state and placeholder both follow AutofillEnabled. Unlike the location
        // expression, HandleValidSubmit does not clear AutofillExpression when the box is off.
        builder.AddAttribute(219, "disabled", !_updateSurveyTemplate.AutofillEnabled);
        builder.AddAttribute(220, "placeholder", !_updateSurveyTemplate.AutofillEnabled ? "Manual Entry" : "Enter auto fill key expression");
        AddBinding(builder, 221, _updateSurveyTemplate.AutofillExpression, v => _updateSurveyTemplate.AutofillExpression = v, () => _updateSurveyTemplate.AutofillExpression);
        builder.CloseComponent();
        RenderValidationMessage(builder, 225, () => _updateSurveyTemplate.AutofillExpression);
        builder.AddMarkupContent(228, "<p class=\"mt-2\">When creating an audit the user will be offered the ability to automatically fill the audit from a previously completed audit. Use question names in curly brackets to specify key fields for auto fill, e.g. {Question1}\\n{Question2}, {Question3}</p>");
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(229, "<hr>");
        builder.OpenElement(230, "div");
        builder.AddAttribute(231, "class", "row");
        builder.AddMarkupContent(232, "<div class=\"col-md-3\"><label class=\"mt-1\" for=\"DefaultReport\">Default Report</label></div>");
        builder.OpenElement(233, "div");
        builder.AddAttribute(234, "class", "col-md-9");
        // The default-report select appears only when _reportsList is non-null. The field starts
        // as an empty QueryList and LoadReports fills it.
        if (_reportsList != null)
        {
            // On every render the selected report is swapped for the list entry with the same Id,
            // so SelectedItem is one of the Items instances. If nothing matches, DefaultReport
            // becomes null, and that null is what a save then posts.
            _updateSurveyTemplate.DefaultReport = _reportsList.Results.FirstOrDefault(c => c.Id == _updateSurveyTemplate.DefaultReport?.Id);
            builder.OpenComponent<DynamicSelect<ResourceModel>>(235);
            builder.AddAttribute(236, "FieldName", "DefaultReportId");
            builder.AddAttribute(237, "SelectedItem", _updateSurveyTemplate.DefaultReport);
            // Items are matched by Id rather than by reference, because reloads produce new
            // instances.
            builder.AddAttribute(238, "IsInstance", new Func<ResourceModel, ResourceModel, bool>((r1, r2) => r1.Id == r2.Id));
            builder.AddAttribute(239, "Items", (IEnumerable<ResourceModel>)_reportsList.Results);
            builder.AddAttribute(240, "OnSelectedItemChanged", EventCallback.Factory.Create<ResourceModel>(this, OnDefaultReportSelected));
            builder.AddAttribute(241, "DefaultText", T["SelectDefaultReport..."].Value);
            // Case-insensitive substring match done by upper-casing both sides. Reports with a
            // null or blank name never match a search.
            builder.AddAttribute(242, "SearchFilter", new Func<ResourceModel, string, bool>((r, search) => !string.IsNullOrWhiteSpace(r.Name) && r.Name.ToUpper().Contains(search.ToUpper())));
            builder.AddAttribute(243, "Item", (RenderFragment<ResourceModel>)(report => item => item.AddContent(244, report.Name)));
            builder.CloseComponent();
        }
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(245, "<hr>");
        builder.OpenElement(246, "div");
        builder.AddAttribute(247, "class", "row");
        builder.OpenElement(248, "div");
        builder.AddAttribute(249, "class", "col-md-3");
        builder.OpenElement(250, "div");
        builder.AddAttribute(251, "class", "custom-control custom-checkbox");
        RenderCheckbox(builder, 252, "Locked", templateConfig.Locked, v => _updateSurveyTemplate.TemplateConfig.Locked = v, () => _updateSurveyTemplate.TemplateConfig.Locked);
        builder.AddMarkupContent(259, "<label class=\"custom-control-label mt-1\" for=\"Locked\">Lock On Completion</label>");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(261, "<div class=\"col-md-9\"><p class=\"mt-1\">Prevent users with supervisor role from reverting audits from completed state back to progress</p></div>");
        builder.CloseElement();

        builder.AddMarkupContent(262, "<hr>");
        builder.OpenElement(263, "div");
        builder.AddAttribute(264, "class", "row");
        builder.AddMarkupContent(265, "<div class=\"col-md-3\"><span class=\"mt-1\">Override Audit Settings</span></div>");
        builder.OpenElement(266, "div");
        builder.AddAttribute(267, "class", "col-md-9");
        // Each option row uses 13 sequence numbers, base to base+12, so rows start 14 apart with
        // an hr frame in the gap. Example: the first row uses 268 to 280, its hr is 281, and the
        // next row starts at 282.
        RenderSurveyOptionRow(builder, 268, "ShowSurveyDetails", "Show Audit Details Page", "ShowSurveyDetails", _selectedShowSurveyDetailsOption, OnSelectShowSurveyDetailsOption);
        builder.AddMarkupContent(281, "<hr>");
        RenderSurveyOptionRow(builder, 282, "EnableAnswerDetails", "Show Answer Details", "EnableAnswerDetails", _selectedEnableAnswerDetailsOption, OnSelectEnableAnswerDetailsOption);
        builder.AddMarkupContent(295, "<hr>");
        RenderSurveyOptionRow(builder, 296, "EnableAnswerPictures", "Show Answer Pictures", "EnableAnswerPictures", _selectedEnableAnswerPicturesOption, OnSelectEnableAnswerPicturesOption);
        builder.AddMarkupContent(309, "<hr>");
        RenderSurveyOptionRow(builder, 310, "EnableCorrectiveActions", "Show Corrective Actions", "EnableCorrectiveActions", _selectedEnableCorrectiveActionsOption, OnSelectEnableCorrectiveActionsOption);
        builder.AddMarkupContent(323, "<hr>");
        RenderSurveyOptionRow(builder, 324, "EnableDelete", "Allow Delete", "EnableAnswerDetail", _selectedEnableDeleteOption, OnSelectEnableDeleteOption);
        builder.AddMarkupContent(337, "<hr>");
        RenderSurveyOptionRow(builder, 338, "EnableSendToServer", "Allow Send for Report Preview", "EnableAnswerDetail", _selectedEnableSendToServerOption, OnSelectEnableSendToServerOption);
        builder.AddMarkupContent(351, "<hr>");

        builder.OpenElement(352, "div");
        builder.AddAttribute(353, "class", "row");
        builder.AddMarkupContent(354, "<div class=\"col-md-6\"></div>");
        builder.OpenElement(355, "div");
        builder.AddAttribute(356, "class", "col-md-6");
        builder.OpenElement(357, "div");
        builder.AddAttribute(358, "class", "custom-control custom-checkbox");
        // Audit pictures and cloning are plain booleans on SurveyConfig, bound directly rather
        // than through the tri-state rows above.
        RenderCheckbox(builder, 359, "EnableSurveyPictures", templateConfig.SurveyConfig.EnableSurveyPictures, v => _updateSurveyTemplate.TemplateConfig.SurveyConfig.EnableSurveyPictures = v, () => _updateSurveyTemplate.TemplateConfig.SurveyConfig.EnableSurveyPictures);
        builder.AddMarkupContent(366, "<label class=\"custom-control-label mt-1\" for=\"EnableSurveyPictures\">Enable Audit Pictures</label>");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(367, "<hr>");
        builder.OpenElement(368, "div");
        builder.AddAttribute(369, "class", "row");
        builder.AddMarkupContent(370, "<div class=\"col-md-6\"></div>");
        builder.OpenElement(371, "div");
        builder.AddAttribute(372, "class", "col-md-6");
        builder.OpenElement(373, "div");
        builder.AddAttribute(374, "class", "custom-control custom-checkbox");
        RenderCheckbox(builder, 375, "DisableCloning", templateConfig.SurveyConfig.DisableCloning, v => _updateSurveyTemplate.TemplateConfig.SurveyConfig.DisableCloning = v, () => _updateSurveyTemplate.TemplateConfig.SurveyConfig.DisableCloning);
        builder.AddMarkupContent(382, "<label class=\"custom-control-label mt-1\" for=\"DisableCloning\">Disable Audit Cloning</label>");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Approvals tab over ApprovalConfig. The Enabled checkbox is always shown. When it is off the
    /// method returns early, so existing levels are hidden but stay in the config and are posted
    /// with it.
    /// </summary>
    private void RenderApprovalsTab(RenderTreeBuilder builder)
    {
        var approvalConfig = _updateSurveyTemplate.TemplateConfig.ApprovalConfig;

        builder.OpenElement(387, "div");
        builder.AddAttribute(388, "class", "custom-control custom-checkbox");
        builder.OpenComponent<InputCheckbox>(389);
        builder.AddAttribute(390, "id", "Enabled");
        builder.AddAttribute(391, "class", "custom-control-input");
        // Besides the binding, each click calls OnApprovalEnabledChanged, which adds level 1 when
        // the list is empty. Turning approvals on therefore shows at least one level.
        builder.AddAttribute(392, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnApprovalEnabledChanged));
        AddBinding(builder, 393, approvalConfig.Enabled, v => _updateSurveyTemplate.TemplateConfig.ApprovalConfig.Enabled = v, () => _updateSurveyTemplate.TemplateConfig.ApprovalConfig.Enabled);
        builder.CloseComponent();
        builder.AddMarkupContent(397, "<label class=\"custom-control-label mt-1\" for=\"Enabled\">Enabled</label>");
        builder.CloseElement();
        builder.AddMarkupContent(398, "<hr>");

        if (!approvalConfig.Enabled)
            return;

        // Every level reuses the same sequence numbers. The lambdas below capture the foreach
        // variable, which C# makes fresh on each iteration, so each callback changes only its own
        // level.
        foreach (var level in approvalConfig.Levels)
        {
            builder.OpenElement(399, "div");
            builder.AddAttribute(400, "class", "row");
            builder.OpenElement(401, "div");
            builder.AddAttribute(402, "class", "row mb-1 col-md-12");
            builder.OpenElement(403, "div");
            builder.AddAttribute(404, "class", "col-md-6");
            builder.OpenElement(405, "label");
            builder.AddContent(406, T["ApprovalLevelLabel|Approval Level"].Value);
            builder.AddContent(407, " ");
            builder.AddContent(408, level.Index.ToString());
            builder.CloseElement();
            builder.OpenComponent<DynamicSelect<RoleModel>>(410);
            builder.AddAttribute(411, "FieldName", "role");
            // The selection is found by RoleId in the current role list. A RoleId missing from
            // that non-system list renders as no selection.
            builder.AddAttribute(412, "SelectedItem", _nonSystemRoleList.Results.FirstOrDefault(i => i.Id == level.RoleId));
            builder.AddAttribute(413, "Items", (IEnumerable<RoleModel>)_nonSystemRoleList.Results);
            // Choosing a role sets RoleId on this level, then OnRoleSelected reloads the role
            // list.
            builder.AddAttribute(414, "OnSelectedItemChanged", EventCallback.Factory.Create<RoleModel>(this, r => OnRoleSelected(level, r)));
            builder.AddAttribute(415, "DefaultText", "Select a Role");
            builder.AddAttribute(416, "SearchFilter", new Func<RoleModel, string, bool>((r, search) => !string.IsNullOrWhiteSpace(r.Name) && r.Name.ToUpper().Contains(search.ToUpper())));
            builder.AddAttribute(417, "Item", (RenderFragment<RoleModel>)(role => item => item.AddContent(418, role.Name)));
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(420, "div");
            builder.AddAttribute(421, "class", "col-md-6");
            builder.OpenElement(422, "label");
            builder.AddContent(423, T["NotifyLabel|Notify"].Value);
            builder.AddContent(424, ":");
            builder.CloseElement();
            builder.OpenComponent<InputText>(426);
            builder.AddAttribute(427, "type", "text");
            builder.AddAttribute(428, "class", "form-control");
            builder.AddAttribute(429, "placeholder", "Notification Email Addresses (email 1, email 2, email 3)");
            // Bound to the comma-separated text form of the addresses. HandleValidSubmit splits it
            // into NotifyEmailList just before posting.
            AddBinding(builder, 430, level.NotifyEmails, v => level.NotifyEmails = v, () => level.NotifyEmails);
            builder.CloseComponent();
            RenderValidationMessage(builder, 434, () => level.NotifyEmails);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(437, "div");
            builder.AddAttribute(438, "class", "col-md-12");
            builder.OpenElement(439, "span");
            builder.AddContent(440, T["ApprovalExclusionsLabel|Approval Exclusions"].Value);
            builder.CloseElement();
            builder.OpenElement(442, "div");
            builder.AddAttribute(443, "class", "custom-control custom-checkbox mt-1");
            // Ids include the level index, so each label's for attribute reaches its own level's
            // checkbox. Example: SelfApprove2 for level 2.
            RenderCheckbox(builder, 444, $"SelfApprove{level.Index}", level.ExcludeSurveyAuthor, v => level.ExcludeSurveyAuthor = v, () => level.ExcludeSurveyAuthor);
            builder.OpenElement(451, "label");
            builder.AddAttribute(452, "class", "custom-control-label mt-1");
            builder.AddAttribute(453, "for", $"SelfApprove{level.Index}");
            builder.AddContent(454, T["ExcludeAuthorLabel|Exclude author of audit"].Value);
            builder.CloseElement();
            builder.CloseElement();
            // Level 1 has no earlier approvers, so the previous-approvers exclusion is offered
            // only from level 2 up.
            if (level.Index > 1)
            {
                builder.OpenElement(455, "div");
                builder.AddAttribute(456, "class", "custom-control custom-checkbox");
                RenderCheckbox(builder, 457, $"MultipleLevelApprove{level.Index}", level.ExcludePreviousApprovers, v => level.ExcludePreviousApprovers = v, () => level.ExcludePreviousApprovers);
                builder.OpenElement(464, "label");
                builder.AddAttribute(465, "class", "custom-control-label mt-1");
                builder.AddAttribute(466, "for", $"MultipleLevelApprove{level.Index}");
                builder.AddContent(467, T["ExcludePreviousApproversLabel|Exclude approvers of previous levels"].Value);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(468, "<hr>");
        }

        // The two buttons keep the level count between 1 and 3. Minus shows only with more than
        // one level and plus only with fewer than three. Example: with 3 levels only the minus
        // button appears.
        if (approvalConfig.Levels.Count > 1)
        {
            builder.OpenElement(469, "button");
            builder.AddAttribute(470, "type", "button");
            builder.AddAttribute(471, "class", "btn btn-danger text-white");
            builder.AddAttribute(472, "onclick", new Action(RemoveApprovalLevel));
            builder.AddMarkupContent(473, "<i class=\"far fa-minus\"></i>");
            builder.CloseElement();
        }

        if (approvalConfig.Levels.Count < 3)
        {
            builder.OpenElement(474, "button");
            builder.AddAttribute(475, "type", "button");
            builder.AddAttribute(476, "class", "btn btn-primary text-white ml-1");
            builder.AddAttribute(477, "onclick", new Action(AddApprovalLevel));
            builder.AddMarkupContent(478, "<i class=\"far fa-plus\"></i>");
            builder.CloseElement();
        }
    }

    /// <summary>
    /// The DualListbox receives both the base lists and the working lists it edits. It identifies
    /// projects by Id, shows them by Name and searches Code case-insensitively, skipping blank
    /// codes. Its two update callbacks replace projectsToAssign and projectsToUnassign.
    /// </summary>
    private void RenderProjectsTab(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DualListbox<ProjectModel>>(484);
        builder.AddAttribute(485, "CurrentAssignedList", baseAssignedProjects);
        builder.AddAttribute(486, "CurrentUnassignedList", baseUnassignedProjects);
        builder.AddAttribute(487, "IsInstance", new Func<ProjectModel, ProjectModel, bool>((m1, m2) => m1.Id == m2.Id));
        builder.AddAttribute(488, "ItemName", new Func<ProjectModel, string>(i => i.Name));
        builder.AddAttribute(489, "ItemId", new Func<ProjectModel, string>(i => i.Id));
        builder.AddAttribute(490, "SearchFilter", new Func<ProjectModel, string, bool>((i, t) => !string.IsNullOrWhiteSpace(i.Code) && i.Code.ToUpper().Contains(t.ToUpper())));
        builder.AddAttribute(491, "OnAssignedListUpdated", new Action<List<ProjectModel>>(OnProjectsAssigned));
        builder.AddAttribute(492, "OnUnassignedListUpdated", new Action<List<ProjectModel>>(OnProjectsUnassigned));
        builder.AddAttribute(493, "UnassignedList", unassignedProjects);
        builder.AddAttribute(494, "AssignedList", assignedProjects);
        builder.CloseComponent();
    }

    /// <summary>
    /// Save calls HandleValidSubmit straight from onclick, and server errors come back through
    /// WebServiceValidator. Close uses CloseAsync, while a successful save closes with
    /// ForceCloseAsync.
    /// </summary>
    private void RenderFooter(RenderTreeBuilder builder)
    {
        builder.OpenElement(496, "button");
        builder.AddAttribute(497, "type", "submit");
        builder.AddAttribute(498, "class", "btn btn-success text-white");
        builder.AddAttribute(499, "onclick", new Func<Task>(HandleValidSubmit));
        builder.AddContent(500, T["Global_Save|Save"].Value);
        builder.CloseElement();
        builder.OpenElement(502, "button");
        builder.AddAttribute(503, "type", "button");
        builder.AddAttribute(504, "class", "btn btn-danger text-white");
        builder.AddAttribute(505, "onclick", new Func<Task>(() => _ModalInstance.CloseAsync()));
        builder.AddContent(506, T["Global_Close|Close"].Value);
        builder.CloseElement();
    }

    /// <summary>
    /// Builds one tri-state override row: a label plus a select over the three option strings,
    /// using sequence numbers sequence to sequence+12. The Item fragment maps an option back to its
    /// label with Single, which throws if the string is not one of the dictionary values.
    /// </summary>
    private void RenderSurveyOptionRow(RenderTreeBuilder builder, int sequence, string labelFor, string labelText, string fieldName, string selectedOption, Action<string> onSelected)
    {
        builder.OpenElement(sequence, "div");
        builder.AddAttribute(sequence + 1, "class", "row");
        builder.AddMarkupContent(sequence + 2, $"<div class=\"col-md-6\"><label for=\"{labelFor}\">{labelText}</label></div>");
        builder.OpenElement(sequence + 3, "div");
        builder.AddAttribute(sequence + 4, "class", "col-md-6 justify-content-end");
        builder.OpenComponent<DynamicSelect<string>>(sequence + 5);
        builder.AddAttribute(sequence + 6, "FieldName", fieldName);
        builder.AddAttribute(sequence + 7, "SelectedItem", selectedOption);
        builder.AddAttribute(sequence + 8, "Items", (IEnumerable<string>)_surveyPropertyOptions.Values);
        builder.AddAttribute(sequence + 9, "OnSelectedItemChanged", EventCallback.Factory.Create<string>(this, onSelected));
        builder.AddAttribute(sequence + 10, "DefaultText", T["Default"].Value);
        builder.AddAttribute(sequence + 11, "Item", (RenderFragment<string>)(option => item =>
            item.AddContent(sequence + 12, _surveyPropertyOptions.Single(v => v.Value == option).Key)));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// An InputCheckbox with an id and a class, bound through AddBinding. It uses sequence to
    /// sequence+5, so callers leave six numbers before the label.
    /// </summary>
    private void RenderCheckbox(RenderTreeBuilder builder, int sequence, string id, bool value, Action<bool> setter, Expression<Func<bool>> expression)
    {
        builder.OpenComponent<InputCheckbox>(sequence);
        builder.AddAttribute(sequence + 1, "id", id);
        builder.AddAttribute(sequence + 2, "class", "custom-control-input");
        AddBinding(builder, sequence + 3, value, setter, expression);
        builder.CloseComponent();
    }

    /// <summary>
    /// Adds the three parameters an InputBase component needs for two-way binding. Value is the
    /// current value, ValueChanged runs the setter, and ValueExpression names the field for the
    /// EditContext so validation messages attach to it. InputBase throws when ValueExpression is
    /// missing. Uses sequence to sequence+2.
    /// </summary>
    private void AddBinding<TValue>(RenderTreeBuilder builder, int sequence, TValue value, Action<TValue> setter, Expression<Func<TValue>> expression)
    {
        builder.AddAttribute(sequence, "Value", value);
        builder.AddAttribute(sequence + 1, "ValueChanged", EventCallback.Factory.Create<TValue>(this, setter));
        builder.AddAttribute(sequence + 2, "ValueExpression", expression);
    }

    /// <summary>
    /// Renders a ValidationMessage for the same expression that was passed as ValueExpression, so
    /// it shows the messages the EditContext holds for that field. Uses sequence and sequence+1.
    /// </summary>
    private static void RenderValidationMessage<TValue>(RenderTreeBuilder builder, int sequence, Expression<Func<TValue>> expression)
    {
        builder.OpenComponent<ValidationMessage<TValue>>(sequence);
        builder.AddAttribute(sequence + 1, "For", expression);
        builder.CloseComponent();
    }

    /// <summary>
    /// Gives _editContext a non-null value over a throwaway command before parameters arrive.
    /// OnParametersSetAsync replaces it once the real command exists.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        _editContext = new EditContext(new CreateUpdateSurveyTemplate());
    }

    /// <summary>
    /// Runs on every parameter set. The customer is fetched each time, but the template, reports
    /// and roles load only inside the isFirstRender branch. With no authentication state it stops
    /// before loading, leaving _updateSurveyTemplate null and the form unrendered.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();

        _customer = await Client.GetAsync(new GetCustomer());

        _authenticationState = await AuthenticationStateProvider.GetAuthenticationStateAsync();
        if (_authenticationState == null)
            return;

        await ExecuteWithSpinner(async () =>
        {
            // The inherited isFirstRender flag decides whether the command is built here. Outside
            // this branch the command and the user's edits are not touched.
            if (isFirstRender)
            {
                var query = await Client.GetAsync(new GetSurveyTemplate { SurveyTemplateId = Id });
                var surveyTemplate = query.Item;

                // Reports and roles load before the branch below, so both existing and new
                // templates have their select lists, and the new-template path can use the
                // placeholder at index 0.
                await LoadReports();
                await LoadRoles();

                if (surveyTemplate != null)
                {
                    _updateSurveyTemplate = new CreateUpdateSurveyTemplate
                    {
                        Id = surveyTemplate.Id,
                        Description = surveyTemplate.Description,
                        Name = surveyTemplate.Name,
                        Status = (int)surveyTemplate.Status,
                        SurveyType = surveyTemplate.SurveyType,
                        Product = surveyTemplate.Product,
                        AutofillEnabled = surveyTemplate.AutofillEnabled,
                        AutofillExpression = surveyTemplate.AutofillExpression,
                        ScoringEnabled = surveyTemplate.ScoringEnabled,
                        Created = surveyTemplate.Created,
                        DataGroupId = surveyTemplate.DataGroupId,
                        LocationAutofillEnabled = surveyTemplate.TemplateConfig != null && !surveyTemplate.TemplateConfig.LocationAutofill.IsNullOrEmpty(),
                        TemplateConfig = surveyTemplate.TemplateConfig ?? new TemplateConfig(),
                    };

                    // Approvals are forced off when the customer lacks the feature, in line with
                    // the Approvals tab not being rendered.
                    if (!_customer.Features.Survey.I.EnableSurveyApprovals)
                    {
                        _updateSurveyTemplate.TemplateConfig.ApprovalConfig.Enabled = false;
                    }

                    // The stored default report is looked up by template, then fetched by its
                    // resource id. If either query returns no item, DefaultReport stays unset.
                    // Guid.Parse throws if the template Id is not a GUID.
                    var templateReportQuery = await Client.GetAsync(new GetDefaultSurveyTemplateReport { SurveyTemplateId = Guid.Parse(surveyTemplate.Id) });
                    if (templateReportQuery.Item != null)
                    {
                        var defaultReportQuery = await Client.GetAsync(new GetResourceById { ResourceId = templateReportQuery.Item.ReportResourceId.ToString() });
                        if (defaultReportQuery.Item != null)
                        {
                            _updateSurveyTemplate.DefaultReport = defaultReportQuery.Item;
                        }
                    }

                    // Only existing templates seed the tri-state selections from SurveyConfig.
                    LoadSurveyProperties();
                }
                else
                {
                    // A new template gets a fresh GUID and IsNew. LoadReports and the project
                    // queries keep using the Id parameter.
                    _updateSurveyTemplate = new CreateUpdateSurveyTemplate
                    {
                        Id = Guid.NewGuid().ToString(),
                        IsNew = true,
                    };

                    // Index 0 is the placeholder that LoadReports inserted, so a new template
                    // starts with no real report chosen.
                    _updateSurveyTemplate.DefaultReport = _reportsList.Results[0];
                }

                // The context is rebuilt over the real command and handed to the modal instance,
                // so the form and the modal work on the same object.
                _editContext = new EditContext(_updateSurveyTemplate);
                _ModalInstance.SetEditContext(_editContext);
            }
        });
    }

    /// <summary>
    /// Changes the bound command before posting: email text becomes lists, location autofill is
    /// cleared when off, and project changes are attached. On success the modal closes with
    /// Ok(true). A WebServiceException leaves it open with the server's errors shown, and the
    /// changes stay on the command.
    /// </summary>
    protected async Task HandleValidSubmit()
    {
        // Clears errors from an earlier attempt, so only this post's errors show.
        _webServiceValidator.ClearErrors();

        try
        {
            await ExecuteWithSpinner(async () =>
            {
                // turn email address strings into a list
                foreach (var level in _updateSurveyTemplate.TemplateConfig.ApprovalConfig.Levels)
                {
                    if (!level.NotifyEmails.IsNullOrEmpty())
                    {
                        // Splits on commas only, with no trimming. Example: "a, b" gives "a" and "
                        // b", the second with a leading space. Empty or null text gives a null
                        // list.
                        level.NotifyEmailList = level.NotifyEmails.Split(',').ToList();
                    }
                    else
                    {
                        level.NotifyEmailList = null!;
                    }
                }

                // Remove LocationAutofill if turned off
                if (!_updateSurveyTemplate.LocationAutofillEnabled)
                {
                    _updateSurveyTemplate.TemplateConfig.LocationAutofill = null!;
                }

                // Project Assignments
                _updateSurveyTemplate.ProjectsToAssign = projectsToAssign;
                // Sends whatever lists the DualListbox last reported. Both stay empty if the
                // projects tab was never used.
                _updateSurveyTemplate.ProjectsToUnassign = projectsToUnassign;

                await Client.PostAsync(_updateSurveyTemplate);
                await _ModalInstance.ForceCloseAsync(ModalResult.Ok(true));
            });

            await _ModalInstance.ForceCloseAsync(ModalResult.Ok(false));
        }
        catch (WebServiceException ex)
        {
            // Server validation errors are shown in the form through WebServiceValidator.
            _webServiceValidator.DisplayErrors(ex);
        }
    }

    /// <summary>
    /// Runs on every click of the approvals Enabled checkbox, whether it turns on or off. It adds
    /// level 1 only when the list is empty.
    /// </summary>
    private void OnApprovalEnabledChanged()
    {
        if (_updateSurveyTemplate.TemplateConfig.ApprovalConfig.Levels.Count < 1)
        {
            AddApprovalLevel();
        }
    }

    /// <summary>
    /// New levels get Count+1 as their index. Because levels are removed only from the end, indexes
    /// stay 1 to n in order. Example: with two levels, adding gives Index 3. StateHasChanged
    /// re-renders so the new level appears.
    /// </summary>
    private void AddApprovalLevel()
    {
        _updateSurveyTemplate.TemplateConfig.ApprovalConfig.Levels.Add(new ApprovalLevelConfig
        {
            Index = _updateSurveyTemplate.TemplateConfig.ApprovalConfig.Levels.Count + 1,
        });

        StateHasChanged();
    }
    /// <summary>
    /// Drops the last level, so the highest index goes first. Only the minus button calls it, and
    /// that button shows only when Count is above 1.
    /// </summary>
    private void RemoveApprovalLevel()
    {
        _updateSurveyTemplate.TemplateConfig.ApprovalConfig.Levels.RemoveAt(_updateSurveyTemplate.TemplateConfig.ApprovalConfig.Levels.Count - 1);

        StateHasChanged();
    }
    /// <summary>
    /// Stores the chosen code with every '_' replaced by '-'.
    /// </summary>
    private void OnProductSelected(string product)
    {
        _updateSurveyTemplate.Product = product.Replace('_', '-');
    }
    /// <summary>
    /// The chosen group's id is turned into DataGroupId through AsNullableGuid.
    /// </summary>
    private void OnDataGroupSelected(DataGroupModel dataGroup)
    {
       _updateSurveyTemplate.DataGroupId = dataGroup.Id.AsNullableGuid();
    }

    /// <summary>
    /// Sets the report, then reloads the list. The next render maps DefaultReport to the reloaded
    /// entry with the same Id.
    /// </summary>
    private async Task OnDefaultReportSelected(ResourceModel report)
    {
        _updateSurveyTemplate.DefaultReport = report;

        await LoadReports();
    }

    /// <summary>
    /// Replaces _reportsList with the query result for the Id parameter, then inserts the localized
    /// placeholder at index 0. Guid.Parse throws FormatException if Id is not a GUID.
    /// </summary>
    private async Task LoadReports()
    {
        _reportsList = await Client.GetAsync(new GetSurveyTemplateReports { SurveyTemplateId = Guid.Parse(Id) });
        _reportsList.Results.Insert(0, new ResourceModel { Name = T["SelectDefaultReport|Select Default Report..."] });
    }

    /// <summary>
    /// Writes the role id onto the level, then reloads roles. The select finds the role again by
    /// Id.
    /// </summary>
    private async Task OnRoleSelected(ApprovalLevelConfig level, RoleModel role)
    {
        level.RoleId = role.Id;

        await LoadRoles();
    }

    private async Task LoadRoles()
    {
        // Only user (non-system) roles are offered for approval levels.
        _nonSystemRoleList = await Client.GetAsync(new GetRoles { SystemRoleFilter = SystemRoleFlag.False.ToString() });
    }

    /// <summary>
    /// Copies the six SurveyConfig overrides into their option strings with ToString. A nullable
    /// bool gives "True", "False", or an empty string when it has no value, which is the Default
    /// option.
    /// </summary>
    private void LoadSurveyProperties()
    {
        _selectedShowSurveyDetailsOption = _updateSurveyTemplate.TemplateConfig.SurveyConfig.ShowSurveyDetails.ToString();
        _selectedEnableAnswerDetailsOption = _updateSurveyTemplate.TemplateConfig.SurveyConfig.EnableAnswerDetails.ToString();
        _selectedEnableAnswerPicturesOption = _updateSurveyTemplate.TemplateConfig.SurveyConfig.EnableAnswerPictures.ToString();
        _selectedEnableCorrectiveActionsOption = _updateSurveyTemplate.TemplateConfig.SurveyConfig.EnableCorrectiveActions.ToString();
        _selectedEnableDeleteOption = _updateSurveyTemplate.TemplateConfig.SurveyConfig.EnableDelete.ToString();
        _selectedEnableSendToServerOption = _updateSurveyTemplate.TemplateConfig.SurveyConfig.EnableSendToServer.ToString();
    }

    /// <summary>
    /// Records the raw option for the select and maps it onto SurveyConfig. The empty string
    /// becomes null, "True" becomes true and "False" becomes false; any other string changes only
    /// the recorded option. The five handlers below follow the same pattern for their own
    /// properties.
    /// </summary>
    private void OnSelectShowSurveyDetailsOption(string option)
    {
        _selectedShowSurveyDetailsOption = option;
        switch (option)
        {
            case "":
                _updateSurveyTemplate.TemplateConfig.SurveyConfig.ShowSurveyDetails = null!;
                break;
            case "True":
                _updateSurveyTemplate.TemplateConfig.SurveyConfig.ShowSurveyDetails = true;
                break;
            case "False":
                _updateSurveyTemplate.TemplateConfig.SurveyConfig.ShowSurveyDetails = false;
                break;
        }
    }

    private void OnSelectEnableAnswerDetailsOption(string option)
    {
        _selectedEnableAnswerDetailsOption = option;
        switch (option)
        {
            case "":
                _updateSurveyTemplate.TemplateConfig.SurveyConfig.EnableAnswerDetails = null!;
                break;
            case "True":
                _updateSurveyTemplate.TemplateConfig.SurveyConfig.EnableAnswerDetails = true;
                break;
            case "False":
                _updateSurveyTemplate.TemplateConfig.SurveyConfig.EnableAnswerDetails = false;
                break;
        }
    }

    private void OnSelectEnableAnswerPicturesOption(string option)
    {
        _selectedEnableAnswerPicturesOption = option;
        switch (option)
        {
            case "":
                _updateSurveyTemplate.TemplateConfig.SurveyConfig.EnableAnswerPictures = null!;
                break;
            case "True":
                _updateSurveyTemplate.TemplateConfig.SurveyConfig.EnableAnswerPictures = true;
                break;
            case "False":
                _updateSurveyTemplate.TemplateConfig.SurveyConfig.EnableAnswerPictures = false;
                break;
        }
    }

    private void OnSelectEnableCorrectiveActionsOption(string option)
    {
        _selectedEnableCorrectiveActionsOption = option;
        switch (option)
        {
            case "":
                _updateSurveyTemplate.TemplateConfig.SurveyConfig.EnableCorrectiveActions = null!;
                break;
            case "True":
                _updateSurveyTemplate.TemplateConfig.SurveyConfig.EnableCorrectiveActions = true;
                break;
            case "False":
                _updateSurveyTemplate.TemplateConfig.SurveyConfig.EnableCorrectiveActions = false;
                break;
        }
    }

    private void OnSelectEnableDeleteOption(string option)
    {
        _selectedEnableDeleteOption = option;
        switch (option)
        {
            case "":
                _updateSurveyTemplate.TemplateConfig.SurveyConfig.EnableDelete = null!;
                break;
            case "True":
                _updateSurveyTemplate.TemplateConfig.SurveyConfig.EnableDelete = true;
                break;
            case "False":
                _updateSurveyTemplate.TemplateConfig.SurveyConfig.EnableDelete = false;
                break;
        }
    }

    private void OnSelectEnableSendToServerOption(string option)
    {
        _selectedEnableSendToServerOption = option;
        switch (option)
        {
            case "":
                _updateSurveyTemplate.TemplateConfig.SurveyConfig.EnableSendToServer = null!;
                break;
            case "True":
                _updateSurveyTemplate.TemplateConfig.SurveyConfig.EnableSendToServer = true;
                break;
            case "False":
                _updateSurveyTemplate.TemplateConfig.SurveyConfig.EnableSendToServer = false;
                break;
        }
    }

    /// <summary>
    /// Loads the unassigned and assigned projects for the Id parameter. The working lists are
    /// created only the first time, so later tab selections keep the user's DualListbox moves. The
    /// base lists are cleared and refilled each time to match the server.
    /// </summary>
    private async Task OnProjectsTabSelected()
    {
        var getUnassignedProjects = await Client.GetAsync(new GetProjectsBySurveyTemplate
        {
            Assigned = false,
            Scoped = true,
            SurveyTemplateId = Id,
        });

        var getAssignedProjects = await Client.GetAsync(new GetProjectsBySurveyTemplate
        {
            Assigned = true,
            Scoped = true,
            SurveyTemplateId = Id,
        });

        if (unassignedProjects == null)
        {
            unassignedProjects = new List<ProjectModel>();
            unassignedProjects.AddRange(getUnassignedProjects.Results);
        }

        if (assignedProjects == null)
        {
            assignedProjects = new List<ProjectModel>();
            assignedProjects.AddRange(getAssignedProjects.Results);
        }

        baseUnassignedProjects.Clear();
        baseUnassignedProjects.AddRange(getUnassignedProjects.Results);
        baseAssignedProjects.Clear();
        baseAssignedProjects.AddRange(getAssignedProjects.Results);
       
    }

    /// <summary>
    /// Keeps the list reference the DualListbox passed as the projects to assign, and marks the
    /// modal as having changes.
    /// </summary>
    private void OnProjectsAssigned(List<ProjectModel> projects)
    {
        projectsToAssign = projects;
        _ModalInstance.SetHasChanges();
    }

    /// <summary>
    /// Keeps the passed list as the projects to unassign and marks the modal as having changes.
    /// Both lists are sent by HandleValidSubmit.
    /// </summary>
    private void OnProjectsUnassigned(List<ProjectModel> projects)
    {
        projectsToUnassign = projects;
        _ModalInstance.SetHasChanges();
    }
}
