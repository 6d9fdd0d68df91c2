/*
 * Loads one customer's feature settings into a modal edit form and posts the edited customer back
 * on save. On first parameter set, the customer's comma-separated hidden and displayed field
 * strings are turned into per-field toggle dictionaries. Separate option strings are derived for
 * abort-task and self-deliver settings, default roles are resolved by name, and translation groups
 * are fetched. The selection handlers write straight back into `_selectedCustomer.Features`.
 * `OnSave` then folds the toggles back into comma-separated strings and sends one
 * `UpdateCustomerRequest`, closing the modal only if the request does not throw a
 * `WebServiceException`.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using FluentValidation;
using ServiceStack;
using ServiceStack.Model;
using Velvobex.Portal.Blazor.Shared.Components.Administration;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Command;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;
using Velvobex.Portal.Blazor.Shared.Extensions;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Commands;
using Velvobex.Portal.ServiceModel.Domain.Authorisation.Models;
using Velvobex.Portal.ServiceModel.Domain.Authorisation.Queries;
using Velvobex.Portal.ServiceModel.Domain.Customer.Models;
using Velvobex.Portal.ServiceModel.Domain.Customer.Queries;
using Velvobex.Portal.ServiceModel.Domain.Database.Commands;
using Velvobex.Portal.ServiceModel.Domain.Translation.Models;
using Velvobex.Portal.ServiceModel.Domain.Translation.Queries;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.Blazor.Modals.Administration.Customer
{
    public partial class CustomerFeaturesModal : AdministrationComponent
    {
        /// <summary>
        /// Holds a bool inside a class so each dictionary value is a shared object. A binding can
        /// change `Value` in place without replacing the dictionary entry, which a plain bool value
        /// in a dictionary cannot allow while the dictionary is being enumerated.
        /// </summary>
        private class BooleanWrapper
        {
            public BooleanWrapper(bool _Value)
            {
                Value = _Value;
            }

            public bool Value { get; set; }
        }

        /// <summary>
        /// Choices offered for picture size; `OnSelectPhotoSize` stores the chosen string unchanged
        /// in `Features.PictureSize`.
        /// </summary>
        private List<string> _photoSizeList = new List<string> { "small", "medium", "large", "unlimited" };

        /// <summary>
        /// These labels must match the case labels in `OnSelectAbortTaskOption` and the strings set
        /// in `LoadAbortTaskOptions` exactly, because the two booleans are decoded from and encoded
        /// to these texts.
        /// </summary>
        private List<string> _abortTaskOptions = new List<string>
        {
            "Not Available",
            "Available to Everyone",
            "Role Based"
        };

        /// <summary>
        /// Labels for the three states of the nullable `SelfDeliver` flag; they must match the
        /// strings used in both self-deliver methods.
        /// </summary>
        private List<string> _selfDeliverOptions = new List<string>
        {
            "Ask",
            "Always",
            "Never"
        };

        private QueryList<RoleModel> _allRoles = new();
        /// <summary>
        /// Filled once by `LoadRoles` with one model per stored default role name, in stored order.
        /// </summary>
        private List<RoleModel> _defaultUserRoles = new();
        private QueryList<TranslationGroupModel> _translationGroupList = new();

        private FeatureFieldsModel _fieldsModel = new();

        /// <summary>
        /// Each pair of dictionaries maps a field name to its toggle for one feature group. All
        /// eight are built by `LoadFields` and read back by `OnSave`.
        /// </summary>
        private Dictionary<string, BooleanWrapper> _surveyHiddenFields = new();
        private Dictionary<string, BooleanWrapper> _surveyOptionalFields = new();
        private Dictionary<string, BooleanWrapper> _assetInspectorHiddenFields = new();
        private Dictionary<string, BooleanWrapper> _assetInspectorOptionalFields = new();
        private Dictionary<string, BooleanWrapper> _serviceMasterHiddenFields = new();
        private Dictionary<string, BooleanWrapper> _serviceMasterOptionalFields = new();
        private Dictionary<string, BooleanWrapper> _globalHiddenFields = new();
        private Dictionary<string, BooleanWrapper> _globalOptionalFields = new();


        public EditContext editContext { get; set; }

        [CascadingParameter] private ModalInstance ModalInstance { get; set; }

        /// <summary>
        /// Fetches the customer before parameters are processed, so `OnParametersSetAsync` finds
        /// `_selectedCustomer` already set.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            _selectedCustomer = await Client.GetAsync(new GetCustomer());
            if (editContext == null)
            {
                // Gives the form a context straight away; `OnParametersSetAsync` replaces it once
                // loading is complete.
                editContext = new EditContext(_selectedCustomer);
            }

            StateHasChanged();
        }

        protected override async Task OnParametersSetAsync()
        {
            await ExecuteWithSpinner(async () =>
            {
                // Loading runs only while `isFirstRender` is set, so later parameter updates do
                // not re-add keys to the field dictionaries.
                if (isFirstRender)
                {
                    if (_selectedCustomer != null)
                    {
                        // Both option loaders read `Features.ServiceMaster`, so they rely on the
                        // customer fetched in `OnInitializedAsync`.
                        LoadAbortTaskOptions();
                        LoadSelfDeliverOptions();
                        
                        await LoadFields();

                        // When `_translationGroupModel` is still null this picks the first group.
                        // The customer's own group, fetched just below, then overwrites that
                        // default when `TranslationGroupId` is set.
                        await LoadTranslationGroups();
                        await LoadRoles();

                        // Missing sub-configs are filled with new instances so the form can bind
                        // to their properties.
                        _selectedCustomer.Features.Survey ??= new ProductSurveyConfig();
                        _selectedCustomer.Features.SyncInterval ??= new SyncIntervalConfig();

                        if (_selectedCustomer.TranslationGroupId != null)
                        {
                            var response = await Client.GetAsync(new GetTranslationGroupById
                            {
                                TranslationGroupId = _selectedCustomer.TranslationGroupId
                            });
                            _translationGroupModel = response.Item;
                        }

                        var customerAdminModel = await Client.GetAsync(new GetCustomerAdminSettings());
                        // Merges the separately fetched admin settings onto the same customer
                        // object, so they are edited and saved together with the feature data.
                        _selectedCustomer.PopulateWith(customerAdminModel);
                    }
                    else
                    {
                        _selectedCustomer.IsNew = true;
                    }

                    StateHasChanged();
                    // A fresh context is built after all loading and handed to the modal, so the
                    // modal tracks the fully populated object rather than the early one.
                    editContext = new EditContext(_selectedCustomer);
                    ModalInstance.SetEditContext(editContext);
                }
            });
            await base.OnParametersSetAsync();
        }

        public override async Task OnSave()
        {
            // Clears errors left from an earlier failed attempt before trying again.
            _webServiceValidator.ClearErrors();

            try
            {
                await ExecuteWithSpinner(async () =>
                {
                    // Each query keeps only the keys whose toggle is true. For example, survey
                    // `{a:true, b:false}` plus global `{g:true}` yields a and g.
                    var hiddenSurveyFields = _surveyHiddenFields.Where(f => f.Value.Value).Select(f => f.Key);
                    var hiddenServiceMasterFields = _serviceMasterHiddenFields.Where(f => f.Value.Value).Select(f => f.Key);
                    var hiddenAssetInspectorFields = _assetInspectorHiddenFields.Where(f => f.Value.Value).Select(f => f.Key);
                    var hiddenGlobalFields = _globalHiddenFields.Where(f => f.Value.Value).Select(f => f.Key);

                    var optionalSurveyFields = _surveyOptionalFields.Where(f => f.Value.Value).Select(f => f.Key);
                    var optionalServiceMaster = _serviceMasterOptionalFields.Where(f => f.Value.Value).Select(f => f.Key);
                    var optionalAssetInspectorFields = _assetInspectorOptionalFields.Where(f => f.Value.Value).Select(f => f.Key);
                    var optionalGlobalFields = _globalOptionalFields.Where(f => f.Value.Value).Select(f => f.Key);

                    // Rebuilds the stored string only from keys offered by the four groups, so a
                    // name in the old string that no group lists is not written back. Continuing
                    // the example, `HiddenFields` becomes "a,g"; a name present in two groups and
                    // ticked in both appears twice.
                    _selectedCustomer.Features.HiddenFields = String.Join(',', hiddenSurveyFields.Concat(hiddenServiceMasterFields).Concat(hiddenAssetInspectorFields).Concat(hiddenGlobalFields).Where(f => !string.IsNullOrWhiteSpace(f)));
                    _selectedCustomer.Features.DisplayedFields = String.Join(',', optionalSurveyFields.Concat(optionalServiceMaster).Concat(optionalAssetInspectorFields).Concat(optionalGlobalFields).Where(f => !string.IsNullOrWhiteSpace(f)));

                    await Client.PostAsync(new UpdateCustomerRequest
                    {
                        Name = _selectedCustomer.Name,
                        DomainName = _selectedCustomer.DomainName,
                        Telephone = _selectedCustomer.Telephone,
                        ProvisionKey = _selectedCustomer.ProvisionKey,
                        Disabled = _selectedCustomer.Enabled ? null : DateTime.Now,
                        InTrial = _selectedCustomer.InTrial,
                        TrialExpiry = _selectedCustomer.TrialExpiry,
                        Logo = _selectedCustomer.Logo,
                        LargeLogo = _selectedCustomer.LargeLogo,
                        Features = _selectedCustomer.Features,

                        UserSelfRegistration = _selectedCustomer.UserSelfRegistration,
                        UserSelfRegistrationPin = _selectedCustomer.UserSelfRegistrationPin,
                        DefaultUserRoles = _selectedCustomer.DefaultUserRoles,
                        AutoDeviceAuthorisation = _selectedCustomer.AutoDeviceAuthorisation,
                        OneUserPerDevice = _selectedCustomer.OneUserPerDevice,
                        DefaultDeviceConfig = _selectedCustomer.DefaultDeviceConfig,
                        TranslationGroupId = _translationGroupModel.Id == null ? null : System.Guid.Parse(_translationGroupModel.Id),
                        SharingCode = _selectedCustomer.SharingCode
                    });
                });

                // Reached only if the post did not throw. A `WebServiceException` skips the close
                // so the modal stays open with its errors shown; other exceptions are not caught
                // here.
                await ModalInstance.ForceCloseAsync(ModalResult.Ok(true));
            }
            catch (WebServiceException ex)
            {
                _webServiceValidator.DisplayErrors(ex);
            }
        }

        private void DateChanged(DateTime? dateTime)
        {
            _selectedCustomer.TrialExpiry = dateTime;
        }

        private void OnSelectPhotoSize(string _photoSize)
        {
            _selectedCustomer.Features.PictureSize = _photoSize;
        }

        /// <summary>
        /// Maps the two booleans to a label. False/false gives "Not Available", true/false gives
        /// "Available to Everyone" and true/true gives "Role Based". The remaining combination,
        /// role-based without abort enabled, gives "Select an Option".
        /// </summary>
        private void LoadAbortTaskOptions()
        {
            var abortTasks = _selectedCustomer.Features.ServiceMaster.AbortTasks;
            var abortTasksRoleBased = _selectedCustomer.Features.ServiceMaster.AbortTasksRoleBased;

            if (!abortTasks && !abortTasksRoleBased)
                _abortTaskOption = "Not Available";
            else if (abortTasks && !abortTasksRoleBased)
                _abortTaskOption = "Available to Everyone";
            else if (abortTasksRoleBased && abortTasks)
                _abortTaskOption = "Role Based";
            else
                _abortTaskOption = "Select an Option";
        }

        /// <summary>
        /// Sets both flags from the chosen label, then re-derives the displayed label. An unknown
        /// label leaves the flags untouched and the label reflects the current flags.
        /// </summary>
        private void OnSelectAbortTaskOption(string __abortTaskOption)
        {
            switch (__abortTaskOption)
            {
                case "Not Available":
                    _selectedCustomer.Features.ServiceMaster.AbortTasks = false;
                    _selectedCustomer.Features.ServiceMaster.AbortTasksRoleBased = false;
                    break;
                case "Available to Everyone":
                    _selectedCustomer.Features.ServiceMaster.AbortTasks = true;
                    _selectedCustomer.Features.ServiceMaster.AbortTasksRoleBased = false;
                    break;
                case "Role Based":
                    _selectedCustomer.Features.ServiceMaster.AbortTasks = true;
                    _selectedCustomer.Features.ServiceMaster.AbortTasksRoleBased = true;
                    break;
            }

            LoadAbortTaskOptions();
        }
        
        private void LoadSelfDeliverOptions()
        {
            // The nullable flag has three states: true shows "Always", false shows "Never" and
            // null shows "Ask".
            switch (_selectedCustomer.Features.ServiceMaster.SelfDeliver)
            {
                case true:
                    _selfDeliverOption = "Always";
                    break;

                case false:
                    _selfDeliverOption = "Never";
                    break;
                
                case null:
                    _selfDeliverOption = "Ask";
                    break;
            }
        }

        private void OnSelectSelfDeliverOption(string __selfDeliverOption)
        {
            switch (__selfDeliverOption)
            {
                case "Always":
                    _selectedCustomer.Features.ServiceMaster.SelfDeliver = true;
                    break;

                case "Never":
                    _selectedCustomer.Features.ServiceMaster.SelfDeliver = false;
                    break;

                case "Ask":
                    _selectedCustomer.Features.ServiceMaster.SelfDeliver = null;
                    break;
            }

            LoadSelfDeliverOptions();
        }

        /// <summary>
        /// Role names are stored as one comma-separated string, often with a trailing comma; the
        /// empty entry this produces is skipped. Each remaining name costs a separate request.
        /// </summary>
        private async Task LoadRoles()
        {
            _allRoles = await Client.GetAsync(new GetRoles());

            if (_selectedCustomer.DefaultUserRoles != null)
            {
                var roleNames = _selectedCustomer.DefaultUserRoles.Split(',');
                foreach (var roleName in roleNames)
                {
                    if (roleName.IsNullOrEmpty()) continue;
                    var response = await Client.GetAsync(new GetRoleByName { Name = roleName });
                    _defaultUserRoles.Add(response.Item);
                }
            }
        }

        /// <summary>
        /// Rebuilds `DefaultUserRoles` as each name followed by a comma. For example, roles A and B
        /// give "A,B,", and an empty selection leaves the string null.
        /// </summary>
        private async void OnSelectDefaultRoles(List<RoleModel> roles)
        {
            var oldRoleNames = new List<string>(_selectedCustomer.DefaultUserRoles?.Split(",") ?? Array.Empty<string>());
            var newRoleNames = roles.Select(x => x.Name).ToList();

            _selectedCustomer.DefaultUserRoles = null;

            foreach (var newRoleName in newRoleNames)
            {
                _selectedCustomer.DefaultUserRoles += newRoleName + ",";
            }

            var oldSet = new HashSet<string>(oldRoleNames);
            var newSet = new HashSet<string>(newRoleNames);

            // Compares the names split from the previous string with the new names as sets,
            // ignoring order, and marks the modal as changed when they differ.
            if (!oldSet.SetEquals(newSet))
            {
                ModalInstance.SetHasChanges();
            }
        }

        /// <summary>
        /// Assumes the query returns at least one group when no group has been chosen yet, since
        /// the default is taken from index 0.
        /// </summary>
        private async Task LoadTranslationGroups()
        {
            _translationGroupList = await Client.GetAsync(new GetTranslationGroups());
            if (_translationGroupModel == null)
                _translationGroupModel = _translationGroupList.Results[0];
        }

        private async Task OnSelectTranslationGroup(TranslationGroupModel translationGroup)
        {
            // Set before reloading, so the reload's null check keeps this choice instead of
            // resetting to the first group.
            _translationGroupModel = translationGroup;
            await LoadTranslationGroups();
        }

        private async Task LoadFields()
        {
            // The server supplies which fields each group can hide or make optional; the
            // customer's strings only say which of those are switched on.
            var fields = await Client.GetAsync(new GetFeatureFields());
            _fieldsModel = fields.Item;

            // Splitting with `RemoveEmptyEntries` drops blanks from leading, trailing or doubled
            // commas, and a null string yields an empty set.
            var hiddenFields = (_selectedCustomer.Features.HiddenFields ?? string.Empty).Split(new[] { ',' },
                StringSplitOptions.RemoveEmptyEntries).ToSet();
            var optionalFields = (_selectedCustomer.Features.DisplayedFields ?? string.Empty).Split(new[] { ',' },
                StringSplitOptions.RemoveEmptyEntries).ToSet();

            // Every offered field gets an entry, ticked when its name is in the stored set. For
            // example, stored "a,b" with hideable [a, c] gives a true and c false.
            // `Dictionary.Add` throws if a group lists the same field twice.
            foreach (var field in _fieldsModel.Survey.HideableFields)
                if (hiddenFields == null)
                {
                    _surveyHiddenFields.Add(field, new BooleanWrapper(false));
                }
                else
                {
                    _surveyHiddenFields.Add(field, new BooleanWrapper(hiddenFields.Contains(field)));
                }
                    
            foreach (var field in _fieldsModel.ServiceMaster.HideableFields)
                if (hiddenFields == null)
                {
                    _serviceMasterHiddenFields.Add(field, new BooleanWrapper(false));
                }
                else
                {
                    _serviceMasterHiddenFields.Add(field, new BooleanWrapper(hiddenFields.Contains(field)));
                }

            foreach (var field in _fieldsModel.AssetInspector.HideableFields)
                if (hiddenFields == null)
                {
                    _assetInspectorHiddenFields.Add(field, new BooleanWrapper(false));
                }
                else
                {
                    _assetInspectorHiddenFields.Add(field, new BooleanWrapper(hiddenFields.Contains(field)));
                }

            foreach (var field in _fieldsModel.Global.HideableFields)
                if (hiddenFields == null)
                {
                    _globalHiddenFields.Add(field, new BooleanWrapper(false));
                }
                else
                {
                    _globalHiddenFields.Add(field, new BooleanWrapper(hiddenFields.Contains(field)));
                }

            // Optional fields follow the same pattern, but against `DisplayedFields`.
            foreach (var field in _fieldsModel.Survey.OptionalFields)
                if (optionalFields == null)
                {
                    _surveyOptionalFields.Add(field, new BooleanWrapper(false));
                }
                else
                {
                    _surveyOptionalFields.Add(field, new BooleanWrapper(optionalFields.Contains(field)));
                }

            foreach (var field in _fieldsModel.ServiceMaster.OptionalFields)
                if (optionalFields == null)
                {
                    _serviceMasterOptionalFields.Add(field, new BooleanWrapper(false));
                }
                else
                {
                    _serviceMasterOptionalFields.Add(field, new BooleanWrapper(optionalFields.Contains(field)));
                }

            foreach (var field in _fieldsModel.AssetInspector.OptionalFields)
                if (optionalFields == null)
                {
                    _assetInspectorOptionalFields.Add(field, new BooleanWrapper(false));
                }
                else
                {
                    _assetInspectorOptionalFields.Add(field, new BooleanWrapper(optionalFields.Contains(field)));
                }

            foreach (var field in _fieldsModel.Global.OptionalFields)
                if (optionalFields == null)
                {
                    _globalOptionalFields.Add(field, new BooleanWrapper(false));
                }
                else
                {
                    _globalOptionalFields.Add(field, new BooleanWrapper(optionalFields.Contains(field)));
                }
        }

        /// <summary>
        /// Sends the reset request inside the spinner wrapper.
        /// </summary>
        public Task ResetNavigation()
        {
            return ExecuteWithSpinner(async () => { await Client.PostAsync(new ResetContentAndNavigation()); });
        }

        /// <summary>
        /// Returns the post task directly, without the spinner.
        /// </summary>
        public Task ScheduleTestJob()
        {
            return Client.PostAsync(new ScheduleTestJob());
        }
    }
}
