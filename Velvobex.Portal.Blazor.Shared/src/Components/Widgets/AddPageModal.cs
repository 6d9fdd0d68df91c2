/*
 * Renders a modal dialog, built directly with RenderTreeBuilder, that creates or edits one
 * navigation entry: its name, folder flag, page type, report or dashboard resource, icon, URL and
 * role assignments. On the first parameter set the component builds an UpdatePageCommand from the
 * incoming NavigationModel. For entries with content, it also loads that content to infer the page
 * type and the linked resource. The form binds straight to that command, while the page type,
 * resource and role choices live in separate fields that are copied onto it only when Save is
 * clicked. Saving posts the command, reloads the navigation entry by id and closes the modal with
 * both. Service errors are shown through a captured WebServiceValidator instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Velvobex.Portal.Blazor.Shared.Components.Displays;
using Velvobex.Portal.Blazor.Shared.Components.Inputs;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;
using Velvobex.Portal.Blazor.Shared.Extensions;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Queries;
using Velvobex.Portal.ServiceModel.Domain.Authorisation.Models;
using Velvobex.Portal.ServiceModel.Domain.Content.Commands;
using Velvobex.Portal.ServiceModel.Domain.Content.Models;
using Velvobex.Portal.ServiceModel.Domain.Content.Queries;
using Velvobex.Portal.ServiceModel.Domain.Navigation.Models;
using Velvobex.Portal.ServiceModel.Domain.Navigation.Queries;
using Velvobex.Portal.ServiceModel.Domain.Resources.Models;
using Velvobex.Portal.ServiceModel.Domain.Resources.Queries;
using Velvobex.Portal.ServiceModel.Infrastructure;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.Blazor.Shared.Components.Widgets
{
    /// <summary>
    /// Everything in the body depends on updatePageCommand, which exists only after
    /// OnParametersSetAsync has built it, so the render code checks for it before drawing the form.
    /// </summary>
    public class AddPageModal : VelvobexComponentBase
    {
        /// <summary>
        /// Used to close the dialog with either an Ok result carrying the saved entry or a Cancel
        /// result.
        /// </summary>
        [CascadingParameter] private ModalInstance ModalInstance { get; set; }

        /// <summary>
        /// The entry being edited; when null, the command gets a new Guid id and empty fields. Its
        /// ContentId decides whether the page type is read-only, whether the Roles tab appears and
        /// how the folder flag is derived.
        /// </summary>
        [Parameter] public NavigationModel NavigationModel { get; set; }
        /// <summary>
        /// Copied onto the command as ParentNavigationId during the first parameter set.
        /// </summary>
        [Parameter] public string NavigationParentId { get; set; }
        [Parameter] public List<NavigationModel> NavigationItems { get; set; }
        /// <summary>
        /// Enables the folder checkbox, and together with a null ContentId decides whether IsFolder
        /// starts as false.
        /// </summary>
        [Parameter] public bool IsNew { get; set; }
        /// <summary>
        /// Unnamed cascading parameters match by type, so this receives the same ModalInstance
        /// cascade as ModalInstance above; only RolesTabSelected uses it.
        /// </summary>
        [CascadingParameter] private ModalInstance _ModalInstance { get; set; }

        [Inject] private JsonHttpClient Client { get; set; }
        [Inject] private IStringLocalizer<AddPageModal> T { get; set; }

        /// <summary>
        /// Options for the resource picker; LoadResources replaces this list as a whole, and leaves
        /// it as is for page types other than Report or Dashboard.
        /// </summary>
        private List<ResourceModel> resources = new List<ResourceModel>();

        /// <summary>
        /// Header, body and footer are passed to ModalComponent as render fragments, each with its
        /// own builder and so its own sequence numbering.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ModalComponent>(0);
            builder.AddAttribute(1, "Header", (RenderFragment)(header =>
            {
                header.OpenElement(2, "h5");
                header.AddAttribute(3, "class", "modal-title");
                header.AddContent(4, (string)T["PageLabel|Page"]);
                header.CloseElement();
            }));
            builder.AddAttribute(5, "Body", (RenderFragment)BuildBody);
            builder.AddAttribute(6, "Footer", (RenderFragment)BuildFooter);
            builder.CloseComponent();
        }

        /// <summary>
        /// Block is rendered with ShowOnLoad set and captured into the base Block property. The tab
        /// container is skipped while updatePageCommand is null, because Blazor can render while
        /// OnParametersSetAsync is still awaiting, and BuildDetailsTab reads the command without
        /// null checks.
        /// </summary>
        private void BuildBody(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Block>(0);
            builder.AddAttribute(1, "ShowOnLoad", true);
            builder.AddComponentReferenceCapture(2, value => Block = (Block)value);
            builder.CloseComponent();

            if (updatePageCommand != null)
            {
                builder.OpenComponent<TabContainer>(3);
                builder.AddAttribute(4, "Tabs", (RenderFragment)(tabs =>
                {
                    tabs.OpenComponent<EditForm>(5);
                    tabs.AddAttribute(6, "Model", updatePageCommand);
                    // The EditContext argument is ignored; BuildForm is used as the fragment, so
                    // the validators and tabs inside it pick up the form's cascaded context.
                    tabs.AddAttribute(7, "ChildContent", (RenderFragment<EditContext>)(context => BuildForm));
                    tabs.CloseComponent();
                }));
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// The validators sit inside the EditForm so they attach to its EditContext. The
        /// WebServiceValidator reference captured here is what HandleValidSubmit uses to clear and
        /// show service errors.
        /// </summary>
        private void BuildForm(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DataAnnotationsValidator>(0);
            builder.CloseComponent();
            builder.OpenComponent<WebServiceValidator>(1);
            builder.AddComponentReferenceCapture(2, value => webServiceValidator = (WebServiceValidator)value);
            builder.CloseComponent();
            builder.OpenComponent<ValidationSummary>(3);
            builder.CloseComponent();

            builder.OpenComponent<Tab>(4);
            builder.AddAttribute(5, "Title", "Details");
            builder.AddAttribute(6, "Icon", "far fa-info");
            builder.AddAttribute(7, "ChildContent", (RenderFragment)BuildDetailsTab);
            builder.CloseComponent();

            // The Roles tab appears only for entries with content, because roles are queried by
            // ContentId; its lists load when the tab is selected.
            if (NavigationModel?.ContentId != null)
            {
                builder.OpenComponent<Tab>(8);
                builder.AddAttribute(9, "Title", "Assign Roles");
                builder.AddAttribute(10, "Icon", "far fa-user-tag");
                builder.AddAttribute(11, "OnTabSelected", EventCallback.Factory.Create(this, RolesTabSelected));
                builder.AddAttribute(12, "ChildContent", (RenderFragment)BuildRolesTab);
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Lays out three rows: name and folder flag; then page type and resource for non-folders;
        /// then the icon list and, for non-folders, the URL. Toggling IsFolder re-renders the tab,
        /// which hides or shows the page-type and URL parts.
        /// </summary>
        private void BuildDetailsTab(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row mb-2");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-md-10");
            builder.OpenElement(4, "label");
            builder.AddAttribute(5, "class", "col-form-label");
            builder.AddContent(6, (string)T["NameLabel|Name"]);
            builder.AddContent(7, ":");
            builder.CloseElement();
            builder.OpenComponent<InputText>(8);
            builder.AddAttribute(9, "type", "text");
            builder.AddAttribute(10, "class", "form-control");
            builder.AddAttribute(11, "Value", updatePageCommand.Name);
            builder.AddAttribute(12, "ValueChanged", EventCallback.Factory.Create<string>(this, value => updatePageCommand.Name = value));
            builder.AddAttribute(13, "ValueExpression", (Expression<Func<string>>)(() => updatePageCommand.Name));
            builder.CloseComponent();
            builder.OpenComponent<ValidationMessage<string>>(14);
            builder.AddAttribute(15, "For", (Expression<Func<string>>)(() => updatePageCommand.Name));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "col-md-2");
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "custom-control mob-custom-control custom-checkbox");
            builder.OpenComponent<InputCheckbox>(20);
            builder.AddAttribute(21, "id", "checkbox_isfolder");
            builder.AddAttribute(22, "class", "custom-control-input");
            // The folder flag can change only while creating; for existing entries it stays as
            // derived in OnParametersSetAsync.
            builder.AddAttribute(23, "disabled", !IsNew);
            builder.AddAttribute(24, "Value", updatePageCommand.IsFolder);
            builder.AddAttribute(25, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => updatePageCommand.IsFolder = value));
            builder.AddAttribute(26, "ValueExpression", (Expression<Func<bool>>)(() => updatePageCommand.IsFolder));
            builder.CloseComponent();
            builder.OpenElement(27, "label");
            builder.AddAttribute(28, "class", "custom-control-label col-form-label");
            builder.AddAttribute(29, "for", "checkbox_isfolder");
            builder.AddContent(30, (string)T["SubMenuLabel|Sub Menu"]);
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenComponent<ValidationMessage<bool>>(31);
            builder.AddAttribute(32, "For", (Expression<Func<bool>>)(() => updatePageCommand.IsFolder));
            builder.AddAttribute(33, "Field", "IsFolder");
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();

            if (!updatePageCommand.IsFolder)
            {
                builder.OpenElement(34, "div");
                builder.AddAttribute(35, "class", "row mb-2");

                builder.OpenElement(36, "div");
                builder.AddAttribute(37, "class", "col-md-6");
                builder.OpenElement(38, "label");
                builder.AddContent(39, (string)T["PageTypeLabel|Page Type"]);
                builder.AddContent(40, ":");
                builder.CloseElement();
                // Existing content keeps its inferred page type, shown read-only. New pages choose
                // from the PageType enum names, which are the values HandleValidSubmit parses back
                // with Enum.Parse.
                if (NavigationModel?.ContentId != null)
                {
                    builder.OpenComponent<InputText>(41);
                    builder.AddAttribute(42, "type", "text");
                    builder.AddAttribute(43, "class", "form-control");
                    builder.AddAttribute(44, "disabled", true);
                    builder.AddAttribute(45, "Value", pageType);
                    builder.AddAttribute(46, "ValueChanged", EventCallback.Factory.Create<string>(this, value => pageType = value));
                    builder.AddAttribute(47, "ValueExpression", (Expression<Func<string>>)(() => pageType));
                    builder.CloseComponent();
                }
                else
                {
                    builder.OpenComponent<DynamicSelect<string>>(48);
                    builder.AddAttribute(49, "FieldName", "PageType");
                    builder.AddAttribute(50, "SelectedItem", pageType);
                    builder.AddAttribute(51, "Items", Enum.GetNames(typeof(PageType)));
                    builder.AddAttribute(52, "OnSelectedItemChanged", EventCallback.Factory.Create<string>(this, OnPageTypeSelected));
                    builder.AddAttribute(53, "DefaultText", (string)T["SelectPageType|Select Page Type"]);
                    builder.AddAttribute(54, "Item", (RenderFragment<string>)(n => item => item.AddContent(55, n)));
                    builder.CloseComponent();

                    builder.OpenComponent<ValidationMessage<PageType?>>(56);
                    builder.AddAttribute(57, "For", (Expression<Func<PageType?>>)(() => updatePageCommand.PageType));
                    builder.CloseComponent();
                }
                builder.CloseElement();

                // Report and Dashboard share one picker: the label and placeholder switch on
                // pageType, and the options are whatever LoadResources fetched for that type.
                if (pageType == PageType.Report.ToString() || pageType == PageType.Dashboard.ToString())
                {
                    builder.OpenElement(58, "div");
                    builder.AddAttribute(59, "class", "col-md-6");
                    builder.OpenElement(60, "label");
                    builder.AddContent(61, (string)(pageType == PageType.Report.ToString() ? T["ReportLabel|Report"] : T["DashboardLabel|Dashboard"]));
                    builder.CloseElement();
                    builder.OpenComponent<DynamicSelect<ResourceModel>>(62);
                    builder.AddAttribute(63, "FieldName", "Resource");
                    builder.AddAttribute(64, "SelectedItem", selectedResource);
                    builder.AddAttribute(65, "Items", resources);
                    builder.AddAttribute(66, "OnSelectedItemChanged", EventCallback.Factory.Create<ResourceModel>(this, OnResourceSelected));
                    builder.AddAttribute(67, "DefaultText", (string)(pageType == PageType.Report.ToString() ? T["SelectReport|Select Report"] : T["SelectDashboard|Select Dashboard"]));
                    // Matching is case-insensitive because both sides are upper-cased, and a
                    // resource with a blank name never matches; for example, "sal" matches "Sales
                    // Report".
                    builder.AddAttribute(68, "SearchFilter", (Func<ResourceModel, string, bool>)((r, search) => !string.IsNullOrWhiteSpace(r.Name) ? r.Name.ToUpper().Contains(search.ToUpper()) : false));
                    builder.AddAttribute(69, "Item", (RenderFragment<ResourceModel>)(n => item => item.AddContent(70, n?.Name)));
                    builder.CloseComponent();

                    builder.OpenComponent<ValidationMessage<string>>(71);
                    builder.AddAttribute(72, "For", (Expression<Func<string>>)(() => updatePageCommand.ResourceId));
                    builder.CloseComponent();
                    builder.CloseElement();
                }

                builder.CloseElement();
            }

            builder.OpenElement(73, "div");
            builder.AddAttribute(74, "class", "row");
            // The icon column appears only once the static icon list has loaded; the URL column
            // beside it does not depend on it.
            if (icons != null)
            {
                builder.OpenElement(75, "div");
                builder.AddAttribute(76, "class", "col-md-6");

                builder.OpenElement(77, "div");
                builder.AddAttribute(78, "class", "form-group");
                builder.OpenElement(79, "label");
                builder.AddContent(80, (string)T["Icon|Icon"]);
                builder.CloseElement();
                builder.OpenElement(81, "input");
                builder.AddAttribute(82, "class", "form-control");
                builder.AddAttribute(83, "value", BindConverter.FormatValue(iconFilter));
                // The value attribute and the oninput binder form a two-way binding that updates
                // iconFilter on each keystroke rather than on change.
                builder.AddAttribute(84, "oninput", EventCallback.Factory.CreateBinder(this, (string value) => iconFilter = value, iconFilter));
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(85, "div");
                builder.AddAttribute(86, "class", "form-group");
                builder.OpenElement(87, "div");
                builder.AddAttribute(88, "class", "list-group pre-scrollable");

                builder.OpenElement(89, "button");
                // The No Icon entry is marked active only when Icon is an empty string; a null
                // Icon, as on a new entry, marks no button active.
                builder.AddAttribute(90, "class", (updatePageCommand.Icon == "" ? "active " : "") + "list-group-item list-group-item-primary justify-content-between");
                // Buttons inside a form default to submit, so preventing the default keeps the
                // click from submitting the EditForm, and stopping propagation keeps it from
                // bubbling to enclosing elements.
                builder.AddAttribute(91, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnIconSelected("")));
                builder.AddEventStopPropagationAttribute(92, "onclick", true);
                builder.AddEventPreventDefaultAttribute(93, "onclick", true);
                builder.AddMarkupContent(94, "<span title=\"No Icon\">No Icon</span>");
                builder.CloseElement();

                // String.Contains here is an ordinal, case-sensitive substring test on Id. A null
                // filter, or the empty string left after clearing the box, shows every icon, and
                // because iconFilter starts as the current icon, an edited entry opens with the
                // list narrowed to it.
                foreach (var icon in icons.Results.Where(i => iconFilter == null || i.Id.Contains(iconFilter)))
                {
                    builder.OpenElement(95, "button");
                    builder.AddAttribute(96, "class", (updatePageCommand.Icon == icon.Id ? "active " : "") + "list-group-item list-group-item-primary justify-content-between");
                    // The foreach variable is fresh on each iteration, so each button's handler
                    // passes its own icon's Id.
                    builder.AddAttribute(97, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnIconSelected(icon.Id)));
                    builder.AddEventStopPropagationAttribute(98, "onclick", true);
                    builder.AddEventPreventDefaultAttribute(99, "onclick", true);
                    builder.OpenElement(100, "span");
                    builder.AddAttribute(101, "title", icon.Id);
                    if (!string.IsNullOrWhiteSpace(icon.Id))
                    {
                        builder.OpenElement(102, "i");
                        // Ids are kept without the style prefix, so the class is rebuilt around
                        // them; for example, "home" renders as "fas fa-home fa-3x mr-2".
                        builder.AddAttribute(103, "class", "fas fa-" + icon.Id + " fa-3x mr-2");
                        builder.CloseElement();
                    }
                    builder.AddContent(104, icon.Id);
                    builder.CloseElement();
                    builder.CloseElement();
                }

                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            if (!updatePageCommand.IsFolder)
            {
                builder.OpenElement(105, "div");
                builder.AddAttribute(106, "class", "col-md-6");
                builder.OpenElement(107, "div");
                builder.AddAttribute(108, "class", "form-group");
                builder.OpenElement(109, "label");
                builder.AddContent(110, (string)T["Url|Url"]);
                builder.CloseElement();
                builder.OpenComponent<InputText>(111);
                builder.AddAttribute(112, "class", "form-control");
                builder.AddAttribute(113, "Value", updatePageCommand.Url);
                builder.AddAttribute(114, "ValueChanged", EventCallback.Factory.Create<string>(this, value => updatePageCommand.Url = value));
                builder.AddAttribute(115, "ValueExpression", (Expression<Func<string>>)(() => updatePageCommand.Url));
                builder.CloseComponent();
                builder.OpenComponent<ValidationMessage<string>>(116);
                builder.AddAttribute(117, "For", (Expression<Func<string>>)(() => updatePageCommand.Url));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        /// <summary>
        /// The base lists hold the server's view and are refreshed on each tab selection, while
        /// assignedRoles and unassignedRoles are working lists that persist across selections.
        /// Changes reach the command only through OnRolesAssigned and OnRolesUnassigned, and roles
        /// are matched by Id.
        /// </summary>
        private void BuildRolesTab(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DualListbox<RoleModel>>(0);
            builder.AddAttribute(1, "CurrentAssignedList", baseAssignedRoles);
            builder.AddAttribute(2, "CurrentUnassignedList", baseUnassignedRoles);
            builder.AddAttribute(3, "IsInstance", (Func<RoleModel, RoleModel, bool>)((m1, m2) => m1.Id == m2.Id));
            builder.AddAttribute(4, "ItemName", (Func<RoleModel, string>)(i => i.Name));
            builder.AddAttribute(5, "ItemId", (Func<RoleModel, string>)(i => i.Id));
            builder.AddAttribute(6, "SearchFilter", (Func<RoleModel, string, bool>)((i, t) => !string.IsNullOrWhiteSpace(i.Name) ? i.Name.ToUpper().Contains(t.ToUpper()) : false));
            builder.AddAttribute(7, "OnAssignedListUpdated", (Action<List<RoleModel>>)(roles => OnRolesAssigned(roles)));
            builder.AddAttribute(8, "OnUnassignedListUpdated", (Action<List<RoleModel>>)(roles => OnRolesUnassigned(roles)));
            builder.AddAttribute(9, "UnassignedList", unassignedRoles);
            builder.AddAttribute(10, "AssignedList", assignedRoles);
            builder.CloseComponent();
        }

        /// <summary>
        /// The footer is a separate ModalComponent fragment rather than part of the EditForm in the
        /// body, so saving runs through this click handler, not through form submission. The
        /// boolean that HandleValidSubmit returns is not used here.
        /// </summary>
        private void BuildFooter(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "type", "submit");
            builder.AddAttribute(2, "class", "btn btn-success text-white");
            builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleValidSubmit()));
            builder.AddContent(4, (string)T["Global_Save|Save"]);
            builder.CloseElement();

            builder.OpenElement(5, "button");
            builder.AddAttribute(6, "type", "button");
            builder.AddAttribute(7, "class", "btn btn-danger text-white");
            builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClose()));
            builder.AddContent(9, (string)T["Global_Close|Close"]);
            builder.CloseElement();
        }

        /// <summary>
        /// icons is static, so only the first instance fetches the list and later instances reuse
        /// it.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            if (icons == null)
            {
                icons = await Client.GetAsync<QueryList<IconModel>>(new GetIcons());
            }
        }

        /// <summary>
        /// Base work runs first. The command is built only while the base class's isFirstRender
        /// flag is set; when it is false, a repeated parameter set leaves the existing command and
        /// the user's edits untouched.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync(); // Execute base task.

            await ExecuteWithSpinner(async () =>
            {
                if (isFirstRender)
                {
                    updatePageCommand = new UpdatePageCommand();
                    // An existing entry keeps its id, and a new one gets a fresh Guid string;
                    // HandleValidSubmit later uses this id to reload the saved entry.
                    updatePageCommand.Id = NavigationModel?.Id ?? Guid.NewGuid().ToString();
                    updatePageCommand.Name = NavigationModel?.Name;
                    updatePageCommand.Icon = NavigationModel?.Icon;
                    // A stored icon may carry a style prefix, and everything after the first "
                    // fa-" is kept. For example, with "fas fa-home", IndexOf gives 3, plus 4 is 7,
                    // which leaves "home"; bare ids pass through unchanged.
                    if (updatePageCommand.Icon != null && updatePageCommand.Icon.Contains(" fa-"))
                        updatePageCommand.Icon = updatePageCommand.Icon.Substring(updatePageCommand.Icon.IndexOf(" fa-") + 4);
                    iconFilter = updatePageCommand.Icon;

                    if (NavigationModel?.ContentId != null)
                    {
                        // Content is fetched only for entries that have it, to fill the URL and to
                        // read the stored definition.
                        var contentModel = await Client.GetAsync<QuerySingleton<ContentModel>>(new GetContentById
                        {
                            ContentId = NavigationModel?.ContentId
                        });

                        updatePageCommand.Url = contentModel?.Item?.Url;
                        // The definition is parsed as JSON; its TypeName member drives the type
                        // inference below, and its Parameters member supplies the resource id.
                        var json = ServiceStack.Text.JsonObject.Parse(contentModel?.Item?.Definition);
                        var def = json["TypeName"]?.ToString() ?? "";
                        // The page type is inferred from the TypeName text in the content
                        // definition: any name containing "report" (case-insensitive) wins over
                        // "dashboard", and everything else (or none, as for Url content) counts
                        // as Html.
                        if (def.ToLower().Contains("report"))
                            pageType = PageType.Report.ToString();
                        else if (def.ToLower().Contains("dashboard"))
                            pageType = PageType.Dashboard.ToString();
                        else
                            pageType = PageType.Html.ToString();

                        if (def.ToLower().Contains("report") || def.ToLower().Contains("dashboard"))
                        {
                            // Report and dashboard definitions are both read from
                            // Parameters.ReportId. The resource is fetched so the picker can show
                            // it as selected, and then the options for that type are loaded.
                            var param = json.Object("Parameters");

                            var sr = await Client.GetAsync<QuerySingleton<ResourceModel>>(new GetResourceById()
                            {
                                ResourceId = param?["ReportId"]?.ToString()
                            });

                            selectedResource = sr.Item;

                            await LoadResources(pageType);
                        }
                    }

                    // The flags are set last. An existing entry with no content is treated as a
                    // folder, while new entries and entries with content start as pages.
                    updatePageCommand.ParentNavigationId = NavigationParentId;
                    updatePageCommand.IsFolder = NavigationModel?.ContentId == null && !IsNew ? true : false;
                }
            });
        }

        /// <summary>
        /// The command the form edits; it stays null until the first OnParametersSetAsync pass
        /// builds it.
        /// </summary>
        private UpdatePageCommand updatePageCommand;
        private WebServiceValidator webServiceValidator;
        /// <summary>
        /// Static, so one list is shared by every instance of this modal.
        /// </summary>
        private static QueryList<IconModel> icons;
        private string iconFilter;
        /// <summary>
        /// The selected PageType name, or null when none has been chosen; it is parsed onto the
        /// command on save.
        /// </summary>
        private string pageType;
        private ResourceModel selectedResource;

        /// <summary>
        /// Created on the first Roles tab selection and then kept, so moves made in the listbox
        /// survive switching tabs.
        /// </summary>
        private List<RoleModel> assignedRoles;
        private List<RoleModel> unassignedRoles;

        /// <summary>
        /// The server's view of the role assignments, refilled on each Roles tab selection.
        /// </summary>
        private List<RoleModel> baseAssignedRoles = new List<RoleModel>();
        private List<RoleModel> baseUnassignedRoles = new List<RoleModel>();

        /// <summary>
        /// The role changes sent with the command; they stay empty unless the listbox reports
        /// updates.
        /// </summary>
        private List<RoleModel> rolesToAssign = new List<RoleModel>();
        private List<RoleModel> rolesToUnassign = new List<RoleModel>();

        /// <summary>
        /// Errors are cleared first so messages from an earlier failed save do not linger. The page
        /// type, resource and role selections are copied onto the command only at this point.
        /// </summary>
        protected async Task<bool> HandleValidSubmit()
        {
            webServiceValidator.ClearErrors();
            try
            {
                await ExecuteWithSpinner(async () =>
                {
                    // Save new page.
                    updatePageCommand.RolesToAssign = rolesToAssign;
                    updatePageCommand.RolesToUnassign = rolesToUnassign;
                    // A null or empty pageType sends no PageType; otherwise the stored name is
                    // parsed back, so "Report" becomes PageType.Report.
                    updatePageCommand.PageType = string.IsNullOrEmpty(pageType) ? null : Enum.Parse<PageType>(pageType);
                    updatePageCommand.ResourceId = selectedResource?.Id;
                    // The response value becomes the result's Url. The entry is then reloaded by
                    // the command's id so the caller receives the saved navigation model, and
                    // ContentModel is passed as null.
                    var updatePageResult = await Client.PostAsync<UpdatePageCommand, ScalarResponse<string>>(updatePageCommand);

                    var s1 = await Client.GetAsync<QuerySingleton<NavigationModel>>(new GetNavigationById() { Id = updatePageCommand.Id });

                    ContentModel content = null;

                    // The dialog closes with Ok only after both calls have returned; if the post
                    // throws, it stays open.
                    await ModalInstance.CloseAsync(ModalResult.Ok(new Portal.Blazor.Shared.Models.NavigationContent()
                    {
                        Url = updatePageResult.Value,
                        ContentModel = content,
                        NavigationModel = s1.Item
                    }));
                });

                return true;
            }
            catch (ServiceStack.WebServiceException f)
            {
                // A ServiceStack WebServiceException that reaches this point is shown through the
                // validator and false is returned; other exceptions are not caught.
                webServiceValidator.DisplayErrors(f);
                return false;
            }
        }

        private void OnIconSelected(string icon)
        {
            // Stores the bare id, or an empty string for No Icon, and re-renders so the active
            // highlight moves.
            updatePageCommand.Icon = icon;
            StateHasChanged();
        }

        protected async Task OnClose()
        {
            // Closes with a Cancel result, so the caller receives no entry and nothing is posted.
            await ModalInstance.CloseAsync(ModalResult.Cancel());
        }

        private async Task RolesTabSelected()
        {
            // NavigationModel is non-null here because the tab is only rendered when it has a
            // ContentId. Both queries run on every selection, but the working lists are filled
            // only while null, which keeps the user's moves. The base lists are replaced each
            // time, and the modal is then flagged as having changes.
            await ExecuteWithSpinner(async () =>
            {
                var getUnassignedRoles = await Client.GetAsync<QueryList<RoleModel>>(new GetRolesByContent() { Assigned = false, SelectedContentId = NavigationModel.ContentId });
                var getAssignedRoles = await Client.GetAsync<QueryList<RoleModel>>(new GetRolesByContent() { Assigned = true, SelectedContentId = NavigationModel.ContentId });

                if (unassignedRoles == null)
                {
                    unassignedRoles = new List<RoleModel>();
                    unassignedRoles.AddRange(getUnassignedRoles.Results);
                }

                if (assignedRoles == null)
                {
                    assignedRoles = new List<RoleModel>();
                    assignedRoles.AddRange(getAssignedRoles.Results);
                }

                baseUnassignedRoles.Clear();
                baseUnassignedRoles.AddRange(getUnassignedRoles.Results);
                baseAssignedRoles.Clear();
                baseAssignedRoles.AddRange(getAssignedRoles.Results);

                _ModalInstance.SetHasChanges();
            });
        }

        private async Task OnPageTypeSelected(string type)
        {
            // Stores the chosen name and loads the matching resource list; for Html nothing is
            // fetched, and the resource picker stays hidden.
            await ExecuteWithSpinner(async () =>
            {
                pageType = type;
                await LoadResources(type);
            });
        }

        private async Task LoadResources(string type)
        {
            // Fetches the admin list of reports or dashboards for the given type; any other type
            // leaves resources unchanged.
            await ExecuteWithSpinner(async () =>
            {
                if (type == PageType.Report.ToString())
                {
                    var getReports = await Client.GetAsync<QueryList<ResourceModel>>(new GetReportsAndDashboardsAdmin() { TypeFilter = "Report" });
                    resources = getReports.Results;
                }
                else if (type == PageType.Dashboard.ToString())
                {
                    var getDashboards = await Client.GetAsync<QueryList<ResourceModel>>(new GetReportsAndDashboardsAdmin() { TypeFilter = "Dashboard" });
                    resources = getDashboards.Results;
                }
            });
        }

        private void OnResourceSelected(ResourceModel resource)
        {
            // Only records the choice; HandleValidSubmit copies its Id to the command's
            // ResourceId.
            selectedResource = resource;
        }

        private void OnRolesAssigned(List<RoleModel> roles)
        {
            // The listbox hands over a whole list each time, so the field is replaced rather than
            // appended to; OnRolesUnassigned works the same way.
            rolesToAssign = roles;
        }

        private void OnRolesUnassigned(List<RoleModel> roles)
        {
            rolesToUnassign = roles;
        }
    }
}
