/*
 * Drives the billing dialog of Administration against a billing service that declines every
 * charge, and checks its messages and the server's billing state. Most tests open BillingModal and
 * then act through the CustomerContext helpers: Press waits for a labelled button and clicks it,
 * Tab selects a dialog tab, and Type and Enter set an input and retry if a load overwrites it.
 * Results are read from the server through Invoices, which counts invoices with a given status,
 * and through Billing, which returns the billing details. Until polls such a check up to 100
 * times, 100 ms apart, because the dialog saves in the background.
 */
using System.Text;
using Bunit;
using Bunit.TestDoubles;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Velvobex.Portal.Blazor.Modals.Administration.Customer;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Commands;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Queries;
using Velvobex.Portal.ServiceModel.Domain.Billing.Queries;
using Velvobex.Portal.ServiceModel.Domain.Customer.Queries;
using Velvobex.Portal.ServiceModel.Domain.Report.Queries;
using EventSource = Velvobex.Portal.Blazor.Shared.Components.EventSource;

namespace Velvobex.Tests.App.Customer;

/// <summary>
/// Administration / Billing against the billing stand-in, which answers unpaid: no payment method,
/// every charge declined, so invoices stay outstanding and the licence lock holds.
/// </summary>
public class BillingTests : CustomerContext
{
    /// <summary>
    /// The status is compared as an exact string, for example "Draft", "Failed" or "Cancelled".
    /// </summary>
    private async Task<int> Invoices(string status) => (await Client.GetAsync(new GetInvoicesRequest())).Count(i => i.Status == status);

    [Fact]
    public async Task More_licences_are_billed_at_once_and_wait_while_the_charge_is_declined()
    {
        await Open<BillingModal>();
        // The first number input on the dialog holds the licence count.
        await Type("input[type=number]", 0, "7");
        await Press("Update your licenses");
        await Press("Yes");

        await Shows("You have asked to increase the number of user licences to 7");
        await Tab("Invoices");
        await Shows("Failed");
        var profile = (await Billing()).BillingProfile;
        // Because the charge is declined, the licence count stays at 5 while 7 is recorded as
        // pending.
        Assert.Equal((5, 7), (profile.UserLicenses, profile.PendingTotalUserLicences));
    }

    [Fact]
    public async Task Generated_invoices_are_declined_when_charged_and_can_be_cancelled()
    {
        await Open<BillingModal>();
        await Press("Generate Invoices");
        await Press("Yes");
        // Generating creates exactly one draft invoice; Until waits for it on the server before
        // the test goes on.
        await Until(async () => await Invoices("Draft") == 1);
        await Press("Charge Outstanding Invoices");
        await Press("Yes");
        // Charging moves the draft to Failed, because the charge is declined.
        await Until(async () => await Invoices("Failed") == 1);

        await Tab("Invoices");
        await Shows("Charge declined: no payment method is set up.");
        await Shows("50.00 GBP");
        // The cancel button has no text, only a title, so Press cannot find it and the click is
        // made directly inside Act.
        await Act(() => Host.Find("button[title='Cancel Invoice']").ClickAsync(new()));
        await Press("Yes");

        await Shows("Cancelled");
        // Once its only invoice is cancelled, the customer has nothing outstanding.
        Assert.False((await Billing()).HasOutstandingInvoices);
    }

    [Fact]
    public async Task Downloading_an_invoice_renders_it_in_the_report_viewer()
    {
        await SignIn("admin@velvobex.test", "admin");
        // The invoice is generated through the client before the dialog opens, so the Invoices tab
        // lists it when first loaded.
        await Client.PostAsync(new GenerateInvoicesRequest());
        await Open<BillingModal>();
        await Tab("Invoices");
        await Host.WaitForAssertionAsync(() => Host.Find("button[title='Download']"));
        await Act(() => Host.Find("button[title='Download']").ClickAsync(new()));

        // Download adds an EventSource component that streams the rendered report.
        await Host.WaitForAssertionAsync(() => Assert.NotEmpty(Host.FindComponents<EventSource>()));
        var stream = Host.FindComponent<EventSource>();
        // Calling its Connected callback by hand makes the component act as though the stream had
        // connected.
        await Host.InvokeAsync(() => stream.Instance.Connected.InvokeAsync(stream.Instance));
        // The report channel is the text after "channel=" in the stream's URL. Latin1 maps each
        // byte to one character, so the text inside the PDF can be searched as a string.
        var pdf = Encoding.Latin1.GetString(await Client.GetAsync(new GetRenderedReport { Id = stream.Instance.Url.Split("channel=")[1] }));
        Assert.Contains("(Invoice)", pdf);
        // PDF literal strings are written in parentheses, so this matches the invoice id printed
        // in the document.
        Assert.Contains($"(InvoiceId: {(await Client.GetAsync(new GetInvoicesRequest())).Single().Id})", pdf);
    }

