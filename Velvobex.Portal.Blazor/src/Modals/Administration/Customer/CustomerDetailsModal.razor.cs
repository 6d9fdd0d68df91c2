/*
 * Shows the current customer's details for editing inside an administration modal.
 * OnInitializedAsync fetches the customer with GetCustomer, builds an EditContext on it, registers
 * that context with the modal and only then allows rendering. Rendering hosts a Block and a
 * CreateUpdateCustomerComponent in editing mode, fed with that customer and context. On save,
 * validation and submission are handed to the child component, and the modal closes only when it
 * reports success.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Velvobex.Portal.Blazor.Components.Customer;
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Shared.Components.Administration;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Command;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;
using Microsoft.Extensions.Localization;
using Velvobex.Portal.Blazor.Shared.Components.Inputs;
using Velvobex.Portal.Blazor.Shared.Extensions;
using Velvobex.Portal.ServiceModel;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain.Customer.Models;
using Velvobex.Portal.ServiceModel.Domain.Customer.Queries;
using Velvobex.Portal.ServiceModel.Extensions;
using Velvobex.Portal.ServiceModel.Objects;
using System.Threading.Tasks;

namespace Velvobex.Portal.Blazor.Modals.Administration.Customer
{
    [AdministrationModal("Customer Details", "Customer", "info", ModalSize.ExtraLarge, true, new[] { "GodMode", "Administrator", "KingMode" }, true, false)]
    [StringLocalizerKey("CustomerDetails")]
    public class CustomerDetailsModal : AdministrationComponent
    {
        // Replaced by the rendered child instance through the reference capture in
        // BuildRenderTree. OnSave calls HandleValidSubmit on whichever instance this field holds
        // at that moment.
        private CreateUpdateCustomerComponent createUpdateCustomerComponent = new CreateUpdateCustomerComponent();
        private CustomerModel selectedCustomer = null;
        private WebServiceValidator webServiceValidator;
        private EditContext editContext;
        [Inject] IStringLocalizer<CustomerDetailsModal> T { get; set; }
        [CascadingParameter] private ModalInstance ModalInstance { get; set; }

        // Renders that happen while the customer is still being fetched produce no output, so the
        // child component first appears with the loaded customer and its EditContext.
        private bool _render = false;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (_render)
            {
                builder.OpenComponent<Block>(0);
                builder.AddAttribute(1, "ShowOnLoad", false);
                builder.AddComponentReferenceCapture(2, value => Block = (Block)value);
                builder.CloseComponent();

                builder.OpenComponent<CreateUpdateCustomerComponent>(4);
                builder.AddAttribute(5, "Customer", selectedCustomer);
                builder.AddAttribute(6, "WrapperCssClass", "col-sm-10 col-md-9 col-lg-12");
                builder.AddAttribute(7, "IsEditing", true);
                builder.AddAttribute(8, "EditContext", editContext);
                builder.AddComponentReferenceCapture(9, value => createUpdateCustomerComponent = (CreateUpdateCustomerComponent)value);
                builder.CloseComponent();
            }
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            selectedCustomer = await Client.GetAsync<CustomerModel>(new GetCustomer());
            // No await separates this flag from the EditContext setup below, so the next render
            // sees the customer, the flag and the context all in place.
            _render = true;
            editContext = new EditContext(selectedCustomer);
            ModalInstance.SetEditContext(editContext);
        }

        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();
            await ExecuteWithSpinner(async () =>
            {
                AdministrationModal.ToggleSave(true);
                AdministrationModal.SetCloseTitle(T["CloseButtonLabel|Close"]);
            });
        }

        public override async Task OnSave()
        {
            await base.OnSave();
            // A false result keeps the modal open, so the form and its validation messages stay
            // visible for correction.
            if(await createUpdateCustomerComponent.HandleValidSubmit())
            {
                await ModalInstance.ForceCloseAsync(ModalResult.Ok(true));
            }
        }
        
    }
}
