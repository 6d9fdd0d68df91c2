/*
 * Renders and drives an edit modal for one device: it loads the device by the Id parameter, loads
 * the users for the assigned-user picker, and on save posts the device's name and chosen user. The
 * render tree is written by hand, with a header, a single details tab holding the form, and Save
 * and Close footer buttons, and the form appears only once the device has loaded.
 * OnInitializedAsync binds an empty model, and OnParametersSetAsync then swaps in the loaded model
 * and passes its edit context to the modal instance. Each user list load inserts a prompt entry at
 * its head, and that entry is the default selection when the device has no assigned user.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using FisSst.BlazorMaps;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Shared.Components.Administration;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Displays;
using Velvobex.Portal.Blazor.Shared.Components.Inputs;
using Velvobex.Portal.Blazor.Shared.Extensions;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Queries;
using Velvobex.Portal.ServiceModel.Domain.Device.Commands;
using Velvobex.Portal.ServiceModel.Domain.Device.Models;
using Velvobex.Portal.ServiceModel.Domain.Device.Queries;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;

namespace Velvobex.Portal.Blazor.Modals.Administration.Security;

/// <summary>
/// The whole UI comes from the BuildRenderTree override below rather than from Razor markup.
/// </summary>
[Authorize]
[StringLocalizerKey("Device")]
[ModelModal(typeof(DeviceModel))]
[Modal("Device", ModalSize.Large, null, true, false, RequireAuthentication = true)]
public class DeviceModal : VelvobexComponentBase
{
    #region Properties
    private EditContext _editContext;

    [CascadingParameter] Shared.Components.Modal.ModalInstance ModalInstance { get; set; }
    [Parameter] public string Id { get; set; }

    DeviceModel _deviceModel;
    WebServiceValidator _webServiceValidator;

    MapView _map;
    LatLng _center;

    /// <summary>
    /// Users offered by the picker, with a prompt entry at index 0; null until the first load,
    /// which keeps the picker out of the render tree.
    /// </summary>
    QueryList<UserModel> _autoLoginUserList;
    /// <summary>
    /// Current picker selection: either fetched by the device's AutoLoginUserId or the prompt
    /// entry, and replaced on each picker change.
    /// </summary>
    UserModel _autoLoginUserModel;
    #endregion

    /// <summary>
    /// Sequence numbers are fixed literals per source position so Blazor's diffing can match frames
    /// between renders; gaps in the numbering are harmless.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ModalComponent>(0);
        builder.AddAttribute(1, "Header", (RenderFragment)(header =>
        {
            header.OpenElement(2, "h5");
            header.AddAttribute(3, "class", "modal-title");
            header.AddContent(4, (string)T["DeviceLabel|Device"]);
            header.CloseElement();
        }));
        builder.AddAttribute(5, "Body", (RenderFragment)(body =>
        {
            body.OpenComponent<Block>(6);
            body.AddAttribute(7, "ShowOnLoad", false);
            // Stores the rendered Block component in the Block property whenever it is created.
            body.AddComponentReferenceCapture(8, value => Block = (Block)value);
            body.CloseComponent();

            // The tabs and form stay out of the tree until OnParametersSetAsync has loaded the
            // device, so the bindings below never read a null model.
            if (_deviceModel != null)
            {
                body.OpenComponent<TabContainer>(9);
                body.AddAttribute(10, "Tabs", (RenderFragment)(tabs =>
                {
                    tabs.OpenComponent<Tab>(11);
                    tabs.AddAttribute(12, "Title", (string)T["DetailsLabel|Details"]);
                    // Selecting the details tab resets _map through ClearMap.
                    tabs.AddAttribute(13, "OnTabSelected", EventCallback.Factory.Create(this, ClearMap));
                    tabs.AddAttribute(14, "ChildContent", (RenderFragment)(tab =>
                    {
                        tab.OpenComponent<EditForm>(15);
                        tab.AddAttribute(16, "EditContext", _editContext);
                        // The EditForm's context argument is not used; the bindings read
                        // _deviceModel, which is the model of _editContext once loaded.
                        tab.AddAttribute(17, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                        {
                            form.OpenComponent<DataAnnotationsValidator>(18);
                            form.CloseComponent();

                            form.OpenComponent<WebServiceValidator>(20);
                            // Captures the validator that OnSave uses to clear and show server
                            // errors; the reference exists only after this form has rendered.
                            form.AddComponentReferenceCapture(21, value => _webServiceValidator = (WebServiceValidator)value);
                            form.CloseComponent();

                            form.OpenComponent<ValidationSummary>(23);
                            form.CloseComponent();

                            form.OpenElement(25, "div");
                            form.AddAttribute(26, "class", "row");

                            form.OpenElement(27, "div");
                            form.AddAttribute(28, "class", "col-md-4");
                            form.OpenElement(29, "div");
                            form.AddAttribute(30, "class", "form-group");
                            form.OpenElement(31, "label");
                            form.AddContent(32, (string)T["NameLabel|Name"]);
                            form.AddContent(33, ":");
                            form.CloseElement();

                            form.OpenComponent<InputText>(35);
                            form.AddAttribute(36, "type", "text");
                            form.AddAttribute(37, "class", "form-control");
                            form.AddAttribute(38, "required", true);
                            form.AddAttribute(39, "Value", _deviceModel.Name);
                            // Two-way binding written out by hand: ValueChanged writes into the
                            // model, and ValueExpression tells InputText and ValidationMessage
                            // which field to track.
                            form.AddAttribute(40, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _deviceModel.Name = value));
                            form.AddAttribute(41, "ValueExpression", (Expression<Func<string>>)(() => _deviceModel.Name));
                            form.CloseComponent();

                            form.OpenComponent<ValidationMessage<string>>(43);
                            form.AddAttribute(44, "For", (Expression<Func<string>>)(() => _deviceModel.Name));
                            form.CloseComponent();
                            form.CloseElement();
                            form.CloseElement();

                            form.OpenElement(46, "div");
                            form.AddAttribute(47, "class", "col-md-8");
                            form.OpenElement(48, "div");
                            form.AddAttribute(49, "class", "form-group");
                            form.AddContent(50, ModelListModalLink<UserModel>((string)T["AssignedUserLabel|Assigned User:"]));

                            // Until the user list arrives, only the assigned-user label is
                            // rendered.
                            if (_autoLoginUserList != null)
                            {
                                form.OpenComponent<DynamicSelect<UserModel>>(51);
                                form.AddAttribute(52, "FieldName", "UserId");
                                form.AddAttribute(53, "SelectedItem", _autoLoginUserModel);
                                form.AddAttribute(54, "Items", (IEnumerable<UserModel>)_autoLoginUserList.Results);
                                form.AddAttribute(55, "OnSelectedItemChanged", EventCallback.Factory.Create<UserModel>(this, OnSelectAutoLoginUser));
                                form.AddAttribute(56, "DefaultText", (string)T["SelectUserDefault|Select User..."]);
                                // Case-insensitive substring match on DisplayName, and users with
                                // a blank DisplayName never match. Example: the search "ann"
                                // against "Joanna" compares "ANN" with "JOANNA" and matches.
                                form.AddAttribute(57, "SearchFilter", new Func<UserModel, string, bool>((user, search) =>
                                    !string.IsNullOrWhiteSpace(user.DisplayName) && user.DisplayName.ToUpper().Contains(search.ToUpper())));
                                form.AddAttribute(58, "Item", (RenderFragment<UserModel>)(user => item =>
                                {
                                    // The null-conditional renders a null entry as empty text.
                                    item.AddContent(59, user?.DisplayName);
                                }));
                                form.CloseComponent();
                            }

                            form.CloseElement();
                            form.CloseElement();
                            form.CloseElement();
                        }));
                        tab.CloseComponent();
                    }));
                    tabs.CloseComponent();
                }));
                body.CloseComponent();
            }
        }));
        builder.AddAttribute(60, "Footer", (RenderFragment)(footer =>
        {
            footer.OpenElement(61, "button");
            footer.AddAttribute(62, "type", "submit");
            footer.AddAttribute(63, "class", "btn btn-success text-white");
            // OnSave returns Task<bool>; wrapped as a Func<Task>, the click handler awaits it and
            // drops the bool.
            footer.AddAttribute(64, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(OnSave)));
            footer.AddContent(65, (string)T["Global_Save|Save"]);
            footer.CloseElement();

            footer.OpenElement(67, "button");
            footer.AddAttribute(68, "type", "button");
            footer.AddAttribute(69, "class", "btn btn-danger text-white");
            footer.AddAttribute(70, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(OnClose)));
            footer.AddContent(71, (string)T["Global_Close|Close"]);
            footer.CloseElement();
        }));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        // Keeps _editContext non-null while the device loads; it is replaced in
        // OnParametersSetAsync.
        _editContext = new EditContext(new DeviceModel());
    }

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();

        // The map reference is reset on every parameter update, including updates that skip the
        // fetch.
        ClearMap();

        await ExecuteWithSpinner(async () =>
        {
            // The fetch and context swap run only while the base class's isFirstRender flag is
            // set.
            if (isFirstRender)
            {
                var deviceResults = await Client.GetAsync<QuerySingleton<DeviceModel>>(new GetDeviceById() { Id = this.Id });
                // A missing device throws out of the delegate instead of leaving the form bound to
                // nothing.
                _deviceModel = deviceResults.Item ?? throw new ArgumentException($"Invalid device identifier", nameof(Id));

                // The list must be loaded before the default selection is chosen, because the else
                // branch reads its first entry.
                await LoadAutoLoginUsers();
                if (_deviceModel.AutoLoginUserId != null)
                {
                    var userResponse = await Client.GetAsync<QuerySingleton<UserModel>>(new GetUserById() { UserId = _deviceModel.AutoLoginUserId.ToString() });
                    _autoLoginUserModel = userResponse.Item;
                }
                else
                {
                    // With no assigned user, the prompt entry inserted by LoadAutoLoginUsers
                    // becomes the selection.
                    _autoLoginUserModel = _autoLoginUserList.Results[0];
                }

                // Rebinding the context to the loaded device and handing it to the modal instance
                // keeps both on the same model.
                _editContext = new EditContext(_deviceModel);
                ModalInstance.SetEditContext(_editContext);
            }
        });
    }



    protected async Task<bool> OnSave()
    {
        // Clears server errors left from a previous attempt before retrying.
        _webServiceValidator.ClearErrors();

        try
        {
            await ExecuteWithSpinner(async () =>
            {
                // Only the id, name and the selected user's id are sent, and the user id is passed
                // through AsNullableGuid.
                await Client.PostAsync(new UpdateDevice
                {
                    Id = _deviceModel.Id,
                    Name = _deviceModel.Name,
                    AutoLoginModelId = _autoLoginUserModel.Id.AsNullableGuid()
                });
            });

            // Closes with Ok(true) only after the post completed without an exception.
            await ModalInstance.ForceCloseAsync(Shared.Components.Modal.Services.ModalResult.Ok(true));
            return true;
        }
        catch (WebServiceException webServiceException)
        {
            // Server errors are shown on the form and the modal stays open; other exception types
            // propagate to the caller.
            _webServiceValidator.DisplayErrors(webServiceException);
        }

        return false;
    }

    protected Task OnClose()
    {
        return ModalInstance.CancelAsync();
    }

    protected void ClearMap()
    {
        _map = null;
    }

    private async Task OnSelectAutoLoginUser(UserModel autoLoginUser)
    {
        _autoLoginUserModel = autoLoginUser;
        // Reloads the users after each change. The fetched list replaces the old one before the
        // prompt is inserted, so the list holds a single prompt entry.
        await LoadAutoLoginUsers();
    }

    private async Task LoadAutoLoginUsers() 
    {
        _autoLoginUserList = await Client.GetAsync<QueryList<UserModel>>(new GetUsers());

        // The prompt entry sets only EmailAddress, to a localized text, and sits at index 0 ahead
        // of the fetched users.
        _autoLoginUserList.Results.Insert(0, new()
        {
            EmailAddress = T["SelectAutoLoginUser|Select Assigned User..."]
        });
    }
}
