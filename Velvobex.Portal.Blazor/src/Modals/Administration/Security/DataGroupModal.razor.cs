/*
 * Code-behind for a Blazor modal that creates or edits a data group, including its type, member
 * users and child data groups. When parameters are first set, it loads the group by Id. If a group
 * is found, its type is loaded; if not, it builds a new model and fetches every user and data
 * group as unassigned candidates. The tab handlers fetch assigned and unassigned lists from the
 * server, and the assignment callbacks record pending changes. Submitting sends everything in one
 * CreateUpdateDataGroup command, then closes the modal with Ok(true) or shows the server's
 * validation errors.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Localization;
using Velvobex.Portal.Blazor.Shared.Components.Administration;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;
using Velvobex.Portal.Blazor.Shared.Extensions;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Queries;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Commands;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Models;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Queries;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;

namespace Velvobex.Portal.Blazor.Modals.Administration.Security;

/// <summary>
/// DataGroupModal
/// </summary>
[StringLocalizerKey("DataGroup")]
[ModelModal(typeof(DataGroupModel))]
[Modal("DataGroup", size: ModalSize.Large)]
public partial class DataGroupModal : VelvobexComponentBase
{
    /// <summary>
    /// Rebuilt by LoadDataGroupTypes on every load, with a placeholder entry always at index 0.
    /// </summary>
    private QueryList<DataGroupTypeModel> _dataGroupTypeList { get; set; }
    /// <summary>
    /// The selected type; when null, the command is sent with a null DataGroupTypeId.
    /// </summary>
    private DataGroupTypeModel _dataGroupTypeModel { get; set; }

    [CascadingParameter]
    private ModalInstance ModalInstance { get; set; }

    private EditContext _editContext;
    private DataGroupModel _dataGroupModel;

    /// <summary>
    /// Base lists hold the server's latest assigned/unassigned state and are cleared and refilled
    /// each time the matching tab is selected.
    /// </summary>
    private List<UserModel> _baseUnassignedUsers = new();
    private List<UserModel> _baseAssignedUsers = new();

    /// <summary>
    /// Working lists stay null until first filled; later tab selections leave them as they are,
    /// because the null checks skip them.
    /// </summary>
    private List<UserModel> _unassignedUsers;
    private List<UserModel> _assignedUsers;

    /// <summary>
    /// Pending changes, replaced wholesale by the assignment callbacks and sent unchanged on
    /// submit.
    /// </summary>
    private List<UserModel> _usersToAssign = new();
    private List<UserModel> _usersToUnassign = new();

    private List<DataGroupModel> _baseUnassignedChildDataGroups = new();
    private List<DataGroupModel> _baseAssignedChildDataGroups = new();

    private List<DataGroupModel> _unassignedChildDataGroups;
    private List<DataGroupModel> _assignedChildDataGroups;

    private List<DataGroupModel> _childDataGroupsToAssign = new();
    private List<DataGroupModel> _childDataGroupsToUnassign = new();

    /// <summary>
    /// Its errors are cleared before each submit and filled from a WebServiceException if the post
    /// fails.
    /// </summary>
    private WebServiceValidator _webServiceValidator;

    [Parameter]
    public string Id { get; set; }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        // Gives the form an EditContext over an empty model until OnParametersSetAsync knows the
        // real model and replaces it.
        _editContext = new EditContext(new DataGroupModel());
    }

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();

        await ExecuteWithSpinner(async () =>
        {
            // Loading runs only while isFirstRender is set, so later parameter updates do not
            // reload and replace _dataGroupModel along with the user's edits.
            if (isFirstRender)
            {
                var dataGroup = await Client.GetAsync(new GetDataGroupById() { DataGroupId = Id });
                _dataGroupModel = dataGroup.Item;

                await LoadDataGroupTypes();

                // A null Item means no group exists for Id, so the modal switches to creating a
                // new one.
                if (_dataGroupModel != null)
                {
                    if (_dataGroupModel.DataGroupTypeId != null)
                    {
                        var dataGroupType = await Client.GetAsync(new GetDataGroupTypeById() { DataGroupTypeId = _dataGroupModel.DataGroupTypeId });
                        _dataGroupTypeModel = dataGroupType.Item;
                    }
                }
                else
                {
                    // For a new group every user and every data group starts as an unassigned
                    // candidate, while the base lists stay empty.
                    _unassignedUsers = (await Client.GetAsync(new GetUsers())).Results;
                    _unassignedChildDataGroups = (await Client.GetAsync(new GetDataGroups())).Results.ToList<DataGroupModel>();

                    // The Id is generated here so that the tab queries and the submitted command
                    // can refer to the group before it exists on the server.
                    _dataGroupModel = new DataGroupModel
                    {
                        Id = Guid.NewGuid().ToString(),
                        IsNew = true
                    };
                }

                // The EditContext is rebuilt over the loaded or new model so validation tracks it,
                // and the ModalInstance is given the same context.
                _editContext = new EditContext(_dataGroupModel);
                ModalInstance.SetEditContext(_editContext);
            }

        });
    }

    protected async Task<bool> HandleValidSubmit()
    {
        _webServiceValidator.ClearErrors();

        try
        {
            await ExecuteWithSpinner(async () =>
            {
                // The command carries the pending assign/unassign lists exactly as the last
                // callbacks set them; if a list was never changed, it is sent empty.
                var command = new CreateUpdateDataGroup
                {
                    Id = _dataGroupModel.Id,
                    Name = _dataGroupModel.Name,
                    Description = _dataGroupModel.Description,
                    DataGroupTypeId = _dataGroupTypeModel?.Id,
                    UsersToAssign = _usersToAssign,
                    UsersToUnassign = _usersToUnassign,
                    ChildDataGroupsToAssign = _childDataGroupsToAssign,
                    ChildDataGroupsToUnassign = _childDataGroupsToUnassign,
                    Scoped = _dataGroupModel.Scoped ? true : false
                };

                await Client.PostAsync(command);

            });

            // Reached only if the post did not throw, so the modal closes only after a successful
            // save.
            await ModalInstance.ForceCloseAsync(ModalResult.Ok(true));

            return true;
        }
        catch(WebServiceException ex)
        {
            // Only WebServiceException is caught; the modal stays open, the method returns false,
            // and any other exception propagates.
            _webServiceValidator.DisplayErrors(ex);
        }

        return false;
    }

    private async Task OnUsersTabSelected()
    {
        await ExecuteWithSpinner(async () =>
        {
            // The two queries run one after the other, each against the current
            // _dataGroupModel.Id.
            var getUnassignedUsers = await Client.GetAsync(new GetUsersByDataGroup() { Assigned = false, DataGroupId = _dataGroupModel.Id });
            var getAssignedUsers = await Client.GetAsync(new GetUsersByDataGroup() { Assigned = true, DataGroupId = _dataGroupModel.Id });

            // The working lists are filled only once, so selections made earlier survive a return
            // to this tab.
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

            _baseUnassignedUsers.Clear();
            _baseUnassignedUsers.AddRange(getUnassignedUsers.Results);

            _baseAssignedUsers.Clear();
            _baseAssignedUsers.AddRange(getAssignedUsers.Results);

            // Each tab load marks the modal as changed, even when the user has edited nothing.
            ModalInstance.SetHasChanges();

        });
    }

    private void OnUsersAssigned(List<UserModel> users)
    {
        // The component passes the full list each time, so it replaces the previous one rather
        // than merging with it.
        _usersToAssign = users;
        ModalInstance.SetHasChanges();
    }

    private void OnUsersUnassigned(List<UserModel> users)
    {
        _usersToUnassign = users;
        ModalInstance.SetHasChanges();
    }

    private async Task OnChildDataGroupTabSelected()
    {
        await ExecuteWithSpinner(async () =>
        {
            // Follows the same pattern as the users tab, but for child data groups.
            var getUnassignedChildDataGroups = await Client.GetAsync(new GetChildDataGroups() { Assigned = false, DataGroupId = _dataGroupModel.Id });
            var getAssignedChildDataGroups = await Client.GetAsync(new GetChildDataGroups() { Assigned = true, DataGroupId = _dataGroupModel.Id });

            if (_unassignedChildDataGroups == null)
            {
                _unassignedChildDataGroups = new List<DataGroupModel>();
                _unassignedChildDataGroups.AddRange(getUnassignedChildDataGroups.Results);
            }

            if (_assignedChildDataGroups == null)
            {
                _assignedChildDataGroups = new List<DataGroupModel>();
                _assignedChildDataGroups.AddRange(getAssignedChildDataGroups.Results);
            }

            _baseUnassignedChildDataGroups.Clear();
            _baseUnassignedChildDataGroups.AddRange(getUnassignedChildDataGroups.Results);

            _baseAssignedChildDataGroups.Clear();
            _baseAssignedChildDataGroups.AddRange(getAssignedChildDataGroups.Results);

            ModalInstance.SetHasChanges();

        });
    }

    private void OnChildDataGroupsAssigned(List<DataGroupModel> childDataGroups)
    {
        _childDataGroupsToAssign = childDataGroups;
        ModalInstance.SetHasChanges();
    }

    private void OnChildDataGroupsUnassigned(List<DataGroupModel> childDataGroups)
    {
        _childDataGroupsToUnassign = childDataGroups;
        ModalInstance.SetHasChanges();
    }

    /// <summary>
    /// Stores the choice, then reloads the type list, which inserts the placeholder again at the
    /// top.
    /// </summary>
    private async Task OnSelectDataGroupType(DataGroupTypeModel dataGroupType)
    {
        _dataGroupTypeModel = dataGroupType;

        await LoadDataGroupTypes();
    }

    private async Task LoadDataGroupTypes()
    {
        // A fresh result replaces the list each time, so the placeholder is inserted once per load
        // and never duplicated.
        _dataGroupTypeList = await Client.GetAsync(new GetDataGroupTypes());

        // Add initial placeholder for data group type.
        _dataGroupTypeList.Results.Insert(0, new DataGroupTypeModel() { Name = T["SelectDataGroupType|Select Data Group"] });
    }

    /// <summary>
    /// Supplies the localized text for the type-list placeholder.
    /// </summary>
    [Inject]
    private IStringLocalizer<DataGroupModal> T { get; set; }
}
