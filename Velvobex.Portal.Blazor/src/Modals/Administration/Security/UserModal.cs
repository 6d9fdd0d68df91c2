/*
 * Edits one user account in a modal dialog. It loads the user by Id, or starts a new record with a
 * fresh GUID when the service returns none, and binds that record to an EditContext that it shares
 * with the hosting modal. The render tree is built by hand, and the Details, Roles and Data Groups
 * tabs each appear only when the signed-in user's roles allow them. The Roles and Data Groups tabs
 * fetch assignments when selected, and the dual list boxes report pending changes into lists that
 * travel with the create or update request on Save. Most footer actions post one command, set
 * reloadRequired and rerun OnParametersSetAsync so the user is fetched again. A pending
 * profile-picture removal is posted only after the save request succeeds.
 */
using System.Globalization;
using System.Linq.Expressions;

using FluentValidation;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

using Velvobex.Portal.Blazor.Modals.Security;
using Velvobex.Portal.Blazor.Shared.Components.Administration;
using Velvobex.Portal.Blazor.Shared.Components.Buttons;
using Velvobex.Portal.Blazor.Shared.Components.Displays;
using Velvobex.Portal.Blazor.Shared.Components.Inputs;
using Velvobex.Portal.Blazor.Shared.Components.Menus;
using Velvobex.Portal.Blazor.Shared.Extensions;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Commands;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Queries;
using Velvobex.Portal.ServiceModel.Domain.Authorisation.Models;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Models;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Queries;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.Blazor.Modals.Administration.Security
{
    [Modal("User Modal", Shared.Components.Modal.ModalSize.Large, null, true, false)]
    [StringLocalizerKey("User")]
    public class UserModal : VelvobexComponentBase
    {
        /// <summary>
        /// Supplied by the modal that hosts this component. The code uses it to register the edit
        /// context, to flag unsaved changes, and to close the dialog with either a cancel or an Ok
        /// result.
        /// </summary>
        [CascadingParameter]
        Shared.Components.Modal.ModalInstance ModalInstance { get; set; }

        /// <summary>
        /// The user id passed to GetUserById. When the service returns no item for it,
        /// OnParametersSetAsync builds a new user with a generated id, so the submitted record's id
        /// may differ from this value.
        /// </summary>
        [Parameter] public string Id { get; set; }
        /// <summary>
        /// When true, the footer offers the Set 2FA action for existing users, which opens
        /// RegisterTwoFactorModal for this Id.
        /// </summary>
        [Parameter] public bool Enable2FA { get; set; }

        /// <summary>
        /// Replaced with a context over the loaded userModel on each load. RenderBody hands it to
        /// the EditForm, and it is also registered with ModalInstance.
        /// </summary>
        EditContext editContext;
        UserModel userModel;
        ChangePasswordRequest changePasswordRequest;

        public List<string> acceptedImageFileTypes = new List<string> { ".png" };

        public IBrowserFile uploadedPrivlePic;
        /// <summary>
        /// Base64 text of the last uploaded image bytes. OnDeleteProfilePic resets it to an empty
        /// string.
        /// </summary>
        public string uploadedProfilePicBase64 = "";
        public FileUpload fileUploadComponent;
        public ElementReference deleteProfilePicButton;

        //Role and Data Group
        public List<RoleModel> unassignedRoles;
        /// <summary>
        /// Working lists passed to the roles DualListbox as UnassignedList and AssignedList. They
        /// are created and filled only the first time the tab is selected, while the base lists
        /// below are refilled on every selection.
        /// </summary>
        public List<RoleModel> assignedRoles;
        public List<RoleModel> baseUnassignedRoles = new List<RoleModel>();
        public List<RoleModel> baseAssignedRoles = new List<RoleModel>();
        /// <summary>
        /// Replaced wholesale by the list the DualListbox reports, not merged. Both start empty, so
        /// a save made without touching the Roles tab sends empty assign and unassign lists.
        /// </summary>
        public List<RoleModel> rolesToAssign = new List<RoleModel>();
        public List<RoleModel> rolesToUnassign = new List<RoleModel>();

        public List<DataGroupModel> unassignedDataGroups;
        public List<DataGroupModel> assignedDataGroups;

        public List<DataGroupModel> baseUnassignedDataGroups = new List<DataGroupModel>();
        public List<DataGroupModel> baseAssignedDataGroups = new List<DataGroupModel>();
        /// <summary>
        /// Replaced by the data-group DualListbox callbacks and sent unchanged in the create or
        /// update request. They start as empty lists.
        /// </summary>
        public List<DataGroupModel> dataGroupsToAssign = new List<DataGroupModel>();
        public List<DataGroupModel> dataGroupsToUnassign = new List<DataGroupModel>();

        /// <summary>
        /// Captured from the rendered WebServiceValidator in RenderForm. Each service call clears
        /// it first and fills it from a WebServiceException when the call fails.
        /// </summary>
        WebServiceValidator webServiceValidator;

        /// <summary>
        /// Set by OnDeleteProfilePic and checked after the save request, which then posts
        /// RemoveProfilePicture. A reload resets it to false.
        /// </summary>
        bool removeProfilePicture = false;
        /// <summary>
        /// Role filter toggles used by HideItem in RenderRolesTab. Both start as true, so every
        /// role is listed at first.
        /// </summary>
        bool showUserRoles = true;
        bool showSystemRoles = true;
        AuthenticationState authenticationState;
        bool isAdminAuthorized;
        bool isUserManagerAuthorized;
        bool isRoleManagerAuthorized;
        bool isDataGroupManagerAuthorized;
        /// <summary>
        /// Set by the footer actions before they call OnParametersSetAsync, so the user is fetched
        /// again even after the first render has passed.
        /// </summary>
        bool reloadRequired;
        /// <summary>
        /// Holds an instance made by this initializer until the first render. After that, the
        /// reference captured in RenderBody replaces it with the TabContainer that is actually
        /// rendered.
        /// </summary>
        TabContainer tabContainer = new TabContainer();

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // A placeholder context over an empty UserModel. It lets the form be built before the
            // real user is loaded, and OnParametersSetAsync replaces it.
            editContext = new EditContext(new UserModel());
        }

        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();

            await ExecuteWithSpinner(async () =>
            {
                // Loading is skipped on later parameter updates unless the base flag isFirstRender
                // is set or a footer action has set reloadRequired, so edits in progress are not
                // overwritten by routine re-renders.
                if (this.isFirstRender || reloadRequired)
                {
                    // Tabs are reset on every load, so after a reload the tab content events fire
                    // again when a tab is selected.
                    tabContainer.ResetTabs();

                    reloadRequired = false;
                    removeProfilePicture = false;

                    //We always need to get the user
                    var response = await Client.GetAsync<QuerySingleton<UserModel>>(new GetUserById { UserId = Id, IncludeProfilePicture = false });
                    // The request asks for the user without the profile picture. The model's
                    // ProfilePicture is therefore only set here through an upload in
                    // HandleUploadedFiles.
                    this.userModel = response.Item;

                    if (userModel == null)
                    {
                        // A missing user switches the modal into create mode. IsNew drives the
                        // CreateUserRequest branch on save and hides the read-only fields and the
                        // footer actions.
                        this.userModel = new UserModel { Id = Guid.NewGuid().ToString(), IsNew = true };
                    }

                    this.editContext = new EditContext(userModel);

                    authenticationState = await AuthenticationStateProvider.GetAuthenticationStateAsync();

                    // A null state ends the load before the role flags are set and before
                    // SetEditContext runs. On a first load the flags then stay false, and
                    // RenderForm shows no tabs.
                    if (authenticationState == null)
                        return;

                    // Any one of these three roles grants full access. The flag opens every tab
                    // and allows the update request.
                    isAdminAuthorized = authenticationState.User.IsInRole("GodMode") || authenticationState.User.IsInRole("Administrator") || authenticationState.User.IsInRole("KingMode");
                    isUserManagerAuthorized = authenticationState.User.IsInRole("User Manager");
                    isRoleManagerAuthorized = authenticationState.User.IsInRole("Role Manager");
                    isDataGroupManagerAuthorized = authenticationState.User.IsInRole("Data Group Manager");

                    // The modal receives the context only after the user and the role flags are in
                    // place, which is the last step of a load.
                    ModalInstance.SetEditContext(editContext);
                }


            });

        }

        protected async Task OnClose()
        {
            await ModalInstance.CancelAsync();
        }

        protected async Task<bool> HandleValidSubmit()
        {
            // Errors from the previous attempt are cleared first, so a successful save shows none
            // and a failed one shows only the new errors.
            webServiceValidator.ClearErrors();

            try
            {
                await ExecuteWithSpinner(async () =>
                {
                    // For an existing user nothing is posted unless the admin, user-manager,
                    // role-manager or data-group-manager flag is set. The modal still closes with
                    // Ok in that case.
                    if (!userModel.IsNew)
                    {
                        if (isAdminAuthorized || isUserManagerAuthorized || isRoleManagerAuthorized || isDataGroupManagerAuthorized)
                        {
                            // AdminUpdate is always true on this path. UserId and Id both carry
                            // the model's id.
                            await Client.PostAsync(new UpdateUserRequest
                            {
                                AdminUpdate = true,
                                Id = userModel.Id,
                                UserId = userModel.Id,
                                Name = userModel.Name,
                                FirstName = userModel.FirstName,
                                LastName = userModel.LastName,
                                FullName = userModel.FullName,
                                EmailAddress = userModel.EmailAddress,
                                ExternalId = userModel.ExternalId,
                                SsoIdentity = userModel.SsoIdentity,
                                PasswordChangeRequired = userModel.PasswordChangeRequired,
                                PasswordChangeDate = userModel.PasswordChangeDate,
                                PasswordNeverExpires = userModel.PasswordNeverExpires,
                                ExpirationDate = userModel.ExpirationDate,
                                Disabled = userModel.Disabled.HasValue,
                                UserProfilePicture = userModel.ProfilePicture,
                                Password = userModel.Password,
                                ConfirmPassword = userModel.ConfirmPassword,
                                ActivationUrl = Navigation.BaseUri + "Account/Activate",
                                RolesToAssign = rolesToAssign,
                                RolesToUnassign = rolesToUnassign,
                                DataGroupsToAssign = dataGroupsToAssign,
                                DataGroupsToUnassign = dataGroupsToUnassign
                            });
                        }
                    }
                    else
                    {
                        // This branch runs for every new user without any role check, unlike the
                        // update branch above.
                        await Client.PostAsync(new CreateUserRequest
                        {
                            Id = userModel.Id,
                            Name = userModel.Name,
                            FullName = userModel.FullName,
                            FirstName = userModel.FirstName,
                            LastName = userModel.LastName,
                            EmailAddress = userModel.EmailAddress,
                            ExternalId = userModel.ExternalId,
                            SsoIdentity = userModel.SsoIdentity,
                            PasswordChangeRequired = userModel.PasswordChangeRequired,
                            PasswordChangeDate = userModel.PasswordChangeDate,
                            PasswordNeverExpires = userModel.PasswordNeverExpires,
                            ExpirationDate = userModel?.ExpirationDate?.Date,
                            Disabled = userModel.Disabled.HasValue,
                            UserProfilePicture = userModel.ProfilePicture,
                            ActivationUrl = Navigation.BaseUri + "Account/Activate",
                            Password = userModel.Password,
                            ConfirmPassword = userModel.ConfirmPassword,
                            RolesToAssign = rolesToAssign,
                            RolesToUnassign = rolesToUnassign,
                            DataGroupsToAssign = dataGroupsToAssign,
                            DataGroupsToUnassign = dataGroupsToUnassign
                        });

                    }

                    // The removal is posted after the create or update call. A failure in that
                    // call throws before this point, so no removal is sent.
                    if (removeProfilePicture)
                    {
                        await Client.PostAsync(new RemoveProfilePicture { ProfilePicture = userModel.ProfilePicture });

                        // The model is cleared locally only after the removal request returns
                        // without throwing.
                        userModel.ProfilePicture = null;
                    }

                });


                // Reached only when every request inside the spinner succeeded. A
                // WebServiceException jumps to the catch, which leaves the modal open and shows
                // the errors.
                await ModalInstance.ForceCloseAsync(Shared.Components.Modal.Services.ModalResult.Ok(true));

                return true;
            }
            catch (ServiceStack.WebServiceException ex)
            {
                webServiceValidator.DisplayErrors(ex);
            }

            // False tells the caller that the save failed and that the modal is still open.
            return false;
        }


        private async Task OnRoleTabSelected()
        {
            await ExecuteWithSpinner(async () =>
            {
                // Two separate queries on the same endpoint, one per side, each filtered by the
                // Assigned flag for this user.
                var getUnassignedRoles = await Client.GetAsync(new GetRolesByUser { Assigned = false, SelectedUserId = userModel.Id });
                var getAssignedRoles = await Client.GetAsync(new GetRolesByUser { Assigned = true, SelectedUserId = userModel.Id });

                //this is needed so the component does not get confused updating the list with what we pass to it
                //the component should not change the original list
                if (this.unassignedRoles == null)
                {
                    this.unassignedRoles = new List<RoleModel>();
                    // The list is copied into a new instance, so the component never holds the
                    // query result itself.
                    this.unassignedRoles.AddRange(getUnassignedRoles.Results);
                }

                if (this.assignedRoles == null)
                {
                    this.assignedRoles = new List<RoleModel>();
                    this.assignedRoles.AddRange(getAssignedRoles.Results);
                }

                this.baseAssignedRoles.Clear();
                // The base lists are cleared and refilled in place on each selection, so the
                // DualListbox keeps the same list references while their contents reflect the
                // server's current assignments.
                this.baseAssignedRoles.AddRange(getAssignedRoles.Results);
                this.baseUnassignedRoles.Clear();
                this.baseUnassignedRoles.AddRange(getUnassignedRoles.Results);

                // Selecting the tab alone marks the modal as changed, even when the user makes no
                // edits.
                ModalInstance.SetHasChanges();

            });
        }

        private void OnRolesAssigned(List<RoleModel> roles)
        {
            // Called by the roles DualListbox through OnAssignedListUpdated. The reported list
            // becomes the payload for RolesToAssign on the next save.
            rolesToAssign = roles;
            ModalInstance.SetHasChanges();
        }

        private void OnRolesUnassigned(List<RoleModel> roles)
        {
            rolesToUnassign = roles;
            ModalInstance.SetHasChanges();
        }

        private async Task OnDataGroupTabSelected()
        {
            await ExecuteWithSpinner(async () =>
            {
                // The same request pattern as OnRoleTabSelected: one query for unassigned data
                // groups and one for assigned, both for userModel.Id.
                var getUnassignedDataGroups = await Client.GetAsync(new GetDataGroupsByUser { Assigned = false, SelectedUserId = userModel.Id });
                var getAssignedDataGroups = await Client.GetAsync(new GetDataGroupsByUser { Assigned = true, SelectedUserId = userModel.Id });

                //this is needed so the component does not get confused updating the list with what we pass to it
                //the component should not change the original list
                if (this.unassignedDataGroups == null)
                {
                    // Seeded only when null, so on later selections the working lists keep what
                    // the list box has done instead of being reset from the server.
                    this.unassignedDataGroups = new List<DataGroupModel>();
                    this.unassignedDataGroups.AddRange(getUnassignedDataGroups.Results);
                }

                if (this.assignedDataGroups == null)
                {
                    this.assignedDataGroups = new List<DataGroupModel>();
                    this.assignedDataGroups.AddRange(getAssignedDataGroups.Results);
                }

                this.baseAssignedDataGroups.Clear();
                this.baseAssignedDataGroups.AddRange(getAssignedDataGroups.Results);
                this.baseUnassignedDataGroups.Clear();
                this.baseUnassignedDataGroups.AddRange(getUnassignedDataGroups.Results);

                // As with roles, opening the tab marks the modal as changed.
                ModalInstance.SetHasChanges();

            });
        }

        private void OnDataGroupsAssigned(List<DataGroupModel> dataGroup)
        {
            // Receives the full assigned-side list from the DualListbox and stores that reference
            // for DataGroupsToAssign.
            dataGroupsToAssign = dataGroup;
            ModalInstance.SetHasChanges();
        }

        private void OnDataGroupsUnassigned(List<DataGroupModel> dataGroup)
        {
            dataGroupsToUnassign = dataGroup;
            ModalInstance.SetHasChanges();
        }

        public async Task HandleUploadedFiles(IReadOnlyList<IBrowserFile> uploadedFiles)
        {
            // Only the first file is used, and the others are ignored. An empty list makes First
            // throw InvalidOperationException.
            uploadedPrivlePic = uploadedFiles.First();

            using var stream = new MemoryStream();
            // The stream allows at most 512000 bytes. With the standard IBrowserFile behaviour, a
            // larger file makes the read throw instead of being truncated, so a 600 KB image fails
            // while a 400 KB image copies in full.
            await uploadedPrivlePic.OpenReadStream(512000).CopyToAsync(stream);

            byte[] fileBytes = stream.ToArray();

            // Base64 grows the size by about four thirds, so a 300,000-byte image becomes a
            // 400,000-character string.
            uploadedProfilePicBase64 = Convert.ToBase64String(fileBytes);

            // The raw bytes go onto the model, and the next create or update request sends them as
            // UserProfilePicture.
            this.userModel.ProfilePicture = fileBytes;

            ModalInstance.SetHasChanges();

            // StateHasChanged is needed because this handler is invoked by the upload component's
            // callback and changes fields that the rendered output reads.
            StateHasChanged();
        }

        public async Task OnDeleteProfilePic()
        {
            //Just clear out our upload tracker variables
            uploadedProfilePicBase64 = "";

            ModalInstance.SetHasChanges();

            removeProfilePicture = true;
            StateHasChanged();
        }


        private async Task OnEnableDisableUser()
        {
            // Set before the call so the OnParametersSetAsync below reloads the user. If the post
            // throws, the flag stays set and the next parameter update reloads instead.
            reloadRequired = true;

            webServiceValidator.ClearErrors();

            try
            {
                // Disable is true when the user currently has no disabled date, so each click
                // toggles the state shown by the footer button.
                await Client.PostAsync(new DisableEnableUser
                {
                    SelectedUserId = userModel.Id,
                    Disable = !userModel.Disabled.HasValue
                });
                await OnParametersSetAsync();

            }
            catch (ServiceStack.WebServiceException ex)
            {
                webServiceValidator.DisplayErrors(ex);
            }

            // This line sits after the try/catch block, so the modal closes with an Ok result on
            // both paths, including after errors have been displayed.
            await ModalInstance.ForceCloseAsync(Shared.Components.Modal.Services.ModalResult.Ok(true));
        }

        private async Task OnResetTwoFactor()
        {
            reloadRequired = true;

            webServiceValidator.ClearErrors();
            try
            {
                // After a successful reset, the reload fetches the user again, and the footer's
                // TwoFactorSet check decides whether Reset 2FA is still shown.
                await Client.PostAsync(new ResetUserTwoFactor { SelectedUserId = userModel.Id });
                await OnParametersSetAsync();
            }
            catch (ServiceStack.WebServiceException ex)
            {
                webServiceValidator.DisplayErrors(ex);
            }
        }

        private async Task OnResetUserLoginAttempts()
        {
            reloadRequired = true;

            webServiceValidator.ClearErrors();
            try
            {
                // The reload refreshes the read-only Invalid Login Attempts field from the server.
                await Client.PostAsync(new ResetUserLoginAttempts { SelectedUserId = userModel.Id });
                await OnParametersSetAsync();
            }
            catch (ServiceStack.WebServiceException ex)
            {
                webServiceValidator.DisplayErrors(ex);
            }
        }

        private async Task OnSendUserPasswordReset()
        {
            reloadRequired = true;

            webServiceValidator.ClearErrors();
            try
            {
                // Addressed by email address rather than user id. The activation link is built
                // from the app's base URI, and NewRegistration is false.
                await Client.PostAsync(new PasswordResetRequest { EmailAddress = userModel.EmailAddress, ActivationUrl = Navigation.BaseUri + "Account/Activate", NewRegistration = false });
                await OnParametersSetAsync();
            }
            catch (ServiceStack.WebServiceException ex)
            {
                webServiceValidator.DisplayErrors(ex);
            }
        }

        private async Task OnForceUserPasswordChange()
        {
            reloadRequired = true;

            webServiceValidator.ClearErrors();
            try
            {
                // The reload brings back the server's updated password flags, such as
                // PasswordChangeRequired, into the model.
                await Client.PostAsync(new ForcePasswordChange { SelectedUserId = userModel.Id });
                await OnParametersSetAsync();
            }
            catch (ServiceStack.WebServiceException ex)
            {
                this.webServiceValidator.DisplayErrors(ex);
            }
        }

        void OnSetTwoFactor()
        {
            // Opens a separate modal and passes the Id parameter as UserId. No reload is triggered
            // here.
            this.Modal.Show<RegisterTwoFactorModal>(this.T["Register2FA|Register Two Factor Modal"], new { UserId = Id });
        }

        /// <summary>
        /// Markup is built by hand with fixed sequence numbers per position. Blazor's diffing
        /// relies on each number staying tied to the same place in the tree, so numbers must not be
        /// reused or renumbered at random when an element is added.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Shared.Components.Modal.ModalComponent>(0);
            // The header is an inline fragment showing a localized title. Body and footer are
            // method groups cast to RenderFragment.
            builder.AddAttribute(1, "Header", (RenderFragment)(headerBuilder =>
            {
                headerBuilder.OpenElement(0, "h5");
                headerBuilder.AddAttribute(1, "class", "modal-title");
                headerBuilder.AddContent(2, T["UsersLabel|Users"].Value);
                headerBuilder.CloseElement();
            }));
            builder.AddAttribute(2, "Body", (RenderFragment)RenderBody);
            builder.AddAttribute(3, "Footer", (RenderFragment)RenderFooter);
            builder.CloseComponent();
        }

        private void RenderBody(RenderTreeBuilder builder)
        {
            // The Block component starts hidden, and its captured reference is stored in the base
            // Block property.
            builder.OpenComponent<Shared.Components.Block>(0);
            builder.AddAttribute(1, "ShowOnLoad", false);
            builder.AddComponentReferenceCapture(2, value => Block = (Shared.Components.Block)value);
            builder.CloseComponent();

            // Until a user is loaded, the body shows only the Block and no tabs.
            if (userModel != null)
            {
                builder.OpenComponent<TabContainer>(3);
                builder.AddAttribute(4, "Tabs", (RenderFragment)(tabsBuilder =>
                {
                    tabsBuilder.OpenComponent<EditForm>(0);
                    tabsBuilder.AddAttribute(1, "EditContext", editContext);
                    // The fragment ignores the context argument and returns RenderForm, which
                    // reads the editContext field directly.
                    tabsBuilder.AddAttribute(2, "ChildContent", (RenderFragment<EditContext>)(context => RenderForm));
                    tabsBuilder.CloseComponent();
                }));
                // The capture overwrites tabContainer with the rendered instance, so later
                // ResetTabs calls reach the live component.
                builder.AddComponentReferenceCapture(5, value => tabContainer = (TabContainer)value);
                builder.CloseComponent();
            }
        }

        private void RenderForm(RenderTreeBuilder builder)
        {
            // Validation components sit inside the EditForm so they pick up its cascaded
            // EditContext. The WebServiceValidator reference is captured here for the submit and
            // action handlers.
            builder.OpenComponent<DataAnnotationsValidator>(0);
            builder.CloseComponent();
            builder.OpenComponent<WebServiceValidator>(1);
            builder.AddComponentReferenceCapture(2, value => webServiceValidator = (WebServiceValidator)value);
            builder.CloseComponent();
            builder.OpenComponent<ValidationSummary>(3);
            builder.CloseComponent();

            // Each tab has its own role test. A user with only Role Manager sees the Roles tab
            // alone, and a user with only Data Group Manager sees the Data Groups tab alone.
            if (isAdminAuthorized || isUserManagerAuthorized)
            {
                builder.OpenComponent<Tab>(4);
                builder.AddAttribute(5, "Title", T["DetailsField|Details"].Value);
                builder.AddAttribute(6, "Icon", "far fa-info");
                builder.AddAttribute(7, "ChildContent", (RenderFragment)RenderDetailsTab);
                builder.CloseComponent();
            }

            if (isRoleManagerAuthorized || isAdminAuthorized || isUserManagerAuthorized)
            {
                builder.OpenComponent<Tab>(8);
                builder.AddAttribute(9, "Title", T["AssignedRolesField|Roles"].Value);
                builder.AddAttribute(10, "Icon", "far fa-user-tag");
                // Selecting the tab triggers the service load, so role lists are fetched on first
                // use and again on each selection.
                builder.AddAttribute(11, "OnTabSelected", EventCallback.Factory.Create(this, OnRoleTabSelected));
                builder.AddAttribute(12, "ChildContent", (RenderFragment)RenderRolesTab);
                builder.CloseComponent();
            }

            if (isDataGroupManagerAuthorized || isAdminAuthorized || isUserManagerAuthorized)
            {
                builder.OpenComponent<Tab>(13);
                builder.AddAttribute(14, "Title", T["DataGroupsField|Data Groups"].Value);
                builder.AddAttribute(15, "Icon", "far fa-layer-group");
                builder.AddAttribute(16, "OnTabSelected", EventCallback.Factory.Create(this, OnDataGroupTabSelected));
                builder.AddAttribute(17, "ChildContent", (RenderFragment)RenderDataGroupsTab);
                builder.CloseComponent();
            }
        }

        private void RenderDetailsTab(RenderTreeBuilder builder)
        {
            // A static empty row, rendered as one markup block above the fields.
            builder.AddMarkupContent(0, "<div class=\"form-group\"><div class=\"row mb-1\"></div></div>");

            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "form-group");
            // Each RenderTextRow call is wrapped in its own region, so the helper's sequence
            // numbers 0 to 16 are scoped and do not clash with this method's numbers or with each
            // other.
            builder.OpenRegion(3);
            // The label text is also used as the placeholder. The setter and the expression both
            // point at the same model property, so validation messages attach to it.
            RenderTextRow(builder, T["EmailAddressFieldLabel|Email Address"], T["EmailAddressFieldLabel|Email Address"], "text", null, userModel.EmailAddress, value => userModel.EmailAddress = value, () => userModel.EmailAddress);
            builder.CloseRegion();
            builder.OpenRegion(4);
            RenderTextRow(builder, T["FullNameFieldLabel|Full Name"], T["FullNameFieldLabel|Full Name"], "text", null, userModel.FullName, value => userModel.FullName = value, () => userModel.FullName);
            builder.CloseRegion();
            builder.OpenRegion(5);
            RenderTextRow(builder, T["ExternalIdentifierFieldLabel|External Identifier"], T["ExternalIdentifierFieldLabel|External Identifier"], "text", null, userModel.ExternalId, value => userModel.ExternalId = value, () => userModel.ExternalId);
            builder.CloseRegion();
            builder.OpenRegion(6);
            RenderTextRow(builder, T["SSOIdentityFieldLabel|SSO Identity"], T["SSOIdentityFieldLabel|SSO Identity"], "text", null, userModel.SsoIdentity, value => userModel.SsoIdentity = value, () => userModel.SsoIdentity);
            builder.CloseRegion();
            // The legacy login field is shown only to users the IsVelvobexOrPartnerAdmin extension
            // accepts.
            if (authenticationState.User.IsVelvobexOrPartnerAdmin())
            {
                builder.OpenRegion(7);
                RenderTextRow(builder, T["NameFieldLabel|Legacy Login"], T["NameFieldLabel|Legacy Login"], "text", null, userModel.Name, value => userModel.Name = value, () => userModel.Name);
                builder.CloseRegion();
            }
            builder.CloseElement();

            builder.AddMarkupContent(8, "<hr>");

            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "form-group");
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "row mb-1");
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "col-md-6");
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "custom-control mob-custom-control custom-checkbox");
            builder.OpenComponent<InputCheckbox>(17);
            builder.AddAttribute(18, "id", "passwordNeverExpires");
            builder.AddAttribute(19, "class", "custom-control-input");
            // Bound by hand as Value, ValueChanged and ValueExpression. That trio is what the
            // @bind-Value syntax expands to.
            builder.AddAttribute(20, "Value", userModel.PasswordNeverExpires);
            builder.AddAttribute(21, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => userModel.PasswordNeverExpires = value));
            builder.AddAttribute(22, "ValueExpression", (Expression<Func<bool>>)(() => userModel.PasswordNeverExpires));
            builder.CloseComponent();
            builder.OpenElement(23, "label");
            builder.AddAttribute(24, "class", "custom-control-label");
            builder.AddAttribute(25, "for", "passwordNeverExpires");
            builder.AddContent(26, T["PasswordNeverExpiresLabel|Password Never Expires"].Value);
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenComponent<ValidationMessage<bool>>(27);
            builder.AddAttribute(28, "For", (Expression<Func<bool>>)(() => userModel.PasswordNeverExpires));
            builder.AddAttribute(29, "id", "passwordNeverExpires");
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(30, "<hr>");

            // Read-only status fields are shown only for users that already exist, since a new
            // record has nothing to show.
            if (!userModel.IsNew)
            {
                builder.OpenElement(31, "div");
                builder.AddAttribute(32, "class", "row mb-1");
                builder.OpenElement(33, "label");
                builder.AddAttribute(34, "class", "col-md-4 col-form-label");
                builder.AddContent(35, T["PasswordChangeDateFieldLabel|Password Change Date"].Value);
                builder.CloseElement();
                builder.OpenElement(36, "div");
                builder.AddAttribute(37, "class", "col-md-8");
                builder.OpenComponent<InputDate<DateTimeOffset?>>(38);
                builder.AddAttribute(39, "class", "form-control form-control-plaintext");
                // Marked readonly in the browser. The ValueChanged callback is still wired, which
                // the input component needs to bind.
                builder.AddAttribute(40, "readonly", true);
                builder.AddAttribute(41, "Value", userModel.PasswordChangeDate);
                builder.AddAttribute(42, "ValueChanged", EventCallback.Factory.Create<DateTimeOffset?>(this, value => userModel.PasswordChangeDate = value));
                builder.AddAttribute(43, "ValueExpression", (Expression<Func<DateTimeOffset?>>)(() => userModel.PasswordChangeDate));
                builder.CloseComponent();
                builder.OpenComponent<ValidationMessage<DateTimeOffset?>>(44);
                builder.AddAttribute(45, "For", (Expression<Func<DateTimeOffset?>>)(() => userModel.PasswordChangeDate));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenElement(46, "div");
            builder.AddAttribute(47, "class", "row mb-1");
            builder.OpenElement(48, "label");
            builder.AddAttribute(49, "class", "col-md-4 col-form-label");
            builder.AddContent(50, T["UserExpirationDateField|User Account Valid Until"].Value);
            builder.CloseElement();
            builder.OpenElement(51, "div");
            builder.AddAttribute(52, "class", "col-md-8");
            // The expiration date is editable for new and existing users alike. Clearing the input
            // sets it to null.
            builder.OpenComponent<InputDate<DateTime?>>(53);
            builder.AddAttribute(54, "class", "form-control");
            builder.AddAttribute(55, "placeholder", T["ExpirationDateField|User Account Valid Until"].Value);
            builder.AddAttribute(56, "Value", userModel.ExpirationDate);
            builder.AddAttribute(57, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => userModel.ExpirationDate = value));
            builder.AddAttribute(58, "ValueExpression", (Expression<Func<DateTime?>>)(() => userModel.ExpirationDate));
            builder.CloseComponent();
            builder.OpenComponent<ValidationMessage<DateTime?>>(59);
            builder.AddAttribute(60, "For", (Expression<Func<DateTime?>>)(() => userModel.ExpirationDate));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Login attempts and the disabled date are shown only for existing users.
            if (!userModel.IsNew)
            {
                builder.AddMarkupContent(61, "<hr>");
                builder.OpenElement(62, "div");
                builder.AddAttribute(63, "class", "form-group");

                builder.OpenElement(64, "div");
                builder.AddAttribute(65, "class", "row mb-1");
                builder.OpenElement(66, "label");
                builder.AddAttribute(67, "class", "col-form-label col-md-4");
                builder.AddContent(68, T["InvalidLoginAttemptsField|Invalid Login Attempts"].Value);
                builder.CloseElement();
                builder.OpenElement(69, "div");
                builder.AddAttribute(70, "class", "col-md-8");
                builder.OpenComponent<InputNumber<int?>>(71);
                builder.AddAttribute(72, "class", "form-control form-control-plaintext");
                builder.AddAttribute(73, "readonly", true);
                builder.AddAttribute(74, "Value", userModel.InvalidLoginAttempts);
                builder.AddAttribute(75, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => userModel.InvalidLoginAttempts = value));
                builder.AddAttribute(76, "ValueExpression", (Expression<Func<int?>>)(() => userModel.InvalidLoginAttempts));
                builder.CloseComponent();
                builder.OpenComponent<ValidationMessage<int?>>(77);
                builder.AddAttribute(78, "For", (Expression<Func<int?>>)(() => userModel.InvalidLoginAttempts));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(79, "div");
                builder.AddAttribute(80, "class", "row mb-1");
                builder.OpenElement(81, "label");
                builder.AddAttribute(82, "class", "col-form-label col-md-4");
                builder.AddContent(83, T["DisabledField|Disabled"].Value);
                builder.CloseElement();
                builder.OpenElement(84, "div");
                builder.AddAttribute(85, "class", "col-md-8");
                builder.OpenElement(86, "input");
                builder.AddAttribute(87, "class", "form-control");
                builder.AddAttribute(88, "type", "date");
                builder.AddAttribute(89, "id", "start");
                builder.AddAttribute(90, "disabled");
                // A native date input bound by hand in the same shape @bind produces. The value is
                // formatted as yyyy-MM-dd in the invariant culture, and a null Disabled renders an
                // empty input.
                builder.AddAttribute(91, "value", BindConverter.FormatValue(userModel.Disabled, "yyyy-MM-dd", CultureInfo.InvariantCulture));
                builder.AddAttribute(92, "onchange", EventCallback.Factory.CreateBinder(this, (DateTimeOffset? value) => userModel.Disabled = value, userModel.Disabled, "yyyy-MM-dd", CultureInfo.InvariantCulture));
                // SetUpdatesAttributeName tells the renderer that onchange updates the value
                // attribute, so later diffs keep the browser's value in step with the model.
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();
                builder.OpenComponent<ValidationMessage<DateTimeOffset?>>(93);
                builder.AddAttribute(94, "For", (Expression<Func<DateTimeOffset?>>)(() => userModel.Disabled));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
            }

            builder.AddMarkupContent(95, "<hr>");

            builder.OpenElement(96, "div");
            builder.AddAttribute(97, "class", "form-group");
            builder.OpenRegion(98);
            // The new-password autocomplete hint is passed through. An empty password is sent as
            // it is in both requests.
            RenderTextRow(builder, T["PasswordField|Password"], T["PasswordField|Please enter your new password"], "password", "new-password", userModel.Password, value => userModel.Password = value, () => userModel.Password);
            builder.CloseRegion();
            builder.OpenRegion(99);
            RenderTextRow(builder, T["ConfirmPasswordField|Confirm Password"], T["ConfirmPasswordField|Please confirm your new password"], "password", "confirmpassword", userModel.ConfirmPassword, value => userModel.ConfirmPassword = value, () => userModel.ConfirmPassword);
            builder.CloseRegion();
            builder.CloseElement();
        }

        private void RenderTextRow(RenderTreeBuilder builder, string label, string placeholder, string type, string autocomplete, string value, Action<string> setValue, Expression<Func<string>> valueExpression)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row mb-1");
            builder.OpenElement(2, "label");
            builder.AddAttribute(3, "class", "col-md-4 col-form-label");
            builder.AddContent(4, label);
            builder.CloseElement();
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "col-md-8");
            builder.OpenComponent<InputText>(7);
            builder.AddAttribute(8, "type", type);
            builder.AddAttribute(9, "class", "form-control");
            builder.AddAttribute(10, "placeholder", placeholder);
            // A null autocomplete leaves the attribute out, which is how the Details text fields
            // avoid emitting it.
            if (autocomplete != null)
            {
                builder.AddAttribute(11, "autocomplete", autocomplete);
            }
            builder.AddAttribute(12, "Value", value);
            builder.AddAttribute(13, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            // The same expression feeds both the input and its ValidationMessage, so messages for
            // that property appear beneath its row.
            builder.AddAttribute(14, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.OpenComponent<ValidationMessage<string>>(15);
            builder.AddAttribute(16, "For", valueExpression);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        private void RenderRolesTab(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");
            // The log-out warning is static, unlocalized markup.
            builder.AddMarkupContent(2, "<div class=\"col-md-5\"><p class=\"text-warning mt-2\"><i class=\"far fa-exclamation-triangle mr-2\"></i>Users must be logged out and back in for Roles to take effect.</p></div>");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "col-md-7 text-right");

            // Wide screens show two toggle buttons. Narrow screens get the same toggles as
            // dropdown items below, and CSS display classes choose which of the two shows.
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "d-none d-sm-none d-md-block");
            builder.OpenComponent<FilterButton>(7);
            builder.AddAttribute(8, "CustomClass", showUserRoles ? "active" : "");
            builder.AddAttribute(9, "Colour", "primary");
            builder.AddAttribute(10, "OnClick", EventCallback.Factory.Create(this, () => showUserRoles = !showUserRoles));
            builder.AddAttribute(11, "ChildContent", (RenderFragment)(buttonBuilder => buttonBuilder.AddContent(0, T["UserRoleToggle|User Roles"].Value)));
            builder.CloseComponent();
            builder.OpenComponent<FilterButton>(12);
            builder.AddAttribute(13, "CustomClass", showSystemRoles ? "active" : "");
            builder.AddAttribute(14, "Colour", "primary");
            builder.AddAttribute(15, "OnClick", EventCallback.Factory.Create(this, () => showSystemRoles = !showSystemRoles));
            builder.AddAttribute(16, "ChildContent", (RenderFragment)(buttonBuilder => buttonBuilder.AddContent(0, T["SystemRoleToggle|System Roles"].Value)));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "d-block d-sm-block d-md-none");
            builder.OpenComponent<ButtonDropdownMenu>(19);
            builder.AddAttribute(20, "Title", T["RoleFilterButtonLabel|Role Filters"].Value);
            builder.AddAttribute(21, "Class", "mb-2");
            builder.AddAttribute(22, "ChildContent", (RenderFragment)(menuBuilder =>
            {
                menuBuilder.OpenRegion(0);
                RenderDropdownItem(menuBuilder, EventCallback.Factory.Create(this, () => showUserRoles = !showUserRoles), "user", "primary", showUserRoles ? "active" : "", T["UserRoleToggle|User Roles"]);
                menuBuilder.CloseRegion();
                menuBuilder.OpenRegion(1);
                RenderDropdownItem(menuBuilder, EventCallback.Factory.Create(this, () => showSystemRoles = !showSystemRoles), "flag", "primary", showSystemRoles ? "active" : "", T["SystemRoleToggle|System Roles"]);
                menuBuilder.CloseRegion();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            builder.OpenComponent<DualListbox<RoleModel>>(23);
            // The base lists carry the server's current assignments, while AssignedList and
            // UnassignedList below are the working copies the component edits.
            builder.AddAttribute(24, "CurrentAssignedList", baseAssignedRoles);
            builder.AddAttribute(25, "CurrentUnassignedList", baseUnassignedRoles);
            // Items match by Id, so a role fetched again as a new object still counts as the same
            // role.
            builder.AddAttribute(26, "IsInstance", new Func<RoleModel, RoleModel, bool>((m1, m2) => m1.Id == m2.Id));
            builder.AddAttribute(27, "ItemName", new Func<RoleModel, string>(i => i.Name));
            builder.AddAttribute(28, "ItemId", new Func<RoleModel, string>(i => i.Id));
            // The search is case-insensitive through ToUpper. A role with a blank name never
            // matches, even for an empty search term.
            builder.AddAttribute(29, "SearchFilter", new Func<RoleModel, string, bool>((i, t) => !string.IsNullOrWhiteSpace(i.Name) && i.Name.ToUpper().Contains(t.ToUpper())));
            builder.AddAttribute(30, "OnAssignedListUpdated", new Action<List<RoleModel>>(OnRolesAssigned));
            builder.AddAttribute(31, "OnUnassignedListUpdated", new Action<List<RoleModel>>(OnRolesUnassigned));
            builder.AddAttribute(32, "ItemHighlight", new Func<RoleModel, bool>(i => i.IsSystem));
            // System roles hide when their toggle is off, and so do user roles. With both toggles
            // off, every role is hidden.
            builder.AddAttribute(33, "HideItem", new Func<RoleModel, bool>(i => (!showSystemRoles && i.IsSystem) || (!showUserRoles && !i.IsSystem)));
            builder.AddAttribute(34, "UnassignedList", unassignedRoles);
            builder.AddAttribute(35, "AssignedList", assignedRoles);
            builder.CloseComponent();
        }

        private void RenderDataGroupsTab(RenderTreeBuilder builder)
        {
            // Set up the same way as the roles list box, without the filter toggles, the highlight
            // and the warning text.
            builder.OpenComponent<DualListbox<DataGroupModel>>(0);
            builder.AddAttribute(1, "CurrentAssignedList", baseAssignedDataGroups);
            builder.AddAttribute(2, "CurrentUnassignedList", baseUnassignedDataGroups);
            builder.AddAttribute(3, "IsInstance", new Func<DataGroupModel, DataGroupModel, bool>((m1, m2) => m1.Id == m2.Id));
            builder.AddAttribute(4, "ItemName", new Func<DataGroupModel, string>(i => i.Name));
            builder.AddAttribute(5, "ItemId", new Func<DataGroupModel, string>(i => i.Id));
            builder.AddAttribute(6, "SearchFilter", new Func<DataGroupModel, string, bool>((i, t) => !string.IsNullOrWhiteSpace(i.Name) && i.Name.ToUpper().Contains(t.ToUpper())));
            builder.AddAttribute(7, "OnAssignedListUpdated", new Action<List<DataGroupModel>>(OnDataGroupsAssigned));
            builder.AddAttribute(8, "OnUnassignedListUpdated", new Action<List<DataGroupModel>>(OnDataGroupsUnassigned));
            builder.AddAttribute(9, "UnassignedList", unassignedDataGroups);
            builder.AddAttribute(10, "AssignedList", assignedDataGroups);
            builder.CloseComponent();
        }

        private void RenderFooter(RenderTreeBuilder builder)
        {
            // Account actions exist only for saved users. A new user's footer has just Save and
            // Close.
            if (userModel != null && !userModel.IsNew)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "d-none d-sm-none d-md-block");
                builder.OpenRegion(2);
                // A null Disabled means an active account, shown as a red Disable button. Any
                // disabled date turns it into a green Enable button.
                RenderActionButton(builder, "mb-1 mr-1 btn btn-" + (!userModel.Disabled.HasValue ? "danger" : "success") + " text-white", EventCallback.Factory.Create(this, OnEnableDisableUser), !userModel.Disabled.HasValue ? T["DisablebuttonLabel|Disable"] : T["EnableButtonLabel|Enable"]);
                builder.CloseRegion();
                // Reset 2FA appears only when the loaded user already has two-factor set up, and
                // Set 2FA only when the Enable2FA parameter is true. Both may appear together.
                if (userModel.TwoFactorSet)
                {
                    builder.OpenRegion(3);
                    RenderActionButton(builder, "mb-1 mr-1 btn btn-primary text-white", EventCallback.Factory.Create(this, OnResetTwoFactor), T["ResetTwoFactor|Reset 2FA"]);
                    builder.CloseRegion();
                }
                if (Enable2FA)
                {
                    builder.OpenRegion(4);
                    RenderActionButton(builder, "mb-1 mr-1 btn btn-primary text-white", EventCallback.Factory.Create(this, OnSetTwoFactor), T["SetTwoFactor|Set 2FA"]);
                    builder.CloseRegion();
                }
                builder.OpenRegion(5);
                RenderActionButton(builder, "mb-1 btn btn-primary text-white", EventCallback.Factory.Create(this, OnResetUserLoginAttempts), T["ResetLoginAttempts|Reset Invalid Login Attempts"]);
                builder.CloseRegion();
                builder.OpenRegion(6);
                RenderActionButton(builder, "mb-1 btn btn-primary text-white", EventCallback.Factory.Create(this, OnSendUserPasswordReset), T["SendEmailsReset|Send Password Reset Link"]);
                builder.CloseRegion();
                builder.OpenRegion(7);
                RenderActionButton(builder, "mb-1 btn btn-primary text-white", EventCallback.Factory.Create(this, OnForceUserPasswordChange), T["ForcePasswordsReset|Force Password Reset"]);
                builder.CloseRegion();
                builder.CloseElement();

                // The narrow-screen dropdown repeats the same actions with the same handlers and
                // conditions, with icons instead of button colours.
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "d-block d-sm-block d-md-none");
                builder.OpenComponent<ButtonDropdownMenu>(10);
                builder.AddAttribute(11, "Title", T["UserActionsButtonLabel|User Actions"].Value);
                builder.AddAttribute(12, "ChildContent", (RenderFragment)(menuBuilder =>
                {
                    menuBuilder.OpenRegion(0);
                    // The customClass argument is null, so RenderDropdownItem leaves out the
                    // CustomClass attribute for these items.
                    RenderDropdownItem(menuBuilder, EventCallback.Factory.Create(this, OnEnableDisableUser), "power-off", !userModel.Disabled.HasValue ? "danger" : "success", null, !userModel.Disabled.HasValue ? T["DisableButtonLabel|Disable"] : T["EnableButtonLabel|Enable"]);
                    menuBuilder.CloseRegion();
                    if (userModel.TwoFactorSet)
                    {
                        menuBuilder.OpenRegion(1);
                        RenderDropdownItem(menuBuilder, EventCallback.Factory.Create(this, OnResetTwoFactor), "lock", "primary", null, T["ResetTwoFactor|Reset 2FA"]);
                        menuBuilder.CloseRegion();
                    }
                    if (Enable2FA)
                    {
                        menuBuilder.OpenRegion(2);
                        RenderDropdownItem(menuBuilder, EventCallback.Factory.Create(this, OnSetTwoFactor), "shield", "primary", null, T["SetTwoFactor|Set 2FA"]);
                        menuBuilder.CloseRegion();
                    }
                    menuBuilder.OpenRegion(3);
                    RenderDropdownItem(menuBuilder, EventCallback.Factory.Create(this, OnResetUserLoginAttempts), "redo", "primary", null, T["ResetLoginAttempts|Reset Invalid Login Attempts"]);
                    menuBuilder.CloseRegion();
                    menuBuilder.OpenRegion(4);
                    RenderDropdownItem(menuBuilder, EventCallback.Factory.Create(this, OnSendUserPasswordReset), "envelope", "primary", null, T["SendEmailsReset|Send Password Reset Link"]);
                    menuBuilder.CloseRegion();
                    menuBuilder.OpenRegion(5);
                    RenderDropdownItem(menuBuilder, EventCallback.Factory.Create(this, OnForceUserPasswordChange), "lock-alt", "primary", null, T["ForcePasswordsReset|Force Password Reset"]);
                    menuBuilder.CloseRegion();
                }));
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.OpenElement(13, "button");
            builder.AddAttribute(14, "type", "submit");
            builder.AddAttribute(15, "class", "mb-1 btn btn-success text-white");
            // Clicking Save calls HandleValidSubmit through this onclick callback, and its bool
            // result is discarded by the event callback.
            builder.AddAttribute(16, "onclick", EventCallback.Factory.Create(this, HandleValidSubmit));
            builder.AddContent(17, T["Global_Save|Save"].Value);
            builder.CloseElement();

            builder.OpenElement(18, "button");
            builder.AddAttribute(19, "type", "button");
            builder.AddAttribute(20, "class", "mb-1 btn btn-danger text-white");
            // Close cancels through the modal instance, and nothing is posted.
            builder.AddAttribute(21, "onclick", EventCallback.Factory.Create(this, OnClose));
            builder.AddContent(22, T["Global_Close|Close"].Value);
            builder.CloseElement();
        }

        private void RenderActionButton(RenderTreeBuilder builder, string cssClass, EventCallback onClick, string text)
        {
            // Rendered inside a caller's region, so these local sequence numbers stay independent
            // of where the button appears.
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "type", "button");
            builder.AddAttribute(2, "class", cssClass);
            builder.AddAttribute(3, "onclick", onClick);
            builder.AddContent(4, text);
            builder.CloseElement();
        }

        private void RenderDropdownItem(RenderTreeBuilder builder, EventCallback onClick, string icon, string iconColour, string customClass, string text)
        {
            builder.OpenComponent<ButtonDropdownItem>(0);
            builder.AddAttribute(1, "OnClick", onClick);
            builder.AddAttribute(2, "Icon", icon);
            builder.AddAttribute(3, "IconColour", iconColour);
            // Only a non-null customClass is forwarded. The role filter items pass "active" or an
            // empty string, and the footer items pass null.
            if (customClass != null)
            {
                builder.AddAttribute(4, "CustomClass", customClass);
            }
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(itemBuilder => itemBuilder.AddContent(0, text)));
            builder.CloseComponent();
        }
    }
}
