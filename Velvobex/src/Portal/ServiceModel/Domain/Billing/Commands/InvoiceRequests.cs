using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.Billing.Commands;

/// <summary>
/// These four are admin actions of the billing dialog, shown to GodMode only.
/// </summary>
[Route("/Billing/LiftInvoiceRestrictions", "POST")]
[Authenticate]
[RequiresAnyRole("GodMode")]
public class LiftInvoiceRestrictionsRequest : UserBoundPortalCommand
{ }

[Route("/Billing/RefundInvoice", "POST")]
[Authenticate]
[RequiresAnyRole("GodMode")]
public class RefundInvoiceRequest : UserBoundPortalCommand
{ }

/// <summary>
/// Cancels the outstanding invoices, removes the restrictions and deletes the billing profile.
/// </summary>
[Route("/Billing/TurnOffBilling", "POST")]
[Authenticate]
[RequiresAnyRole("GodMode")]
public class TurnOffBillingRequest : UserBoundPortalCommand
{ }

/// <summary>
/// Verifies the App Store receipt of an Apple invoice; the answer is the verification result as
/// text.
/// </summary>
[Route("/Billing/VerifyAppleToken", "POST")]
[Authenticate]
[RequiresAnyRole("GodMode")]
public class VerifyAppleTokenRequest : UserBoundPortalQuery<string>
{
    public string InvoiceId { get; set; }
}
