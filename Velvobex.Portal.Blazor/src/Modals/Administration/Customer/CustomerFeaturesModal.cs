/*
 * Holds the state of a partial administration component for customer features: a selected
 * customer, two string options, a translation group and a web service validator; the attribute
 * supplies its modal settings, including two mode names.
 */
using Velvobex.Portal.ServiceModel.Domain.Customer.Models;
using Velvobex.Portal.Blazor.Shared.Components.Administration;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Command;
using Microsoft.AspNetCore.Components.WebAssembly.Http;
using Microsoft.Extensions.Localization;
using Velvobex.Portal.Blazor.Shared.Extensions;
using Velvobex.Portal.ServiceModel.Domain.Translation.Models;

namespace Velvobex.Portal.Blazor.Modals.Administration.Customer;

[AdministrationModal(
    "Customer Features",
    "Customer",
    "cog",
    ModalSize.FullSize,
    true,
    new string[] { "GodMode", "KingMode" },
    true,
    false)]
public partial class CustomerFeaturesModal : AdministrationComponent
{
    // No field here has an initializer, so each reads as null until assigned.
    private CustomerModel _selectedCustomer;
    private string _abortTaskOption;
    private string _selfDeliverOption;
    private TranslationGroupModel _translationGroupModel;
    private WebServiceValidator _webServiceValidator;
}
