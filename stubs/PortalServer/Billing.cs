// Part of the stand-in for the portal's API server: billing. Billing, payments (Stripe, Apple) and
// FreeAgent are outside services that cannot be had here, so this plain stand-in keeps the customer's
// billing profile and invoices in the store and computes from them. It answers unpaid: no payment
// method is ever set up (the set-up page says there is no payment service here), every charge is
// declined and every App Store receipt refused, so invoices stay unpaid and the licence lock holds.
// Only a test's own call may store an invoice otherwise. FreeAgent's contacts and projects are records
// in seed.json.
using Velvobex.Portal.ServiceModel.Domain.Billing.Commands;
using Velvobex.Portal.ServiceModel.Domain.Billing.Models;
using Velvobex.Portal.ServiceModel.Domain.Billing.Queries;
using Velvobex.Portal.ServiceModel.Domain.Customer.Models;
using Velvobex.Portal.ServiceModel.Domain.Resources.Models;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.PortalServer;

public class Billing(Store store) : IHandler
{
    /// <summary>Invoices in these states are settled; any other state is outstanding.</summary>
    private static readonly string[] Settled = { "Paid", "Cancelled", "Refunded" };

    private const string InvoiceReport = "13a00000-0000-4000-8000-000000000041";

    private const string Declined = "Charge declined: no payment method is set up.";

    private static readonly Dictionary<string, EmailTemplate> DefaultTemplates = new()
    {
        [BillingMessageType.Reminder] = new() { Subject = "Payment reminder", Body = "<p>An invoice of your subscription is unpaid. Please set up a payment method to pay it.</p>" },
        [BillingMessageType.Restriction] = new() { Subject = "Account restricted", Body = "<p>Your account is restricted until its unpaid invoices are paid.</p>" },
    };

    /// <summary>The templates a customer changed, by customer and key; the others are the defaults.</summary>
    private readonly Dictionary<(string, string), EmailTemplate> _templates = new();

    public bool TryAnswer(object request, SeedUser user, out object answer)
    {
        answer = null;
        BillingDetailsExtended details = null;
        BillingDetailsExtended Profiled() => details ??= Details(user) ?? throw new ApiError(404, "NotFound", "Billing is not on for this customer.");
        switch (request)
        {
            case GetBillingDetailsRequestWeb:
                answer = Details(user);
                return true;
            case UpdateUserLicencesRequest licences:
                UpdateLicences(Profiled(), licences.UserLicences);
                return true;
            case UpdateSubscriptionRequest s:
                var profile = Profiled().BillingProfile;
                (profile.Annual, profile.UserPrice, profile.UserType, profile.UserPriceAnnual, profile.UserTypeAnnual, profile.Discount, profile.FreeUserLicenses) =
                    (s.IsAnnual, s.UserPrice, s.UserType, s.UserPriceAnnual, s.UserTypeAnnual, s.Discount, s.FreeUserLicences);
                return true;
            case UpdateBillingContactRequest contact:
                Profiled().BillingEmail = contact.Email;
                details.BillingName = contact.Name;
                var customer = details.Customer;
                (customer.Address1, customer.Address2, customer.Address3, customer.Town, customer.County, customer.PostCode, customer.Telephone) =
                    (contact.Address1, contact.Address2, contact.Address3, contact.Town, contact.County, contact.PostCode, contact.Telephone);
                return true;
            case SetupPaymentMethodRequestWeb setup:
                Profiled();
                answer = new BillingSetup { RedirectUrl = "payment-setup?return=" + Uri.EscapeDataString(setup.CancelUrl ?? "") };
                return true;
            case GetInvoiceReportIdRequest:
                // The report that renders an invoice from its id: one of the server's own (system) reports.
                if (store.Find(typeof(ResourceModel), InvoiceReport) == null)
                    store.Add(new ResourcesModel { Id = InvoiceReport, Name = "Invoice", Type = "report", IsSystem = true, Config = new() });
                answer = InvoiceReport;
                return true;
            case GenerateInvoicesRequest:
                answer = new ScalarResponse<int> { Value = Generate(Profiled()) == null ? 0 : 1 };
                return true;
            case ChargeInvoicesRequest:
                Profiled();
                Invoices().Where(Outstanding).ToList().ForEach(Decline);
                return true;
            case ChargeInvoiceRequest charge:
                Decline(Invoice(charge.Id));
                return true;
            case CancelInvoiceRequest cancel:
                Cancel(Invoice(cancel.Id));
                DropPendingLicences(Details(user));
                return true;
            case RefundInvoiceRequest refund:
                var paid = Invoice(refund.Id);
                if (paid.Status != "Paid")
                    throw new ApiError(400, "NotPaid", $"Invoice {paid.Reference} is not paid, so there is nothing to refund.");
                paid.Status = "Refunded";
                return true;
            case LiftInvoiceRestrictionsRequest lift:
                Invoice(lift.Id).HasRestriction = false;
                return true;
            case VerifyAppleTokenRequest verify:
                answer = $"The App Store receipt of invoice {Invoice(verify.InvoiceId).Reference} is refused: there is no App Store here to verify it with.";
                return true;
            case GetEmailTemplatesRequest:
                answer = DefaultTemplates.ToDictionary(t => t.Key, t => Copy(_templates.GetValueOrDefault((Auth.CustomerOf(user), t.Key)) ?? t.Value));
                return true;
            case UpdateBillingEmailTemplateRequest template:
                if (!DefaultTemplates.ContainsKey(template.Key ?? ""))
                    throw new ApiError(404, "NotFound", $"No billing e-mail template is named {template.Key}.");
                if (template.Template == null)
                    _templates.Remove((Auth.CustomerOf(user), template.Key));
                else
                    _templates[(Auth.CustomerOf(user), template.Key)] = Copy(template.Template);
                return true;
            case TurnOffBillingRequest:
                Close(Profiled());
                return true;
            case ForceEndOfTrialRequest:
                Profiled().Customer.InTrial = details.InTrial = false;
                if (Generate(details) is { } first)
                    Decline(first);
                return true;
            case CancelAccountRequest:
                Close(Profiled());
                details.Customer.Enabled = false;
                details.Customer.Cancelled = DateTime.Now;
                return true;
        }
        return false;
    }

