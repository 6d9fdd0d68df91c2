/*
 * Billing data contracts: marker interfaces that tie billing requests to the query pipeline, trial
 * and billing-period details, an extended view adding the customer, invoice flags and
 * BillingProfile, per-customer billing configuration with its linked contact and project,
 * invoices, and app-store purchase, product and verification records. The types are plain property
 * bags. The one piece of logic formats the current billing period as text.
 */
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Customer.Models;

namespace Velvobex.Portal.ServiceModel.Domain.Billing.Models
{
    /// <summary>A request a device sends about the customer's billing.</summary>
    public interface IBillingRequest
    {
    }

    /// <summary>A billing request answered with a TResponse.</summary>
    public interface IBillingRequest<TResponse> : IBillingRequest, IQuery<TResponse>
    {
    }

    public class BillingSetup
    {
        public string RedirectUrl { get; set; }
    }

    public class BillingDetails
    {
        /// <summary>
        /// InTrial and TrialExpiry are set independently; nothing here ties them together, and
        /// TrialExpiry stays null when it is not set.
        /// </summary>
        public bool InTrial { get; set; }
        public DateTime? TrialExpiry { get; set; }
        public bool CurrentBillingAnnual { get; set; }
        /// <summary>
        /// These are non-nullable, so an unset start or end reads as DateTime.MinValue and would
        /// still be printed by GetBillingPeriodDetails.
        /// </summary>
        public DateTime CurrentBillingPeriodStart { get; set; }
        public DateTime CurrentBillingPeriodEnd { get; set; }
    }

    public class BillingDetailsExtended : BillingDetails
    {
        public CustomerModel Customer { get; set; }
        public bool HasIapInvoices { get; set; }
        public bool HasOutstandingInvoices { get; set; }
        public string BillingEmail { get; set; }
        public string BillingName { get; set; }
        public BillingProfile BillingProfile { get; set; }

        /// <summary>
        /// Picks "Annual" or "Monthly" from CurrentBillingAnnual and prints both dates as a
        /// two-digit day, the full month name and a four-digit year. No format provider is passed,
        /// so the current culture is used. With CurrentBillingAnnual false the text starts "Monthly
        /// billing period".
        /// </summary>
        public string GetBillingPeriodDetails() =>
            $"{(CurrentBillingAnnual ? "Annual" : "Monthly")} billing period {CurrentBillingPeriodStart:dd MMMM yyyy} to {CurrentBillingPeriodEnd:dd MMMM yyyy}";
    }

    public class BillingConfigurationModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public DateTimeOffset? StartDate { get; set; }
        public bool IsPA { get; set; }
        public string Notes { get; set; }
        public string PublishedAppName { get; set; }
        public string ContactId { get; set; }
        public string ProjectId { get; set; }
        public FreeAgentContactModel Contact { get; set; }
        public FreeAgentProjectModel Project { get; set; }
        public DateTimeOffset? Deleted { get; set; }
        public string IndustryClassification { get; set; }
        public string PaymentMethod { get; set; }
        /// <summary>
        /// Five separate type slots rather than a list; any of them may be null.
        /// </summary>
        public string BillingType1 { get; set; }
        public string BillingType2 { get; set; }
        public string BillingType3 { get; set; }
        public string BillingType4 { get; set; }
        public string BillingType5 { get; set; }
    }

    public class FreeAgentContactModel
    {
        public string Id { get; set; }
        public string OrgName { get; set; }
    }

    public class FreeAgentProjectModel
    {
        public string Name { get; set; }
        public string ProjectId { get; set; }
    }

    public class Invoice
    {
        public string Id { get; set; }
        public string Status { get; set; }
        public string PaymentPlatform { get; set; }
        public string Comments { get; set; }
        public string Reference { get; set; }
        public DateTime DatedOn { get; set; }
        /// <summary>
        /// Decimal keeps the amount exact; read it together with Currency, since the value itself
        /// implies no currency.
        /// </summary>
        public decimal TotalValue { get; set; }
        public string Currency { get; set; }
        /// <summary>
        /// Nullable, so it has three states: true, false or not known.
        /// </summary>
        public bool? HasRestriction { get; set; }
    }

    public class AppStorePurchase
    {
        public string ProductId { get; set; }
        public string TransactionId { get; set; }
        public string Receipt { get; set; }
    }

    public class AppStoreProductInfo
    {
        public string ProductId { get; set; }
        public decimal Price { get; set; }
        public string Currency { get; set; }
    }

    public class AppStorePurchaseVerificationResult
    {
        public bool IsValid { get; set; }
        public string Message { get; set; }
    }
}
