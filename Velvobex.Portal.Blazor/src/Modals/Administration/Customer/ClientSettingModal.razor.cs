/*
 * Edits one customer setting per customer type in an administration modal. Rendering builds a
 * single tab with a type select and, below it, a text area bound to the Value of the setting held
 * in selectedCustomerSetting. On the first parameter set, the type lookup list and all stored
 * settings are loaded. SetDefaultType then preselects a type through OnSelectedType, which pairs
 * the chosen type with the stored setting whose Key equals the type's Code, or with a new setting.
 * OnSave writes or deletes that one setting, depending on whether its Value is blank, and then
 * closes the modal.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Shared.Components.Administration;
using Velvobex.Portal.Blazor.Shared.Components.Displays;
using Velvobex.Portal.Blazor.Shared.Components.Inputs;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Command;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;
using Velvobex.Portal.Blazor.Shared.Extensions;
using Velvobex.Portal.ServiceModel;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain.Customer.Commands;
using Velvobex.Portal.ServiceModel.Domain.Customer.Models;
using Velvobex.Portal.ServiceModel.Domain.LookUps.Models;
using Velvobex.Portal.ServiceModel.Domain.LookUps.Queries;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Extensions;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Velvobex.Portal.ServiceModel.Domain.Customer.Queries;
using LookUpModel = Velvobex.Portal.ServiceModel.Domain.Customer.Models.LookUpModel;

namespace Velvobex.Portal.Blazor.Modals.Administration.Customer
{
    [AdministrationModal("Client Settings", "Customer", "user-cog", ModalSize.Large, true, new[] { "GodMode", "KingMode" }, true, false)]
    [StringLocalizerKey("ClientSettings")]
    public class ClientSettingModal : AdministrationComponent
    {
        // Types come from the lookup query filtered by "CustomerType". The field stays null until
        // LoadCustomerTypes finishes, and rendering leaves out the select while it is null.
        private QueryList<LookUpModel> customerTypes;
        // Holds every stored setting returned by GetCustomerSettings. OnSelectedType searches it
        // by Key against a type's Code, and SetDefaultType reads its first entry.
        private QueryList<CustomerSettingModel> customerSetting;
        private EditContext editContext;
        // The setting the text area edits and OnSave persists. It is either an instance taken from
        // customerSetting.Results, so edits land on the loaded list entry, or a freshly built one
        // with a new Guid id.
        private CustomerSettingModel selectedCustomerSetting;
        private WebServiceValidator webServiceValidator;
        [Inject] IStringLocalizer<ClientSettingModal> T { get; set; }
        [CascadingParameter] private ModalInstance ModalInstance { get; set; }

        // Starts as an empty model. While customerTypes is loaded, each render replaces it with
        // the list entry that has the same Id, or with the placeholder.
        private LookUpModel selectedType = new();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Block>(0);
            builder.AddAttribute(1, "ShowOnLoad", false);
            builder.AddComponentReferenceCapture(2, value => Block = (Block)value);
            builder.CloseComponent();

            builder.OpenComponent<TabContainer>(4);
            builder.AddAttribute(5, "Tabs", (RenderFragment)(tabsBuilder =>
            {
                tabsBuilder.OpenComponent<Tab>(6);
                tabsBuilder.AddAttribute(7, "Title", (string)T["CustomerTypeTab|Customer Type"]);
                tabsBuilder.AddAttribute(8, "Icon", "far fa-tag");
                tabsBuilder.AddAttribute(9, "ChildContent", (RenderFragment)(tabBuilder =>
                {
                    tabBuilder.OpenComponent<EditForm>(10);
                    tabBuilder.AddAttribute(11, "EditContext", editContext);
                    tabBuilder.AddAttribute(12, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
                    {
                        formBuilder.OpenComponent<DataAnnotationsValidator>(13);
                        formBuilder.CloseComponent();
                        formBuilder.OpenComponent<WebServiceValidator>(15);
                        formBuilder.CloseComponent();
                        formBuilder.OpenComponent<ValidationSummary>(17);
                        formBuilder.CloseComponent();

                        formBuilder.OpenElement(19, "div");
                        formBuilder.AddAttribute(20, "class", "row");
                        formBuilder.OpenElement(21, "div");
                        formBuilder.AddAttribute(22, "class", "col-md-12");
                        formBuilder.OpenElement(23, "div");
                        formBuilder.AddAttribute(24, "class", "form-group");
                        formBuilder.OpenElement(25, "label");
                        formBuilder.AddContent(26, (string)T["CustomerType|Customer Type"]);
                        formBuilder.AddContent(27, ":");
                        formBuilder.CloseElement();

                        if (customerTypes != null)
                        {
                            // The select is handed an instance taken from Items itself rather than
                            // a separate object with the same Id. For example, before any pick,
                            // the empty model's Id matches no entry, so the placeholder with
                            // Guid.Empty's string as Id is shown. Later renders keep showing the
                            // placeholder because its Id still matches nothing.
                            selectedType = customerTypes.Results.FirstOrDefault(c => c.Id == selectedType.Id) ??
                                new LookUpModel { Id = Guid.Empty.ToString(), Name = "Select Customer Type..." };

                            formBuilder.OpenComponent<DynamicSelect<LookUpModel>>(28);
                            formBuilder.AddAttribute(29, "FieldName", "TypeId");
                            formBuilder.AddAttribute(30, "SelectedItem", selectedType);
                            formBuilder.AddAttribute(31, "Items", customerTypes.Results);
                            // Picking an item runs OnSelectedType, which swaps in the setting for
                            // that type's Code and re-renders.
                            formBuilder.AddAttribute(32, "OnSelectedItemChanged", EventCallback.Factory.Create<LookUpModel>(this, OnSelectedType));
                            formBuilder.AddAttribute(33, "Item", (RenderFragment<LookUpModel>)(item => itemBuilder =>
                            {
                                itemBuilder.AddContent(34, item?.Name);
                            }));
                            formBuilder.CloseComponent();
                        }

                        formBuilder.OpenComponent<ValidationMessage<string>>(35);
                        formBuilder.AddAttribute(36, "For", (Expression<Func<string>>)(() => selectedType.Id));
                        formBuilder.CloseComponent();
                        formBuilder.CloseElement();
                        formBuilder.CloseElement();
                        formBuilder.CloseElement();

                        // Before any type is picked, this edits the blank setting created in
                        // OnInitializedAsync, whose Key has not been set.
                        if (selectedType != null && selectedCustomerSetting != null)
                        {
                            formBuilder.OpenElement(37, "div");
                            formBuilder.AddAttribute(38, "class", "row d-flex");
                            formBuilder.OpenElement(39, "div");
                            formBuilder.AddAttribute(40, "class", "col-md-12");
                            formBuilder.OpenElement(41, "div");
                            formBuilder.AddAttribute(42, "class", "form-group");
                            formBuilder.OpenElement(43, "label");
                            formBuilder.AddContent(44, (string)T["DescriptionLabel|Description"]);
                            formBuilder.AddContent(45, ":");
                            formBuilder.CloseElement();

                            formBuilder.OpenComponent<InputTextArea>(47);
                            formBuilder.AddAttribute(48, "type", "text");
                            formBuilder.AddAttribute(49, "class", "form-control");
                            formBuilder.AddAttribute(50, "rows", "6");
                            formBuilder.AddAttribute(51, "Value", selectedCustomerSetting.Value);
                            // Typing writes straight into the current setting object. If the user
                            // switches to another type and back, an edit to a stored setting
                            // survives on the loaded list entry. An edit to a new setting is lost,
                            // because OnSelectedType builds a fresh one. OnSave persists only the
                            // setting that is current at save time.
                            formBuilder.AddAttribute(52, "ValueChanged", EventCallback.Factory.Create<string>(this, value => selectedCustomerSetting.Value = value));
                            formBuilder.AddAttribute(53, "ValueExpression", (Expression<Func<string>>)(() => selectedCustomerSetting.Value));
                            formBuilder.CloseComponent();
                            formBuilder.CloseElement();
                            formBuilder.CloseElement();
                            formBuilder.CloseElement();
                        }
                    }));
                    tabBuilder.CloseComponent();
                }));
                tabsBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // EditForm needs an EditContext on every render, including those that run before
            // OnParametersSetAsync replaces this placeholder with one built on
            // selectedCustomerSetting.
            editContext = new EditContext(new CustomerBrandingModel());
            selectedCustomerSetting = new ();
        }

        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();
            await ExecuteWithSpinner(async () =>
            {
                
                // Loading and wiring happen only while the base class reports the first render.
                // Later parameter sets only refresh the save button and close title.
                // SetDefaultType has to run after both loads, because it reads both lists.
                if (isFirstRender)
                {
                    editContext = new EditContext(selectedCustomerSetting);
                    await LoadCustomerTypes();
                    await LoadCustomerSetting();
                    SetDefaultType();
                    // Registers the form's EditContext with the hosting modal after the data has
                    // loaded.
                    ModalInstance.SetEditContext(editContext);
                }

                AdministrationModal.ToggleSave(true);
                AdministrationModal.SetCloseTitle(T["Close|Close"]);
            });
        }
        
        private async Task LoadCustomerTypes()
        {
            customerTypes = await Client.GetAsync<QueryList<LookUpModel>>(new GetLookUpByFilter(){PrimaryFilter = "CustomerType"});
        }

        private async Task LoadCustomerSetting()
        {
            customerSetting = await Client.GetAsync<QueryList<CustomerSettingModel>>(new GetCustomerSettings());
        }

        private async Task OnSelectedType(LookUpModel model)
        {
            await ExecuteWithSpinner(async ()=>
            {
                selectedType = model;
                // Example: a type with Code "X" reuses the stored setting whose Key is "X", if
                // there is one. Otherwise a new setting is created with Key "X", a new Guid as
                // SettingId and no Value. This means a later save creates the record.
                selectedCustomerSetting = customerSetting.Results.Where(x=> x.Key == model.Code).FirstOrDefault() ??
                    new CustomerSettingModel { SettingId = System.Guid.NewGuid().ToString(), Key = model.Code  };
                StateHasChanged();
            });

        }
        
        public override async Task OnSave()
        {
            await ExecuteWithSpinner(async () =>
            {
                if (selectedCustomerSetting != null)
                {
                    await Save(selectedCustomerSetting);
                }

                // The modal closes with an Ok result whether or not a setting was saved.
                await ModalInstance.ForceCloseAsync(ModalResult.Ok(true));

            });
            // Runs after the modal has closed. It re-enables save and resets the close title. Data
            // is reloaded only if the base class still reports the first render.
            await OnParametersSetAsync();
            
        }

        #region Customer Logic

        private async Task Save(CustomerSettingModel customerSetting)
        {
            // A Value that is null, empty or whitespace removes the setting by its id instead of
            // storing it. For example, clearing the text area and saving sends
            // DeleteCustomerSetting for the current SettingId.
            if(!string.IsNullOrWhiteSpace(customerSetting.Value))
            {
                await Client.PostAsync(new CreateUpdateCustomerSetting
                {
                    Id = customerSetting.SettingId,
                    Value = customerSetting.Value,
                    Key = customerSetting.Key
                });
            }
            else   {
                await Client.PostAsync(new DeleteCustomerSetting
                {
                    Id = customerSetting.SettingId
                });
            }
        }

        // Runs only from the first parameter set, after both lists have loaded. It does nothing
        // when no settings are stored.
        private void SetDefaultType()
        {
            if(customerSetting != null && customerSetting.Results.Any())
            {
                // Picks the type whose Code equals the first stored setting's Key. If no type
                // matches, nothing is preselected and the placeholder shows. The call is not
                // awaited, so the selection may finish after OnParametersSetAsync continues.
                var defaultType = customerTypes.Results.Where(type => type.Code == customerSetting.Results.FirstOrDefault().Key).FirstOrDefault();
                if (defaultType != null)
                {
                    OnSelectedType(defaultType);
                }
  
            }       
        }

        #endregion

    }
}