    /// <summary>
    /// The customer's billing details with what follows from the customer's record, its invoices and
    /// today's date: the address and trial, the current billing period, and whether invoices are
    /// outstanding. Null where billing is not on.
    /// </summary>
    private BillingDetailsExtended Details(SeedUser user)
    {
        var details = store.Stored(typeof(BillingDetailsExtended)).OfType<BillingDetailsExtended>()
            .FirstOrDefault(d => d.Customer?.CustomerId == Auth.CustomerOf(user));
        if (details == null)
            return null;
        details.Customer = store.Stored(typeof(CustomerModel)).Cast<CustomerModel>().FirstOrDefault(c => c.CustomerId == details.Customer.CustomerId) ?? details.Customer;
        (details.InTrial, details.TrialExpiry) = (details.Customer.InTrial, details.Customer.TrialExpiry);
        var today = DateTime.Today;
        details.CurrentBillingPeriodStart = details.CurrentBillingAnnual ? new DateTime(today.Year, 1, 1) : new DateTime(today.Year, today.Month, 1);
        details.CurrentBillingPeriodEnd = (details.CurrentBillingAnnual ? details.CurrentBillingPeriodStart.AddYears(1) : details.CurrentBillingPeriodStart.AddMonths(1)).AddDays(-1);
        details.HasOutstandingInvoices = Invoices().Any(Outstanding);
        details.HasIapInvoices = Invoices().Any(i => i.PaymentPlatform == PaymentPlatform.Apple);
        return details;
    }

    private List<Invoice> Invoices() => store.Stored(typeof(Invoice)).Cast<Invoice>().ToList();

    private Invoice Invoice(string id) => Invoices().FirstOrDefault(i => i.Id == id)
        ?? throw new ApiError(404, "NotFound", $"No invoice has the id {id}.");

    private static bool Outstanding(Invoice invoice) => !Settled.Contains(invoice.Status);

    private static decimal Price(BillingProfile profile, int licences) =>
        Math.Round(licences * (profile.Annual ? profile.UserPriceAnnual : profile.UserPrice) * (1 - profile.Discount), 2);