    [Fact]
    public async Task Pricing_and_contact_are_saved_and_a_contact_without_e_mail_refused()
    {
        await Open<BillingModal>();
        await Tab("Pricing (Admin)");
        await Enter("Monthly User Price:", "12");
        await Enter("Discount (%):", "10");
        await Press("Update Subscription");
        await Tab("Billing Contact");
        await Enter("Address Line 1:", "1 Minster Yard");
        await Enter("Town:", "York");
        await Enter("Post Code:", "YO1 7HH");
        await Press("Update Contact Details");
        // The town is the last field saved, so once it reads York the subscription update has also
        // been saved.
        await Until(async () => (await Billing()).Customer.Town == "York");

        // Reopening the dialog reloads it from the server, so the texts below show saved values.
        await Open<BillingModal>();
        await Shows("GBP 12.00 per user per month less 10% discount");
        await Shows("YO1 7HH");
        // Clearing the billing email must be refused with a validation message.
        await Enter("Email Address for billing enquiries:", "");
        await Press("Update Contact Details");
        await Shows("must not be empty");
    }

    [Fact]
    public async Task Setting_up_a_payment_method_leads_to_the_stand_in_page_and_leaves_none()
    {
        await Open<BillingModal>();
        await Tab("Payment Method");
        await Shows("No payment method set up");
        await Press("Set Up Payment Method");

        var navigation = Services.GetRequiredService<NavigationManager>();
        // Setting up a payment method navigates to the external payment setup page with a return
        // parameter, and adds no method by itself.
        await Host.WaitForAssertionAsync(() => Assert.StartsWith("http://localhost/payment-setup?return=", navigation.Uri));
        Assert.Empty((await Billing()).BillingProfile.GetPaymentMethods());
    }

    [Fact]
    public async Task An_email_template_is_changed_then_reset_to_its_default()
    {
        await Open<BillingModal>();
        await Tab("Email Templates");
        // The first required input on the Email Templates tab is the Reminder template's subject.
        await Type("input[required]", 0, "Your invoice is waiting");
        await Press("Update");
        await Until(async () => (await Client.GetAsync(new GetEmailTemplatesRequest()))["Reminder"].Subject == "Your invoice is waiting");

        await Press("Reset To Default");
        await Press("Yes");
        // Reset To Default puts the Reminder subject back to its default text.
        await Until(async () => (await Client.GetAsync(new GetEmailTemplatesRequest()))["Reminder"].Subject == "Payment reminder");
        await Tab("Invoices");
        // Switching away and back makes the tab load again, so the input below must show the reset
        // value.
        await Tab("Email Templates");
        await Host.WaitForAssertionAsync(() => Assert.Equal("Payment reminder", Host.FindAll("input[required]")[0].GetAttribute("value")));
    }

    [Fact]
    public async Task An_expired_trial_locks_licences_until_converted_and_the_first_invoice_is_declined()
    {
        await SignIn("admin@velvobex.test", "admin");
        // The current customer is read first so the update keeps its name, domain and features and
        // changes only the trial fields.
        var customer = await Client.GetAsync(new GetCustomer());
        await Client.PostAsync(new UpdateCustomerRequest
        {
            Name = customer.Name, DomainName = customer.DomainName, ProvisionKey = "KEY", Enabled = true, Features = customer.Features,
            InTrial = true, TrialExpiry = DateTime.Today.AddDays(-1),
        });
        await Open<BillingModal>();
        await Shows("Licence updates are not allowed until subscription purchase is complete");

        await Press("Convert to full subscription");
        await Press("Yes");

        // Converting raises the first invoice, which is declined, so the lock moves from trial to
        // unpaid invoices.
        await Shows("Licence updates are not allowed before all outstanding invoices are paid");
        Assert.Equal(1, await Invoices("Failed"));
    }

    [Fact]
    public async Task Turning_billing_off_cancels_the_invoices_and_the_dialog_says_so()
    {
        await Open<BillingModal>();
        // The invoice is created after the dialog opens, so the dialog has not loaded it.
        await Client.PostAsync(new GenerateInvoicesRequest());
        await Press("Turn Off Billing");
        await Press("Yes");

        await Shows("Billing in not enabled");
        // With billing off, the billing details query returns null.
        Assert.Null(await Billing());
        // Turning billing off cancels the invoice that was generated above.
        Assert.Equal(1, await Invoices("Cancelled"));
    }

    [Fact]
    public async Task Cancelling_the_account_signs_out()
    {
        await Open<BillingModal>();
        await Press("Cancel your account");
        await Press("Yes");

        // The cast gives access to History, which records every navigation the component asked
        // for.
        var navigation = (BunitNavigationManager)Services.GetRequiredService<NavigationManager>();
        // Cancelling reloads the site root with a forced load.
        await Host.WaitForAssertionAsync(() => Assert.Contains(navigation.History, entry => entry.Uri == "http://localhost/" && entry.Options.ForceLoad));
        Assert.False((await Client.GetAsync(new GetAuthenticatedUser())).IsAuthenticated);
        // Signing in again shows that the account still exists and now carries its cancellation
        // date.
        await SignIn("admin@velvobex.test", "admin");
        Assert.NotNull((await Client.GetAsync(new GetCustomer())).Cancelled);
    }
}
