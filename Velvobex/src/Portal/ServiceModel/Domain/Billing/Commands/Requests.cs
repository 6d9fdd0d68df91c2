/*
 * Declares the billing request DTOs, each pairing a route and verb with who may call it and, where
 * present, declarative field validation. Requests tied to the deviceIdentifier provider implement
 * IBillingRequest. The others derive from user-bound portal commands or queries, or in one case a
 * plain ICommand.
 */
using FluentValidation;
using Velvobex.Portable.Serialization;
using Velvobex.Portal.FrameworkModel.Commands;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Billing.Models;
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;
using Velvobex.Portal.ServiceModel.Attributes;

namespace Velvobex.Portal.ServiceModel.Domain.Billing.Commands;

[Route("/Billing/UpdateSubscription", "POST")]
[Authenticate]
[RequiresAnyRole("GodMode")]
public class UpdateSubscriptionRequest : UserBoundPortalCommand
{
    /// <summary>
    /// Carries the monthly and annual price and type side by side, plus a discount and a free
    /// licence count; only GodMode may send it.
    /// </summary>
    public bool IsAnnual { get; set; }
    public decimal UserPrice { get; set; }
    public string UserType { get; set; }
    public decimal UserPriceAnnual { get; set; }
    public string UserTypeAnnual { get; set; }
    public decimal Discount { get; set; }
    public int FreeUserLicences { get; set; }
}

[Route("/Billing/ActivateCustomer", "POST")]
[NoAuthenticate]
public class ActivateCustomerRequest : ICommand
{
    public string Id { get; set; }
}

/// <summary>
/// Authenticate with a provider name means the caller must be signed in through the
/// deviceIdentifier provider, not just any session.
/// </summary>
[Route("/Billing/CancelCustomer", "POST")]
[Authenticate("deviceIdentifier")]
public class CancelCustomerRequest : IBillingRequest 
{
    [BoisMember(false)] public string Id { get; set; }
}

/// <summary>
/// The allowed roles here are Self Service Work Orders or GodMode; the Billing role is not among
/// them.
/// </summary>
[Route("/Billing/BillingConfiguration/update", "POST")]
[Authenticate]
[RequiresAnyRole("Self Service Work Orders", "GodMode")]
public class UpdateBillingConfiguration : UserBoundPortalCommand
{
    public BillingConfigurationModel model { get; set; }
}
[Route("/Billing/UpdateUserLicences", "POST")]
[Authenticate]
[RequiresAnyRole("Billing", "GodMode")]
public class UpdateUserLicencesRequest : UserBoundPortalCommand
{
    /// <summary>
    /// Declarative validation runs before the handler, so values 1 through 10000 pass while 0 or
    /// 10001 are rejected.
    /// </summary>
    [ValidateGreaterThan(0)]
    [ValidateLessThanOrEqual(10000)]
    public int UserLicences { get; set; }
}

/// <summary>
/// Device-authenticated counterpart of SetupPaymentMethodRequestWeb below, with the same SuccessUrl
/// and CancelUrl inputs and BillingSetup result on a separate route.
/// </summary>
[Route("/Billing/SetupPaymentMethod2", "POST")]
[Authenticate("deviceIdentifier")]
public class SetupPaymentMethodRequest : IBillingRequest<BillingSetup>
{
    public string SuccessUrl { get; set; }
    public string CancelUrl { get; set; }
}
    
/// <summary>
/// Web version, sent as POST yet modelled as a user-bound query, and restricted to GodMode or
/// Billing.
/// </summary>
[Route("/Billing/SetupPaymentMethod", "POST")]    
[Authenticate]
[RequiresAnyRole("GodMode", "Billing")]
public class SetupPaymentMethodRequestWeb : UserBoundPortalQuery<BillingSetup>
{
    public string SuccessUrl { get; set; }
    public string CancelUrl { get; set; }
}

[Route("/Billing/UpdateEmailTemplate", "POST")]
[Authenticate]
[RequiresAnyRole("GodMode")]
public class UpdateBillingEmailTemplateRequest : UserBoundPortalCommand
{
    public string Key { get; set; }
    public EmailTemplate Template { get; set; }
}

[Route("/Billing/UpdateBillingContactRequest", "POST")]
[Authenticate]
[RequiresAnyRole("GodMode", "Billing")]
public class UpdateBillingContactRequest : UserBoundPortalCommand
{
    /// <summary>
    /// Email, Name, Address1, Town and PostCode are required; Telephone, Address2, Address3 and
    /// County may be empty but are still length-capped.
    /// </summary>
    [ValidateNotEmpty]
    [ValidateEmail]
    [ValidateMaximumLength(256)]
    public string Email { get; set; }

    [ValidateNotEmpty]
    [ValidateMaximumLength(256)]
    public string Name { get; set; }

    [ValidateMaximumLength(64)]
    public string Telephone { get; set; }
    
    [ValidateNotEmpty]
    [ValidateMaximumLength(256)]
    public string Address1 { get; set; }
    
    [ValidateMaximumLength(256)]
    public string Address2 { get; set; }
    
    [ValidateMaximumLength(256)]
    public string Address3 { get; set; }
    
    [ValidateNotEmpty]
    [ValidateMaximumLength(128)]
    public string Town { get; set; }
    
    [ValidateMaximumLength(128)]
    public string County { get; set; }
    
    [ValidateNotEmpty]
    [ValidateMaximumLength(64)]
    public string PostCode { get; set; }
}

[Route("/Billing/HandleInAppPurchase", "POST")]
[Authenticate("deviceIdentifier")]
public class HandleInAppPurchaseRequest : IBillingRequest<AppStorePurchaseVerificationResult>
{
    public AppStorePurchase Purchase { get; set; }
    public AppStoreProductInfo ProductInfo { get; set; }
}
