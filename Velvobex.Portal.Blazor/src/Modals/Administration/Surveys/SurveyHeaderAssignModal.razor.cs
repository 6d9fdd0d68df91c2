/*
 * Shows a large modal that posts an AssignSurveyCommand for the survey given by Id, combining
 * three choices: reassign to another user, send to a mobile device, and mark a completed survey as
 * incomplete. OnInitializedAsync wraps the single command object in an EditContext, and
 * OnParametersSetAsync loads the user list on first render and hands that context to the modal
 * instance. The body stays empty apart from the Block until the list arrives, then renders
 * switches whose callbacks write into the command and the _reassign flag. LoadUsers is called
 * again whenever the reassign or send-to-device choice changes the needed filter. OnSave picks the
 * target user, posts the command, and either closes the modal or shows the server's validation
 * errors.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Shared.Components.Administration;
using Velvobex.Portal.Blazor.Shared.Components.Displays;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;
using Velvobex.Portal.Blazor.Shared.Extensions;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.Blazor.Shared.Components.Inputs;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Commands;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Queries;
using Velvobex.Portal.ServiceModel.Domain.Survey.Commands;
using Velvobex.Portal.ServiceModel.Extensions;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;

namespace Velvobex.Portal.Blazor.Modals.Administration.Surveys
{

    [Authorize]
    [Modal(name: "UserSelector",  size: ModalSize.Large, RequireAuthentication = true)]
    [ModelModal(typeof (UserModel))]
    public class SurveyHeaderAssignModal : VelvobexComponentBase
    {
        /// <summary>
        /// Built over _assignSurveyCommand, so the data-annotation validator, the server validator
        /// and the modal instance all see the same command object as the form model.
        /// </summary>
        private EditContext _editContext;
        /// <summary>
        /// Set only through the reference capture in BuildForm, so it stays null until the form has
        /// rendered at least once.
        /// </summary>
        private WebServiceValidator _webServiceValidator;
        /// <summary>
        /// Null until the first LoadUsers call completes; BuildBody uses that null to skip the
        /// tabs, and each later reload replaces the whole list.
        /// </summary>
        private QueryList<UserModel> _userList;
        /// <summary>
        /// Null means no real user is chosen, either because nothing was picked or because the
        /// placeholder row was picked; OnSave refuses to post in reassign mode while it is null.
        /// </summary>
        private UserModel _selectedUser;
        /// <summary>
        /// Created once and never replaced, so switch values and UserId persist across every
        /// interaction for the life of the modal.
        /// </summary>
        private readonly AssignSurveyCommand _assignSurveyCommand = new AssignSurveyCommand();
        /// <summary>
        /// Decides both whether the user picker is shown and whether OnSave takes UserId from the
        /// picked user or from SurveyOwnerId.
        /// </summary>
        private bool _reassign;

        [CascadingParameter] private ModalInstance ModalInstance { get; set; }
        [Parameter] public string Id { get; set; }
        /// <summary>
        /// Null marks an unassigned survey, which forces reassign mode; the value is also sent as
        /// ExcludeUserId when loading users.
        /// </summary>
        [Parameter] public Guid? SurveyOwnerId { get; set; }
        [Parameter] public bool IsComplete { get; set; }
        private InputSwitch _markAsIncompleteSwitch { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ModalComponent>(0);
            builder.AddAttribute(1, "Body", new RenderFragment(BuildBody));
            builder.AddAttribute(2, "Footer", new RenderFragment(BuildFooter));
            builder.CloseComponent();
        }

        private void BuildBody(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Block>(10);
            builder.AddAttribute(11, "ShowOnLoad", false);
            builder.AddComponentReferenceCapture(12, value => Block = (Block)value);
            builder.CloseComponent();

            // Before users load, only the Block renders; once LoadUsers sets _userList, the next
            // render adds the tabs.
            if (_userList == null)
            {
                return;
            }

            builder.OpenComponent<TabContainer>(13);
            builder.AddAttribute(14, "Tabs", new RenderFragment(BuildTabs));
            builder.CloseComponent();
        }

        private void BuildTabs(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Tab>(20);
            builder.AddAttribute(21, "Title", T["AssignmentDetailsLabel|Reassign and Revert Audit to Incomplete"]);
            builder.AddAttribute(22, "ChildContent", new RenderFragment(BuildTabContent));
            builder.CloseComponent();
        }

        private void BuildTabContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<EditForm>(30);
            builder.AddAttribute(31, "EditContext", _editContext);
            // The fragment ignores its EditContext argument and always renders BuildForm, which is
            // fine because it is the same _editContext passed above.
            builder.AddAttribute(32, "ChildContent", new RenderFragment<EditContext>(context => BuildForm));
            builder.CloseComponent();
        }

        private void BuildForm(RenderTreeBuilder builder)
        {
            // Client-side annotation errors and server errors from WebServiceValidator both feed
            // the ValidationSummary that follows.
            builder.OpenComponent<DataAnnotationsValidator>(40);
            builder.CloseComponent();
            builder.OpenComponent<WebServiceValidator>(41);
            builder.AddComponentReferenceCapture(42, value => _webServiceValidator = (WebServiceValidator)value);
            builder.CloseComponent();
            builder.OpenComponent<ValidationSummary>(43);
            builder.CloseComponent();

            builder.OpenElement(44, "div");
            builder.AddAttribute(45, "class", "row");

            // Reassign switch
            builder.OpenElement(50, "div");
            builder.AddAttribute(51, "class", "col-md-4");
            builder.OpenElement(52, "div");
            builder.AddAttribute(53, "class", "form-group");
            builder.OpenElement(54, "label");
            builder.AddContent(55, T["ReassignToUserLabel|Reassign"]);
            builder.AddContent(56, ":");
            builder.CloseElement();
            builder.OpenComponent<InputSwitch>(57);
            builder.AddAttribute(58, "OffIcon", "fas fa-times");
            builder.AddAttribute(59, "OffColor", "warning");
            builder.AddAttribute(60, "OffTooltip", T["Keep current owner"]);
            builder.AddAttribute(61, "OnIcon", "fas fa-check");
            builder.AddAttribute(62, "OnColor", "success");
            builder.AddAttribute(63, "OnTooltip", T["Assign to another user"]);
            builder.AddAttribute(64, "ValueChanged", EventCallback.Factory.Create<bool>(this, OnReassignChanged));
            // ValueExpression only identifies the field; the value is passed one way and changes
            // come back through OnReassignChanged rather than through two-way binding.
            builder.AddAttribute(65, "ValueExpression", (Expression<Func<bool>>)(() => _reassign));
            builder.AddAttribute(66, "Value", _reassign);
            builder.AddAttribute(67, "LabelWidth", 32);
            builder.AddAttribute(68, "HandleWidth", 32);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            // Send to device switch
            builder.OpenElement(70, "div");
            builder.AddAttribute(71, "class", "col-md-4");
            builder.OpenElement(72, "div");
            builder.AddAttribute(73, "class", "form-group");
            builder.OpenElement(74, "label");
            builder.AddContent(75, T["SendToDeviceLabel|Send to Mobile Device"]);
            builder.AddContent(76, ":");
            builder.CloseElement();
            builder.OpenComponent<InputSwitch>(77);
            builder.AddAttribute(78, "OffIcon", "fas fa-times");
            builder.AddAttribute(79, "OffColor", "warning");
            builder.AddAttribute(80, "OffTooltip", T["Only Assign"]);
            builder.AddAttribute(81, "OnIcon", "fas fa-check");
            builder.AddAttribute(82, "OnColor", "success");
            builder.AddAttribute(83, "OnTooltip", T["Assign and Send"]);
            builder.AddAttribute(84, "ValueChanged", EventCallback.Factory.Create<bool>(this, OnSendToDeviceChanged));
            // Same one-way pattern: OnSendToDeviceChanged writes SendToDevice and may also change
            // SetIncomplete and the user list.
            builder.AddAttribute(85, "ValueExpression", (Expression<Func<bool>>)(() => _assignSurveyCommand.SendToDevice));
            builder.AddAttribute(86, "Value", _assignSurveyCommand.SendToDevice);
            builder.AddAttribute(87, "LabelWidth", 32);
            builder.AddAttribute(88, "HandleWidth", 32);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            // Mark as incomplete switch, only for completed surveys
            if (IsComplete)
            {
                builder.OpenElement(90, "div");
                builder.AddAttribute(91, "class", "col-md-4");
                builder.OpenElement(92, "div");
                builder.AddAttribute(93, "class", "form-group");
                builder.OpenElement(94, "label");
                builder.AddContent(95, T["MarkAsIncompleteLabel|Mark Audit as Incomplete"]);
                builder.AddContent(96, ":");
                builder.CloseElement();
                builder.OpenComponent<InputSwitch>(97);
                builder.AddAttribute(98, "OffIcon", "fas fa-times");
                builder.AddAttribute(99, "OffColor", "warning");
                builder.AddAttribute(100, "OffTooltip", T["Keep as Complete"]);
                builder.AddAttribute(101, "OnIcon", "fas fa-check");
                builder.AddAttribute(102, "OnColor", "success");
                builder.AddAttribute(103, "OnTooltip", T["Mark as Incomplete"]);
                builder.AddAttribute(104, "ValueChanged", EventCallback.Factory.Create<bool>(this, OnMarkIncompleteChanged));
                builder.AddAttribute(105, "ValueExpression", (Expression<Func<bool>>)(() => _assignSurveyCommand.SetIncomplete));
                builder.AddAttribute(106, "Value", _assignSurveyCommand.SetIncomplete);
                builder.AddAttribute(107, "LabelWidth", 32);
                builder.AddAttribute(108, "HandleWidth", 32);
                // While sending is on, this switch is locked; OnSendToDeviceChanged has already
                // forced SetIncomplete to true. Turning sending off unlocks the switch but leaves
                // SetIncomplete true until the user clears it.
                builder.AddAttribute(109, "Disabled", _assignSurveyCommand.SendToDevice);
                builder.AddComponentReferenceCapture(110, value => _markAsIncompleteSwitch = (InputSwitch)value);
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();

            // User selection, only when reassigning
            if (_reassign)
            {
                builder.OpenElement(120, "div");
                builder.AddAttribute(121, "class", "row");
                builder.OpenElement(122, "div");
                builder.AddAttribute(123, "class", "col-md-12");
                builder.OpenElement(124, "div");
                builder.AddAttribute(125, "class", "form-group");
                builder.OpenElement(126, "label");
                builder.AddContent(127, T["AssignToUserLabel|Assign to User"]);
                builder.AddContent(128, ":");
                builder.CloseElement();
                builder.OpenComponent<DynamicSelect<UserModel>>(129);
                builder.AddAttribute(130, "FieldName", "UserId");
                builder.AddAttribute(131, "SelectedItem", _selectedUser);
                // Includes the placeholder row that LoadUsers inserts at index 0.
                builder.AddAttribute(132, "Items", _userList.Results);
                builder.AddAttribute(133, "OnSelectedItemChanged", EventCallback.Factory.Create<UserModel>(this, OnSelectUser));
                builder.AddAttribute(134, "DefaultText", T["SelectUserDefault|Select User..."]);
                // Each row shows the full name, followed by the email in square brackets only when
                // the email is non-empty; the placeholder has no email, so only its text appears.
                builder.AddAttribute(135, "Item", new RenderFragment<UserModel>(user => itemBuilder =>
                    itemBuilder.AddContent(136, user?.FullName + (string.IsNullOrEmpty(user?.EmailAddress) ? string.Empty : " [" + user.EmailAddress + "]"))));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
        }

        private void BuildFooter(RenderTreeBuilder builder)
        {
            // Apply runs OnSave through onclick; Cancel runs OnClose, which closes with a cancel
            // result.
            builder.OpenElement(200, "button");
            builder.AddAttribute(201, "type", "submit");
            builder.AddAttribute(202, "class", "btn btn-success text-white");
            builder.AddAttribute(203, "onclick", new Func<Task>(OnSave));
            builder.AddContent(204, T["Apply|Apply"]);
            builder.CloseElement();
            builder.OpenElement(205, "button");
            builder.AddAttribute(206, "type", "button");
            builder.AddAttribute(207, "class", "btn btn-danger text-white");
            builder.AddAttribute(208, "onclick", new Func<Task>(OnClose));
            builder.AddContent(209, T["Cancel|Cancel"]);
            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // Must exist before the first render, because BuildTabContent passes it to EditForm
            // and OnParametersSetAsync registers it with the modal instance.
            _editContext = new EditContext(_assignSurveyCommand);
        }
        
        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();
            if (!SurveyOwnerId.HasValue) // Always show the reassign control if this
            {                            // is an unassigned Survey
                _reassign = true;
            }
            // The isFirstRender check keeps later parameter updates from fetching users again. The
            // first load is unfiltered by devices because SendToDevice starts false.
            await ExecuteWithSpinner(async () =>
                                     {
                                         if (isFirstRender)
                                         {
                                             await LoadUsers(false);
                                             ModalInstance.SetEditContext(_editContext);
                                         }
                                     });
        }
        
        protected async Task OnSave()
        {
            // Clears errors from an earlier failed attempt before this one is checked.
            _webServiceValidator?.ClearErrors();
            // With all three options off there is nothing to apply, so the method returns silently
            // and the modal stays open.
            if (!_assignSurveyCommand.SendToDevice
                && !_reassign
                && !_assignSurveyCommand.SetIncomplete)
            {
                return;
            }
            _assignSurveyCommand.Id = Id;
            // In reassign mode a real selection is required, so picking the placeholder blocks
            // saving. Otherwise the survey stays with its current owner; that branch is normally
            // unreachable for an unowned survey, because _reassign is forced true.
            if (_reassign)
            {
                if (_selectedUser == null)
                {
                    return;
                }
                _assignSurveyCommand.UserId = _selectedUser.Id.AsGuid();
            }
            else
            {
                if (!SurveyOwnerId.HasValue)
                {
                    return;
                }
                _assignSurveyCommand.UserId = SurveyOwnerId.Value;
            }
            try
            {
                // Success closes the modal with Ok(true). A WebServiceException keeps it open and
                // shows the server errors; other exceptions are not caught here.
                await ExecuteWithSpinner(async () =>
                                         {
                                             await Client.PostAsync(_assignSurveyCommand);
                                         });
                await ModalInstance.ForceCloseAsync(ModalResult.Ok(true));
            }
            catch (WebServiceException ex)
            {
                _webServiceValidator.DisplayErrors(ex);
            }
        }

        protected Task OnClose()
        {
            return ModalInstance.CloseAsync(ModalResult.Cancel());
        }

        private Task OnSelectUser(UserModel user)
        {
            // The placeholder has a null Id and is treated as no selection. UserId is then left
            // unchanged, but OnSave overwrites it anyway. For example, choosing a real user and
            // then the placeholder leaves _selectedUser null, so Apply does nothing.
            _selectedUser = user?.Id == null ? null : user;
            if (_selectedUser != null)
            {
                _assignSurveyCommand.UserId = user.Id.AsGuid();
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Turning sending on also marks the survey incomplete. Turning it off changes only
        /// SendToDevice.
        /// </summary>
        private Task OnSendToDeviceChanged(bool newValue)
        {
            _assignSurveyCommand.SendToDevice = newValue;
            if (newValue)
            {
                // Returns an already completed task, so it is safe not to await it.
                OnMarkIncompleteChanged(true);
            }
            // The list is reloaded only while the picker is visible; with sending on, only users
            // with active devices are fetched. The current selection is not cleared by the reload.
            if (_reassign)
            {
                return LoadUsers(newValue);
            }

            return Task.CompletedTask;
        }
        
        private Task OnMarkIncompleteChanged(bool newValue)
        {
            _assignSurveyCommand.SetIncomplete = newValue;
            return Task.CompletedTask;
        }

        private Task OnReassignChanged(bool newValue)
        {
            _reassign = newValue;
            // Switching on reloads users with the current device filter, so the picker reflects
            // whether sending is on.
            if (newValue) 
            {
                return LoadUsers(_assignSurveyCommand.SendToDevice);
            }
            else
            {
                if (!SurveyOwnerId.HasValue)
                {
                    // Reassigned checkbox should not be unchecked if this is an unassigned Survey
                    _reassign = true;
                    return Task.CompletedTask;
                }
                // Switching off for an owned survey drops any picked user and points the command
                // back at the existing owner.
                _selectedUser = null;
                _assignSurveyCommand.UserId = SurveyOwnerId.Value;
            }
            return Task.CompletedTask;
        }

        private async Task LoadUsers(bool onlyWithActiveDevices)
        {
            // Lists users in the "Insight" role, excluding the current owner;
            // onlyWithActiveDevices narrows the list further when sending to a device.
            GetUsersWithRoles getUsersCommand = new GetUsersWithRoles()
                                                {
                                                    OnlyWithActiveDevices = onlyWithActiveDevices,
                                                    RoleNames = new List<string>(){"Insight"},
                                                    ExcludeUserId = SurveyOwnerId
                                                };
            await ExecuteWithSpinner(async () =>
                                     {
                                         // A fresh list arrives on each call, so each reload has
                                         // exactly one placeholder inserted.
                                         _userList = await Client.GetAsync<QueryList<UserModel>>(getUsersCommand);
                                         // A placeholder entry with no Id is put at index 0. If it
                                         // is picked, OnSelectUser treats it as no selection, so
                                         // the picker's default row never reaches the command.
                                         _userList.Results.Insert(0, new UserModel()
                                                                     {
                                                                         FullName = T[ "SelectUser|Select User..."]
                                                                     });
                                     });
        }
    }
}
