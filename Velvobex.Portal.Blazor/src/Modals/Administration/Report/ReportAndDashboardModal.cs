/*
 * Renders a full-size modal that creates or edits a report or dashboard resource, building its
 * markup directly with RenderTreeBuilder. On the first parameter pass, OnParametersSetAsync either
 * loads the resource by Id or creates a new model with a fresh GUID when Id is empty. It then
 * binds an EditContext over that model and hands the same context to the modal instance. The
 * details tab edits the name, the type and the hidden flag. The roles tab fetches assigned and
 * unassigned roles when it is selected and records the lists picked in the dual listbox. Saving
 * posts a create or update command with those lists, then either closes the modal with the
 * resource id or shows the service errors.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Shared.Components.Administration;
using Velvobex.Portal.Blazor.Shared.Components.Displays;
using Velvobex.Portal.Blazor.Shared.Components.Inputs;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;
using Velvobex.Portal.Blazor.Shared.Extensions;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Queries;
using Velvobex.Portal.ServiceModel.Domain.Authorisation.Models;
using Velvobex.Portal.ServiceModel.Domain.Resources.Commands;
using Velvobex.Portal.ServiceModel.Domain.Resources.Models;
using Velvobex.Portal.ServiceModel.Domain.Resources.Queries;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.Blazor.Modals.Administration.Report
{
    [StringLocalizerKey("ReportAndDashBoard")]
    [Modal("ReportAndDashboard", ModalSize.FullSize, null, true, false)]
    public class ReportAndDashboardModal : VelvobexComponentBase
    {
        [CascadingParameter]
        ModalInstance ModalInstance { get; set; }
        [Parameter]
        public string Id { get; set; }
        /// <summary>
        /// Starts over a placeholder model in OnInitializedAsync and is replaced by a context over
        /// the loaded or new model; EditForm renders against it.
        /// </summary>
        private EditContext _editContext;

        private ResourceModel _resourceModel;
        /// <summary>
        /// Set from whether Id is empty; it picks CreateResource or UpdateResource on save and
        /// locks the type switch for existing resources.
        /// </summary>
        private bool _isNew;
        /// <summary>
        /// Kept apart from the model: for a loaded resource it is derived from Type, and only
        /// CreateResource sends it, as IsDashboard.
        /// </summary>
        private bool _isDashboard;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are hard-coded and run on through the helper render methods (1, 5
            // and 92 here, continuing inside each fragment); keep each one unique and stable,
            // because the renderer diffs by them.
            builder.OpenComponent<ModalComponent>(0);
            builder.AddAttribute(1, "Header", new RenderFragment(RenderHeader));
            builder.AddAttribute(5, "Body", new RenderFragment(RenderBody));
            builder.AddAttribute(92, "Footer", new RenderFragment(RenderFooter));
            builder.CloseComponent();
        }

        private void RenderHeader(RenderTreeBuilder builder)
        {
            builder.OpenElement(2, "h5");
            builder.AddAttribute(3, "class", "modal-title");
            builder.AddContent(4, T["ReportAndDashboardLabel|Report and Dashboard"].Value);
            builder.CloseElement();
        }

        private void RenderBody(RenderTreeBuilder builder)
        {
            // The Block reference is captured outside the null check, so it already exists while
            // the resource is still loading.
            builder.OpenComponent<Block>(6);
            builder.AddAttribute(7, "ShowOnLoad", false);
            builder.AddComponentReferenceCapture(8, value => Block = (Block)value);
            builder.CloseComponent();

            // Until OnParametersSetAsync sets _resourceModel, only the Block renders; the details
            // tab dereferences _resourceModel and must not run earlier.
            if (_resourceModel != null)
            {
                builder.OpenComponent<TabContainer>(9);
                builder.AddAttribute(10, "Tabs", new RenderFragment(tabsBuilder =>
                {
                    tabsBuilder.OpenComponent<EditForm>(11);
                    tabsBuilder.AddAttribute(12, "EditContext", _editContext);
                    // The fragment ignores the EditContext passed to it and renders RenderForm,
                    // which binds straight to this component's fields.
                    tabsBuilder.AddAttribute(13, "ChildContent", new RenderFragment<EditContext>(context => new RenderFragment(RenderForm)));
                    tabsBuilder.CloseComponent();
                }));
                builder.CloseComponent();
            }
        }

        private void RenderForm(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DataAnnotationsValidator>(14);
            builder.CloseComponent();

            // The captured validator is what HandleValidSubmit clears and fills with service
            // errors; it is only assigned once the form has rendered.
            builder.OpenComponent<WebServiceValidator>(16);
            builder.AddComponentReferenceCapture(17, value => _webServiceValidator = (WebServiceValidator)value);
            builder.CloseComponent();

            builder.OpenComponent<ValidationSummary>(19);
            builder.CloseComponent();

            builder.OpenComponent<Tab>(21);
            builder.AddAttribute(22, "Title", T["DetailsTitle|Details"].Value);
            builder.AddAttribute(23, "Icon", "far fa-info");
            builder.AddAttribute(24, "ChildContent", new RenderFragment(RenderDetailsTab));
            builder.CloseComponent();

            // The roles tab only appears for Velvobex or partner admins. For other users the role
            // lists stay empty and nothing is assigned or unassigned on save.
            if (AuthenticationState != null && AuthenticationState.User.IsVelvobexOrPartnerAdmin())
            {
                builder.OpenComponent<Tab>(76);
                builder.AddAttribute(77, "Title", T["AssignRolesTitle|Assign Roles"].Value);
                builder.AddAttribute(78, "Icon", "far fa-user-tag");
                // Role lists are fetched only when this tab is selected, not when the modal opens.
                builder.AddAttribute(79, "OnTabSelected", EventCallback.Factory.Create(this, RolesTabSelected));
                builder.AddAttribute(80, "ChildContent", new RenderFragment(RenderRolesTab));
                builder.CloseComponent();
            }
        }

        private void RenderDetailsTab(RenderTreeBuilder builder)
        {
            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "row");

            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "col-md-6");
            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "form-group");
            builder.OpenElement(31, "label");
            builder.AddContent(32, T["NameFieldLabel|Name"].Value);
            builder.AddContent(33, ":");
            builder.CloseElement();
            builder.OpenComponent<InputText>(35);
            builder.AddAttribute(36, "type", "text");
            builder.AddAttribute(37, "class", "form-control");
            builder.AddAttribute(38, "placeholder", T["NameFieldPlaceholder|Name"].Value);
            builder.AddAttribute(39, "Value", _resourceModel.Name);
            // Edits write straight into _resourceModel, and ValueExpression lets the EditContext
            // identify the field for validation messages.
            builder.AddAttribute(40, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _resourceModel.Name = value));
            builder.AddAttribute(41, "ValueExpression", (Expression<Func<string>>)(() => _resourceModel.Name));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(43, "div");
            builder.AddAttribute(44, "class", "col-md-6");
            builder.OpenElement(45, "label");
            builder.AddContent(46, T["TypeFieldLabel|Type"].Value);
            builder.CloseElement();
            builder.OpenComponent<InputSwitch>(48);
            builder.AddAttribute(49, "OffText", T["ResourceTypeReport|Report"].Value);
            builder.AddAttribute(50, "OnText", T["ResourceTypeDashboard|Dashboard"].Value);
            // Bound to _isDashboard rather than to the model's Type, so toggling it never changes
            // the loaded model.
            builder.AddAttribute(51, "ValueExpression", (Expression<Func<bool>>)(() => _isDashboard));
            builder.AddAttribute(52, "HandleWidth", 100);
            // The type can be chosen only while creating; for an existing resource the switch is
            // disabled.
            builder.AddAttribute(53, "Disabled", !_isNew);
            builder.AddAttribute(54, "value", _isDashboard);
            builder.AddAttribute(55, "valueChanged", EventCallback.Factory.Create<bool>(this, value => _isDashboard = value));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();

            // Only Velvobex admins see the hidden flag. The current value is still sent on save
            // for every user, so other users keep it unchanged.
            if (AuthenticationState != null && AuthenticationState.User.IsVelvobexAdmin())
            {
                builder.OpenElement(56, "div");
                builder.AddAttribute(57, "class", "row");
                builder.OpenElement(58, "div");
                builder.AddAttribute(59, "class", "col-md-12");
                builder.OpenElement(60, "div");
                builder.AddAttribute(61, "class", "form-group");
                builder.AddMarkupContent(62, "<label for=\"isHidden\">&nbsp;</label>");
                builder.OpenElement(63, "div");
                builder.AddAttribute(64, "class", "custom-control custom-checkbox");
                builder.OpenComponent<InputCheckbox>(65);
                builder.AddAttribute(66, "class", "custom-control-input");
                builder.AddAttribute(67, "id", "isHidden");
                // Config is never null here, because OnParametersSetAsync assigns one for both new
                // and loaded resources.
                builder.AddAttribute(68, "Value", _resourceModel.Config.Hidden);
                builder.AddAttribute(69, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => _resourceModel.Config.Hidden = value));
                builder.AddAttribute(70, "ValueExpression", (Expression<Func<bool>>)(() => _resourceModel.Config.Hidden));
                builder.CloseComponent();
                builder.OpenElement(72, "label");
                builder.AddAttribute(73, "class", "custom-control-label");
                builder.AddAttribute(74, "for", "isHidden");
                builder.AddContent(75, T["HiddenResourceLabel|Hidden Resource"].Value);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
        }

        private void RenderRolesTab(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DualListbox<RoleModel>>(81);
            // The base lists hold the server state from the latest tab selection; the AssignedList
            // and UnassignedList attributes below carry the working lists seeded on the first
            // selection.
            builder.AddAttribute(82, "CurrentAssignedList", _baseAssignedRoles);
            builder.AddAttribute(83, "CurrentUnassignedList", _baseUnassignedRoles);
            // Roles are matched by Id, so instances from separate fetches count as the same role.
            builder.AddAttribute(84, "IsInstance", new Func<RoleModel, RoleModel, bool>((m1, m2) => m1.Id == m2.Id));
            builder.AddAttribute(85, "ItemName", new Func<RoleModel, string>(i => i.Name));
            builder.AddAttribute(86, "ItemId", new Func<RoleModel, string>(i => i.Id));
            // Case-insensitive substring match done by upper-casing both sides, e.g. "adm" matches
            // "Admin"; roles with a blank name never match.
            builder.AddAttribute(87, "SearchFilter", new Func<RoleModel, string, bool>((i, t) => !string.IsNullOrWhiteSpace(i.Name) && i.Name.ToUpper().Contains(t.ToUpper())));
            // Each callback replaces the whole pending list, which is sent unchanged on save.
            builder.AddAttribute(88, "OnAssignedListUpdated", new Action<List<RoleModel>>(OnRolesAssigned));
            builder.AddAttribute(89, "OnUnassignedListUpdated", new Action<List<RoleModel>>(OnRolesUnassigned));
            builder.AddAttribute(90, "UnassignedList", _unassignedRoles);
            builder.AddAttribute(91, "AssignedList", _assignedRoles);
            builder.CloseComponent();
        }

        private void RenderFooter(RenderTreeBuilder builder)
        {
            builder.OpenElement(93, "button");
            builder.AddAttribute(94, "type", "submit");
            builder.AddAttribute(95, "class", "btn btn-success text-white");
            // The footer sits outside the EditForm, so saving runs through this onclick handler
            // rather than through form submission.
            builder.AddAttribute(96, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(HandleValidSubmit)));
            builder.AddContent(97, T["Global_Save|Save"].Value);
            builder.CloseElement();

            builder.OpenElement(99, "button");
            builder.AddAttribute(100, "type", "button");
            builder.AddAttribute(101, "class", "btn btn-danger text-white");
            // Closing cancels the modal without posting anything.
            builder.AddAttribute(102, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(ModalInstance.CancelAsync)));
            builder.AddContent(103, T["Global_Close|Close"].Value);
            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // Gives the component a context before parameters arrive; OnParametersSetAsync
            // replaces it with one over the real model.
            _editContext = new EditContext(new ResourceModel());
        }

        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();

            await ExecuteWithSpinner(async () =>
            {
                // The model and EditContext are only built while isFirstRender holds.
                if (isFirstRender)
                {
                    // A null or empty Id means create mode.
                    _isNew = string.IsNullOrEmpty(Id);

                    if (_isNew)
                    {
                        // The id is generated here and sent in CreateResource, so the same value
                        // can be returned in the modal result after saving.
                        _resourceModel = new ResourceModel { Id = Guid.NewGuid().ToString(), };
                        _resourceModel.Config = new ResourceConfigModel();
                    }
                    else
                    {
                        var getResource = await Client.GetAsync<QuerySingleton<ResourceModel>>(
                        new GetResourceById { ResourceId = Id });

                        _resourceModel = getResource.Item;
                        // A loaded resource without config gets one with an empty Icon, so the
                        // details tab and UpdateResource can read Config without a null check.
                        _resourceModel.Config ??= new ResourceConfigModel { Icon = string.Empty };
                        // Exact, case-sensitive comparison: Type "dashboard" turns the switch on,
                        // while any other value, including "Dashboard", shows Report.
                        _isDashboard = _resourceModel.Type == "dashboard";
                    }

                    _editContext = new EditContext(_resourceModel);
                    // The modal instance receives the same context that the form edits.
                    ModalInstance.SetEditContext(_editContext);
                }
            });
        }

        private WebServiceValidator _webServiceValidator;
        protected async Task<bool> HandleValidSubmit()
        {
            // Errors from an earlier attempt are cleared before the new request.
            _webServiceValidator.ClearErrors();
            try
            {
                await ExecuteWithSpinner(async () =>
                {
                    if (_isNew)
                    {
                        // Create sends the type flag and only Hidden inside Config; Icon keeps its
                        // default.
                        await Client.PostAsync(new CreateResource
                        {
                            Id = _resourceModel.Id,
                            Name = _resourceModel.Name,
                            IsDashboard = _isDashboard,
                            RolesToAssign = _rolesToAssign,
                            RolesToUnassign = _rolesToUnassign,
                            Config = new ResourceConfigModel
                            {
                                Hidden = _resourceModel.Config != null && _resourceModel.Config.Hidden,
                            },
                        });
                    }
                    else
                    {
                        // Update carries no type, and it keeps the loaded Icon, falling back to an
                        // empty string when Config is null.
                        await Client.PostAsync(new UpdateResource
                        {
                            Id = _resourceModel.Id,
                            Name = _resourceModel.Name,
                            Config = new ResourceConfigModel
                            {
                                Hidden = _resourceModel.Config != null && _resourceModel.Config.Hidden,
                                Icon = _resourceModel.Config != null ? _resourceModel.Config.Icon : string.Empty,
                            },
                            RolesToAssign = _rolesToAssign,
                            RolesToUnassign = _rolesToUnassign,
                        });
                    }
                });

                // The modal closes only after the post returns without throwing; its result
                // carries the resource id.
                await ModalInstance.ForceCloseAsync(ModalResult.Ok(_resourceModel.Id));
                return true;
            }
            catch (ServiceStack.WebServiceException ex)
            {
                _webServiceValidator.DisplayErrors(ex);
            }

            return false;
        }

        /// <summary>
        /// Readonly and refilled in place, so the DualListbox keeps the same list instances across
        /// tab selections.
        /// </summary>
        private readonly List<RoleModel> _baseUnassignedRoles = new();
        private readonly List<RoleModel> _baseAssignedRoles = new();
        /// <summary>
        /// Null until the roles tab is first selected; then seeded once and handed to the
        /// DualListbox as its working lists.
        /// </summary>
        private List<RoleModel> _unassignedRoles;
        private List<RoleModel> _assignedRoles;

        /// <summary>
        /// Start empty, so saving without visiting the roles tab sends no role changes.
        /// </summary>
        private List<RoleModel> _rolesToAssign = new();
        private List<RoleModel> _rolesToUnassign = new();

        private void OnRolesAssigned(List<RoleModel> roles)
        {
            _rolesToAssign = roles;
            ModalInstance.SetHasChanges();
        }

        private void OnRolesUnassigned(List<RoleModel> roles)
        {
            _rolesToUnassign = roles;
            ModalInstance.SetHasChanges();
        }


        private async Task RolesTabSelected()
        {
            await ExecuteWithSpinner(async () =>
            {
                // The two queries run one after the other with the same resource id; for a new
                // resource that id has not been saved yet.
                var getUnassignedRoles = await Client.GetAsync<QueryList<RoleModel>>(new GetRolesByResource
                {
                    Assigned = false,
                    SelectedResourceId = _resourceModel.Id,
                });

                var getAssignedRoles = await Client.GetAsync<QueryList<RoleModel>>(new GetRolesByResource
                {
                    Assigned = true,
                    SelectedResourceId = _resourceModel.Id,
                });

                // Only the first selection seeds the working lists, so picks made in the listbox
                // survive revisiting the tab, while the base lists below refresh every time.
                if (_unassignedRoles == null)
                {
                    _unassignedRoles = new List<RoleModel>();
                    _unassignedRoles.AddRange(getUnassignedRoles.Results);
                }
                if (_assignedRoles == null)
                {
                    _assignedRoles = new List<RoleModel>();
                    _assignedRoles.AddRange(getAssignedRoles.Results);
                }

                _baseUnassignedRoles.Clear();
                _baseUnassignedRoles.AddRange(getUnassignedRoles.Results);

                _baseAssignedRoles.Clear();
                _baseAssignedRoles.AddRange(getAssignedRoles.Results);

                ModalInstance.SetHasChanges();
            });
        }
    }
}
