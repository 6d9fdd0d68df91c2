/*
 * Code-behind for a Blazor modal that creates or edits a role together with its user and report
 * assignments. On the first parameter pass it reads the signed-in user's roles to set two
 * permission flags, then loads the role by Id or builds a new one, and binds an EditContext to the
 * modal. Selecting the users or reports tab fetches the assigned and unassigned lists from the
 * service. Child components report pending assign and unassign lists through the event handlers,
 * and each of these marks the modal as changed. Saving posts a single CreateUpdateRole command and
 * closes the modal only when that call succeeds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Velvobex.Portal.Blazor.Shared.Components.Administration;
using Velvobex.Portal.Blazor.Shared.Components.Displays;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;
using Velvobex.Portal.Blazor.Shared.Extensions;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Commands;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Queries;
using Velvobex.Portal.ServiceModel.Domain.Authorisation.Models;
using Velvobex.Portal.ServiceModel.Domain.Authorisation.Queries;
using Velvobex.Portal.ServiceModel.Domain.Report.Models;
using Velvobex.Portal.ServiceModel.Domain.Report.Queries;
using Velvobex.Portal.ServiceModel.Infrastructure;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Attributes;
using ServiceStack;

namespace Velvobex.Portal.Blazor.Modals.Administration.Security
{
    [StringLocalizerKey("Role")]
    [Modal("Role", ModalSize.Large)]
    public partial class RoleModal
    {
        #region Variables

        /// <summary>
        /// Server snapshots, overwritten on every tab selection; being readonly, the same instances
        /// are kept and cleared in place rather than reassigned.
        /// </summary>
        private readonly List<UserModel> _baseUnassignedUsers = new List<UserModel>();
        private readonly List<UserModel> _baseAssignedUsers = new List<UserModel>();
        /// <summary>
        /// Pending changes are replaced wholesale by the callbacks, not merged, and are sent as
        /// they stand on save, as empty lists if a tab was never used.
        /// </summary>
        private List<UserModel> _usersToAssign = new List<UserModel>();
        private List<UserModel> _usersToUnassign = new List<UserModel>();
        private readonly List<ReportModel> _baseUnassignedReports = new List<ReportModel>();
        private readonly List<ReportModel> _baseAssignedReports = new List<ReportModel>();
        private List<ReportModel> _reportsToAssign = new List<ReportModel>();
        private List<ReportModel> _reportsToUnassign = new List<ReportModel>();
        private EditContext _editContext;
        private RoleModel _role;
        /// <summary>
        /// Working lists stay null until their tab is first selected and are never refetched
        /// afterwards, so edits made in them survive switching tabs.
        /// </summary>
        private List<UserModel> _unassignedUsers;
        private List<UserModel> _assignedUsers;
        private List<ReportModel> _unassignedReports;
        private List<ReportModel> _assignedReports;
        /// <summary>
        /// Dereferenced in CreateUpdateRole to clear and show server errors, so it has to be
        /// assigned before a save runs.
        /// </summary>
        private WebServiceValidator _webServiceValidator;
        private AuthenticationState _authenticationState;
        private bool _canManageRoles;
        private bool _canManageReports;

        #endregion

        #region Parameters

        [CascadingParameter] private ModalInstance ModalInstance { get; set; }

        [Parameter] public string Id { get; set; }

        #endregion

        #region Lifecycle Methods

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            // Gives the form a model before the asynchronous load finishes; OnParametersSetAsync
            // swaps in the real role later.
            _editContext = new EditContext(new RoleModel());
        }

        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();

            await ExecuteWithSpinner(async () =>
            {
                // Later parameter updates skip the reload, so the loaded role and the permission
                // flags are set only once.
                if (!isFirstRender)
                {
                    return;
                }

                _authenticationState = await AuthenticationStateProvider.GetAuthenticationStateAsync();

                // With no authentication state, _role stays null and the placeholder edit context
                // remains.
                if (_authenticationState == null)
                {
                    return;
                }

                // Any one of these four role names is enough to manage roles.
                _canManageRoles =
                    _authenticationState.User.IsInRole("Role Manager") ||
                    _authenticationState.User.IsInRole("Administrator") ||
                    _authenticationState.User.IsInRole("GodMode") ||
                    _authenticationState.User.IsInRole("KingMode");

                // Report management needs GodMode alone; without it, OnReportsTabSelected does
                // nothing.
                _canManageReports = _authenticationState.User.IsInRole("GodMode");

                if (!string.IsNullOrEmpty(Id))
                {
                    var role = await Client.GetAsync(new GetRoleById { RoleId = Id });
                    _role = role.Item;
                }

                // Reached when Id is empty or the lookup returns no item; a new GUID gives the
                // unsaved role an id, so the tab queries and the save can use it.
                if (_role == null)
                {
                    _role = new RoleModel { Id = Guid.NewGuid().ToString() };
                }

                _editContext = new EditContext(_role);
                // Passes the context to the modal so it tracks the role's fields.
                ModalInstance.SetEditContext(_editContext);
            });
        }

        #endregion

        #region Events

        private async Task OnClose()
        {
            await ModalInstance.CancelAsync();
        }

        private async Task OnUserTabSelected()
        {
            await ExecuteWithSpinner(async () =>
            {
                // The two lookups run one after the other against the current role id.
                var getUnassignedUsers =
                    await Client.GetAsync(new GetUsersByRole { Assigned = false, RoleId = _role.Id });
                var getAssignedUsers = await Client.GetAsync(new GetUsersByRole { Assigned = true, RoleId = _role.Id });

                // Only the first selection fills the working lists.
                if (_unassignedUsers == null)
                {
                    _unassignedUsers = new List<UserModel>();
                    _unassignedUsers.AddRange(getUnassignedUsers.Results);
                }

                if (_assignedUsers == null)
                {
                    _assignedUsers = new List<UserModel>();
                    _assignedUsers.AddRange(getAssignedUsers.Results);
                }

                // The base lists are refreshed on every selection, even when the working lists are
                // kept.
                _baseUnassignedUsers.Clear();
                _baseUnassignedUsers.AddRange(getUnassignedUsers.Results);
                _baseAssignedUsers.Clear();
                _baseAssignedUsers.AddRange(getAssignedUsers.Results);
            });
        }

        private void OnUsersAssigned(List<UserModel> currentUsersToAssign)
        {
            // The callback's list replaces the previous one; for example, receiving [A, B] and
            // then [B] leaves only B pending.
            _usersToAssign = currentUsersToAssign;
            ModalInstance.SetHasChanges();
        }

        private void OnUsersUnassigned(List<UserModel> currentUsersToUnassign)
        {
            _usersToUnassign = currentUsersToUnassign;
            ModalInstance.SetHasChanges();
        }

        private async Task OnReportsTabSelected()
        {
            if (_canManageReports)
            {
                await ExecuteWithSpinner(async () =>
                {
                    // Uses the same load pattern as the users tab.
                    var getAssignedReports =
                        await Client.GetAsync(new GetReportsByRole { Assigned = true, RoleId = _role.Id });
                    var getUnassignedReports =
                        await Client.GetAsync(new GetReportsByRole { Assigned = false, RoleId = _role.Id });

                    if (_unassignedReports == null)
                    {
                        _unassignedReports = new List<ReportModel>();
                        _unassignedReports.AddRange(getUnassignedReports.Results);
                    }

                    if (_assignedReports == null)
                    {
                        _assignedReports = new List<ReportModel>();
                        _assignedReports.AddRange(getAssignedReports.Results);
                    }

                    _baseAssignedReports.Clear();
                    _baseAssignedReports.AddRange(getAssignedReports.Results);
                    _baseUnassignedReports.Clear();
                    _baseUnassignedReports.AddRange(getUnassignedReports.Results);
                    
                    // Unlike the users tab, loading the reports tab also marks the modal as
                    // changed, even when nothing has been edited.
                    ModalInstance.SetHasChanges();
                });
            }
        }

        private void OnReportsAssigned(List<ReportModel> currentReportsToAssign)
        {
            _reportsToAssign = currentReportsToAssign;
            ModalInstance.SetHasChanges();
        }

        private void OnReportsUnassigned(List<ReportModel> currentReportsToUnassign)
        {
            _reportsToUnassign = currentReportsToUnassign;
            ModalInstance.SetHasChanges();
        }

        #endregion

        #region Data Operations

        /// <summary>
        /// Returns true on success. A WebServiceException is shown through the validator and yields
        /// false, while any other exception propagates to the caller.
        /// </summary>
        private async Task<bool> CreateUpdateRole()
        {
            _webServiceValidator.ClearErrors();

            try
            {
                // Role fields and all four pending lists go in one command, so assignment changes
                // are saved only together with the role itself.
                await Client.PostAsync(new CreateUpdateRole
                    { Id = _role.Id, Name = _role.Name, Description = _role.Description, IsSystem = _role.IsSystem, UsersToAssign = _usersToAssign, UsersToUnassign = _usersToUnassign, ReportsToAssign = _reportsToAssign, ReportsToUnassign = _reportsToUnassign});
                return true;
            }
            catch (WebServiceException e)
            {
                _webServiceValidator.DisplayErrors(e);
                return false;
            }
        }

        private async Task OnSave()
        {
            await ExecuteWithSpinner(async () =>
            {
                // On failure the modal stays open with the errors displayed.
                if (!await CreateUpdateRole())
                {
                    return;
                }

                // Returns Ok(true) to whoever opened the modal.
                await ModalInstance.ForceCloseAsync(ModalResult.Ok(true));
            });
        }

        #endregion
    }
}