    private Invoice Raise(BillingProfile profile, DateTime datedOn, decimal value, string comments)
    {
        var invoice = new Invoice
        {
            Id = Guid.NewGuid().ToString(), Status = "Draft", PaymentPlatform = PaymentPlatform.Stripe, Comments = comments,
            Reference = $"INV-{Invoices().Count + 1:0000}", DatedOn = datedOn, TotalValue = value, Currency = profile.Currency,
        };
        store.Add(invoice);
        return invoice;
    }

    /// <summary>
    /// The invoice of the current billing period for the licences that are charged, where there is
    /// none yet; none during a trial or for no charged licences.
    /// </summary>
    private Invoice Generate(BillingDetailsExtended details)
    {
        var profile = details.BillingProfile;
        var charged = Math.Max(0, profile.UserLicenses - profile.FreeUserLicenses);
        var period = $"Subscription {details.CurrentBillingPeriodStart:dd MMMM yyyy} to {details.CurrentBillingPeriodEnd:dd MMMM yyyy}";
        if (details.InTrial || charged == 0 || Invoices().Any(i => i.Status != "Cancelled" && i.Comments?.StartsWith(period) == true))
            return null;
        return Raise(profile, details.CurrentBillingPeriodStart, Price(profile, charged), $"{period}: {charged} user licence(s)");
    }

    /// <summary>
    /// During a trial, or when licences go down, the count changes at once. More licences after the
    /// trial are billed at once: the charge is declined, so they wait as pending licences.
    /// </summary>
    private void UpdateLicences(BillingDetailsExtended details, int licences)
    {
        var profile = details.BillingProfile;
        var added = licences - profile.UserLicenses;
        if (details.InTrial || added <= 0)
        {
            profile.UserLicenses = licences;
            return;
        }
        Decline(Raise(profile, DateTime.Today, Price(profile, added), $"{added} additional user licence(s)"));
        profile.PendingTotalUserLicences = licences;
    }

    /// <summary>No payment method is ever set up: the charge is declined and the unpaid invoice restricts the account.</summary>
    private static void Decline(Invoice invoice)
    {
        if (!Outstanding(invoice))
            throw new ApiError(400, "NotOutstanding", $"Invoice {invoice.Reference} is {invoice.Status}, so it is not charged.");
        invoice.Status = "Failed";
        invoice.HasRestriction = true;
        if (invoice.Comments?.EndsWith(Declined) != true)
            invoice.Comments = string.Join(Environment.NewLine, new[] { invoice.Comments, Declined }.Where(c => c != null));
    }

    private static void Cancel(Invoice invoice)
    {
        if (!Outstanding(invoice))
            throw new ApiError(400, "NotOutstanding", $"Invoice {invoice.Reference} is {invoice.Status}, so it cannot be cancelled.");
        invoice.Status = "Cancelled";
        invoice.HasRestriction = false;
    }

    /// <summary>A licence increase waits for outstanding invoices; with none left unpaid it is dropped.</summary>
    private void DropPendingLicences(BillingDetailsExtended details)
    {
        if (details != null && !Invoices().Any(Outstanding))
            details.BillingProfile.PendingTotalUserLicences = null;
    }

    /// <summary>Billing off: the outstanding invoices are cancelled, their restrictions lifted and the profile deleted.</summary>
    private void Close(BillingDetailsExtended details)
    {
        Invoices().Where(Outstanding).ToList().ForEach(Cancel);
        store.Remove(details);
    }

    private static EmailTemplate Copy(EmailTemplate template) => new() { Subject = template.Subject, Body = template.Body };

    /// <summary>A text answer, written as it is.</summary>

    /// <summary>
    /// The page the payment-method set-up leads to, with a link back to where it was asked from. The
    /// app shows a path of its own that no page claims by framing the older site's page of that path
    /// (under /v1), so the page is served there.
    /// </summary>
    public static void MapPaymentSetup(WebApplication app) => app.MapGet("/v1/payment-setup", (HttpContext ctx) => Results.Content(
        "<!DOCTYPE html><html><head><title>Payment method</title></head><body><h1>No payment service here</h1>" +
        "<p>This stand-in server has no payment service, so no payment method can be set up: the billing profile stays without one.</p>" +
        $"<p><a target=\"_top\" href=\"{System.Net.WebUtility.HtmlEncode(Uri.TryCreate(ctx.Request.Query["return"], UriKind.Absolute, out var back) ? back.PathAndQuery : "/")}\">Back to the portal</a></p></body></html>",
        "text/html"));
}
