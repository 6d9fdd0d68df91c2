/*
 * Shows a customer's billing in an administration dialog with tabs for subscription, pricing,
 * payment method, billing contact, invoices and email templates, and sends each action to the
 * service through Client. OnParametersSetAsync calls LoadBillingDetails once. That call fills the
 * shared fields the render methods read: licence count, payment methods, culture, discount, both
 * edit requests and the licence-change gate. Each action asks for confirmation where needed and
 * runs inside ExecuteWithSpinner. It catches WebServiceException to show an error modal or
 * validator messages, then reloads billing details or invoices, or clears a cached list so its tab
 * fetches it again. The render tree is built by hand, and small helpers wrap their output in
 * regions so each can number its frames from zero.
 */
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Shared.Components.Administration;
using Velvobex.Portal.Blazor.Shared.Components.Inputs;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Command;
using Velvobex.Portal.Blazor.Shared.Components.Notification.Interfaces;
using Velvobex.Portal.Blazor.Shared.Extensions;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Commands;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Queries;
using Velvobex.Portal.ServiceModel.Domain.Billing.Commands;
using Velvobex.Portal.ServiceModel.Domain.Billing.Models;
using Velvobex.Portal.ServiceModel.Domain.Billing.Queries;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;
using Velvobex.Portal.ServiceModel.Utility;
using ServiceStack;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Velvobex.Portal.Blazor.Shared.Components.Displays;
using Velvobex.Portal.Blazor.Shared.Components.Modals;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Domain.Customer.Commands;
using Velvobex.Portal.ServiceModel.Extensions;
using Velvobex.Portal.ServiceModel.Interfaces;

namespace Velvobex.Portal.Blazor.Modals.Administration.Customer
{
    /// <summary>
    /// Billing dialog component. The admin-only tabs and invoice actions are gated by _isAdmin,
    /// which OnParametersSetAsync sets from the GodMode role alone.
    /// </summary>
    [AdministrationModal("Billing", "Customer", "money-bill",
        size: Shared.Components.Modal.ModalSize.ExtraLarge,
        roles: new[] {RoleNames.GodMode, RoleNames.Billing})]
    [StringLocalizerKey("Billing")]
    [ModelsModal(typeof(BillingDetails), "/Admin/Billing")]
    public class BillingModal : AdministrationComponent
    {
        // CSS classes shared by every invoice action button that RenderIconButton draws.
        private const string IconButtonClass = "btn btn-outline alpha-primary text-primary-800 btn-icon mr-1";

        // Invoice statuses for which an admin sees the Cancel button. RenderInvoicesTab matches
        // them exactly and case-sensitively, so a status of "draft" would not count.
        private static readonly string[] CancellableInvoiceStatuses =
            {"Draft", "Failed", "Requested", "RefundRequested", "Pending", "Authorizing"};

        // Fixed SVG fragments for the card picture. RenderCreditCard inserts them as raw markup
        // between the elements that carry the card number, name and expiry, so only those three
        // parts change from one payment method to another.
        private const string CardBackgroundMarkup =
            "<g id=\"CardBackground\"><g id=\"Page-1_1_\"><g id=\"amex_1_\"><path id=\"Rectangle-1_1_\" class=\"lightcolor orange\" " +
            "d=\"M40,0h670c22.1,0,40,17.9,40,40v391c0,22.1-17.9,40-40,40H40c-22.1,0-40-17.9-40-40V40 C0,17.9,17.9,0,40,0z\"></path></g></g>" +
            "<path class=\"darkcolor orangedark\" d=\"M750,431V193.2c-217.6-57.5-556.4-13.5-750,24.9V431c0,22.1,17.9,40,40,40h670C732.1,471,750,453.1,750,431z\"></path></g>";

        // Fixed label text drawn on the card face, added after the name element.
        private const string CardLabelsMarkup =
            "<text transform=\"matrix(1 0 0 1 54.1074 389.8793)\" class=\"st7 st5 st8\">cardholder name</text>" +
            "<text transform=\"matrix(1 0 0 1 479.7754 388.8793)\" class=\"st7 st5 st8\">expiration</text>" +
            "<text transform=\"matrix(1 0 0 1 65.1054 241.5)\" class=\"st7 st5 st8\">card number</text>";

        // Fixed caption placed beside the expiry date, inside the same SVG group as the expiry
        // text.
        private const string ValidThruMarkup =
            "<text transform=\"matrix(1 0 0 1 479.3848 417.0097)\" class=\"st2 st10 st11\">VALID</text>" +
            "<text transform=\"matrix(1 0 0 1 479.3848 435.6762)\" class=\"st2 st10 st11\">THRU</text>" +
            "<polygon class=\"st2\" points=\"554.5,421 540.4,414.2 540.4,427.9\"></polygon>";

        // Fixed chip drawing, added last to the front group.
        private const string ChipMarkup =
            "<g id=\"cchip\"><g><path class=\"st2\" d=\"M168.1,143.6H82.9c-10.2,0-18.5-8.3-18.5-18.5V74.9c0-10.2,8.3-18.5,18.5-18.5h85.3 " +
            "c10.2,0,18.5,8.3,18.5,18.5v50.2C186.6,135.3,178.3,143.6,168.1,143.6z\"></path></g>" +
            "<g><g><rect x=\"82\" y=\"70\" class=\"st12\" width=\"1.5\" height=\"60\"></rect></g>" +
            "<g><rect x=\"167.4\" y=\"70\" class=\"st12\" width=\"1.5\" height=\"60\"></rect></g>" +
            "<g><path class=\"st12\" d=\"M125.5,130.8c-10.2,0-18.5-8.3-18.5-18.5c0-4.6,1.7-8.9,4.7-12.3c-3-3.4-4.7-7.7-4.7-12.3 " +
            "c0-10.2,8.3-18.5,18.5-18.5s18.5,8.3,18.5,18.5c0,4.6-1.7,8.9-4.7,12.3c3,3.4,4.7,7.7,4.7,12.3 " +
            "C143.9,122.5,135.7,130.8,125.5,130.8z M125.5,70.8c-9.3,0-16.9,7.6-16.9,16.9c0,4.4,1.7,8.6,4.8,11.8l0.5,0.5l-0.5,0.5 " +
            "c-3.1,3.2-4.8,7.4-4.8,11.8c0,9.3,7.6,16.9,16.9,16.9s16.9-7.6,16.9-16.9c0-4.4-1.7-8.6-4.8-11.8l-0.5-0.5l0.5-0.5 " +
            "c3.1-3.2,4.8-7.4,4.8-11.8C142.4,78.4,134.8,70.8,125.5,70.8z\"></path></g>" +
            "<g><rect x=\"82.8\" y=\"82.1\" class=\"st12\" width=\"25.8\" height=\"1.5\"></rect></g>" +
            "<g><rect x=\"82.8\" y=\"117.9\" class=\"st12\" width=\"26.1\" height=\"1.5\"></rect></g>" +
            "<g><rect x=\"142.4\" y=\"82.1\" class=\"st12\" width=\"25.8\" height=\"1.5\"></rect></g>" +
            "<g><rect x=\"142\" y=\"117.9\" class=\"st12\" width=\"26.2\" height=\"1.5\"></rect></g></g></g>";

        // Edit models for the Billing Contact and Pricing forms. LoadBillingDetails rebuilds both
        // from the loaded profile each time it runs, so any unsaved edits are replaced after a
        // reload.
        private UpdateBillingContactRequest _updateBillingContactRequest;
        private UpdateSubscriptionRequest _updateSubscriptionRequest;
        // Validator components captured by reference when the Pricing and Billing Contact tabs
        // render. UpdateSubscription and UpdateBillingContact clear them and fill them, and the
        // buttons that call those methods sit on the same tabs.
        private WebServiceValidator _webServiceValidatorSubscription;
        private WebServiceValidator _webServiceValidatorUpdateBillingContact;
        // Set from a tab=PaymentMethod query string on first load, so the Payment Method tab opens
        // already active.
        private bool _selectPaymentMethodTab;
        // Edit context for the EditForm that wraps all tabs, created once over the contact request
        // that exists at first load.
        private EditContext _editContext;
        // Templates keyed by name. Null means not yet loaded or just reset, and the tab then shows
        // a refresh hint instead of editors.
        private Dictionary<string, EmailTemplate> _billingEmailTemplates;
        private BillingDetailsExtended _billingDetails;
        // _allowLicenceChange and _licenceUpdateMessage are set together by LoadBillingDetails.
        // When licence change is blocked, the message explains why and replaces the licence input.
        private bool _allowLicenceChange;
        private string _licenceUpdateMessage;
        // True when the profile is not an App Store subscription, HasIapInvoices is set and the
        // trial is over. It drives the warning text on the Subscription tab.
        private bool _warnDoubleCharge;
        // Licence count bound to the number input. UpdateLicenceCount compares it with the
        // profile's stored count.
        private int _userLicences;
        // Set only after the first load finishes, so the no-billing heading does not flash while
        // data is still loading.
        private bool _render;
        private bool _paymentMethodSetUp;
        private List<PaymentMethod> _paymentMethodList;
        private bool _isAdmin;
        // Cached invoice list. Null means not loaded, and LoadInvoices fetches only in that case
        // unless forced.
        private IList<Invoice> _invoices;
        // Report id fetched on the first invoice download and reused for later ones in the same
        // dialog.
        private Guid? _invoiceReportId;
        // Region and culture derived from the billing currency. The culture formats invoice dates
        // and totals.
        private RegionInfo _region;
        private CultureInfo _culture;
        private bool _showUpgradeToFullAccount;
        // Discount as a percentage for the input, e.g. 15 for a stored 0.15. UpdateSubscription
        // divides it by 100 before sending.
        private decimal _discount;
        private readonly bool _showDebugButtons = false;

        // Used to read the tab query string on first load and the base URI after an account is
        // cancelled.
        [Inject]
        NavigationManager NavigationManager { get; set; }
        
        // Fetches all billing email templates into _billingEmailTemplates. The Email Templates tab
        // calls this every time it is selected, so edits that were not posted are replaced by
        // server values. On failure the dictionary keeps its previous value and an error modal is
        // shown.
        private async Task LoadEmailTemplates()
        {
            await ExecuteWithSpinner(async () =>
            {
                try
                {
                    _billingEmailTemplates = await Client.GetAsync(new GetEmailTemplatesRequest());
                }
                catch (WebServiceException ex)
                {
                    await ShowModal<ConfirmModal>(new { UseInBuiltIcon = true, Title = "Error", Message = ex.Message });
                }
            });
        }
        
        // Posts the template held under key, including the Subject and Body edits bound in
        // RenderEmailTemplate. The key always comes from a rendered dictionary entry, so the
        // indexer finds it while the dictionary is unchanged.
        private async Task UpdateEmailTemplate(string key)
        {
            await ExecuteWithSpinner(async () =>
            {
                try
                {
                    await Client.PostAsync(new UpdateBillingEmailTemplateRequest
                    {
                        Key = key,   
                        Template = _billingEmailTemplates[key]
                    });
                }
                catch (WebServiceException ex)
                {
                    await ShowModal<ConfirmModal>(new { UseInBuiltIcon = true, Title = "Error", Message = ex.Message });
                }
            });
        }
        
        // Asks for confirmation, then posts a request with only Key set and no Template. On
        // success it clears the dictionary, so the tab shows the refresh hint until it is selected
        // again and LoadEmailTemplates fetches the reset values.
        private async Task ResetEmailTemplate(string key)
        {
            var response = await ShowModal<ConfirmModal>(new { UseStandardModal = true, Title = "Reset Email Template", Message = "This will reset the template subject and bodo to default values. Continue?" });
            // Only Yes (Data true) goes on; No or closing the dialog gives no data.
            if (response.Data is not true)
            {
                return;
            }

            await ExecuteWithSpinner(async () =>
            {
                try
                {
                    await Client.PostAsync(new UpdateBillingEmailTemplateRequest
                    {
                        Key = key
                    });
                    // Clearing the cache forces a fresh load, since the reset subject and body
                    // exist only on the server at this point.
                    _billingEmailTemplates = null;
                }
                catch (WebServiceException ex)
                {
                    await ShowModal<ConfirmModal>(new { UseInBuiltIcon = true, Title = "Error", Message = ex.Message });
                }
            });
        }

        // Returns at once when invoices are cached and force is false. Callers that change
        // invoices either pass true or set _invoices to null.
        private async Task LoadInvoices(bool force = false)
        {
            if (_invoices != null && !force)
            {
                return;
            }

            // No spinner or catch is applied here. LiftRestrictions, Cancel, Retry and Refund call
            // this from inside their own ExecuteWithSpinner and try block.
            _invoices = await Client.GetAsync(new GetInvoicesRequest());
        }

        private async Task MarkAsPaid(Invoice invoice)
        {
        }

        // Chooses the stronger warning when the profile is an App Store subscription, confirms,
        // turns billing off and reloads the details. If the reload returns null, BuildRenderTree
        // then shows the no-billing heading.
        private async Task TurnOffBilling()
        {
            var warning = _billingDetails.BillingProfile.IsAppStoreSubscription
                ? "WARNING! Customer has subscription in App Store. Removing billing from the customer will not cancel it and customer will still be charged. Customer has to be advised to cancel it via App Store. Continue?"
                : "This will cancel all outstanding invoices, remove all restrictions and delete billing profile. Continue?";
            
            var response = await ShowModal<ConfirmModal>(new { UseStandardModal = true, Title = "Turn off Billing", Message = warning });
            if (response.Data is not true)
            {
                return;
            }

            await ExecuteWithSpinner(async () =>
            {
                try
                {
                    await Client.PostAsync(new TurnOffBillingRequest());
                    await LoadBillingDetails();
                }
                catch (WebServiceException ex)
                {
                    await ShowModal<ConfirmModal>(new { UseInBuiltIcon = true, Title = "Error", Message = ex.Message });
                }
            });
        }
        
        // Asks the service to create invoices and reports how many were made. For example, Value 0
        // gives "No new invoices generated", 1 gives "One invoice generated" and 5 gives "5
        // invoices generated".
        private async Task GenerateInvoices()
        {
            var response = await ShowModal<ConfirmModal>(new { UseStandardModal = true, Title = "Generate Invoices", Message = "This will generate invoices for the current customer. Continue?" });
            if (response.Data is not true)
            {
                return;
            }

            await ExecuteWithSpinner(async () =>
            {
                try
                {
                    var invoices = await Client.PostAsync(new GenerateInvoicesRequest());

                    var invoiceStr = invoices.Value == 0
                        ? "No new invoices"
                        : invoices.Value == 1
                            ? "One invoice"
                            : $"{invoices.Value} invoices";

                    // The success toast stays for 2500 ms. Clearing the cached list makes the
                    // Invoices tab fetch it again when next selected.
                    NotificationService.ShowNotification(NotificationType.Success, $"{invoiceStr} generated", 2500);
                    _invoices = null;
                }
                catch (WebServiceException ex)
                {
                    await ShowModal<ConfirmModal>(new { UseInBuiltIcon = true, Title = "Error", Message = ex.Message });
                }
            });
        }

        // Charges every outstanding invoice in one request and clears the cached invoice list.
        // Unlike the per-invoice actions, it does not reload billing details.
        private async Task Charge()
        {
            var response = await ShowModal<ConfirmModal>(new { UseStandardModal = true, Title = "Charge Outstanding Invoices", Message = "This will charge all outstanding invoices for the current customer. Continue?" });
            if (response.Data is not true)
            {
                return;
            }

            await ExecuteWithSpinner(async () =>
            {
                try
                {
                    await Client.PostAsync(new ChargeInvoicesRequest());
                    _invoices = null;
                }
                catch (WebServiceException ex)
                {
                    await ShowModal<ConfirmModal>(new { UseInBuiltIcon = true, Title = "Error", Message = ex.Message });
                }
            });
        }

        // After the account is cancelled, the session has to leave it. An impersonating admin
        // drops user impersonation first and then customer impersonation. A normal user is logged
        // out and the authentication state is reset. Either way the app is then reloaded at its
        // base URI.
        private async Task CancelAccount()
        {
            var response = await ShowModal<ConfirmModal>(new { UseStandardModal = true, Title = "Cancel Account", Message = "This will cancel the account and delete all customer data. Continue?" });
            if (response.Data is not true)
            {
                return;
            }

            await ExecuteWithSpinner(async () =>
            {
                try
                {
                    await Client.PostAsync(new CancelAccountRequest());
                    
                    // The current user is read after cancelling, to choose between ending
                    // impersonation and logging out.
                    var currentUser = await Client.GetAsync<AuthenticatedUserModel>(new GetAuthenticatedUser());
                    if (currentUser.IsImpersonatingCustomer || currentUser.IsImpersonatingUser)
                    {
                        if (currentUser.IsImpersonatingUser)
                        {
                            await Client.PostAsync(new RemoveUserImpersonation());
                        }

                        if (currentUser.IsImpersonatingCustomer)
                        {
                            await Client.PostAsync(new RemoveCustomerImpersonation());
                        }
                    }
                    else
                    {
                        await Client.PostAsync(new Authenticate { provider = "logout" });
                        // Reset is called with render false. The full reload that follows rebuilds
                        // the page in any case.
                        await ((HostAuthenticationStateProvider)AuthenticationStateProvider).Reset(render: false);
                    }

                    // forceLoad true makes the browser load the base URI afresh instead of routing
                    // inside the running app, so all component state is rebuilt.
                    Navigation.NavigateTo(NavigationManager.BaseUri, true);
                }
                catch (WebServiceException ex)
                {
                    await ShowModal<ConfirmModal>(new { UseInBuiltIcon = true, Title = "Error", Message = ex.Message });
                }
            });
        }

        // Ends the trial after confirmation, then reloads details. The reload recomputes
        // _showUpgradeToFullAccount and the licence gate from the new trial state.
        private async Task ConvertToFullSubscription()
        {
            var response =
                await ShowModal<ConfirmModal>(new { UseStandardModal = true, Title = "Convert to Full Subscription",
                    Message = "This will end trial and start full subscription. Continue?" });
            if (response.Data is not true)
            {
                return;
            }

            await ExecuteWithSpinner(async () =>
            {
                try
                {
                    await Client.PostAsync(new ForceEndOfTrialRequest());
                    await LoadBillingDetails();
                }
                catch (WebServiceException ex)
                {
                    await ShowModal<ConfirmModal>(new { UseInBuiltIcon = true, Title = "Error", Message = ex.Message });
                }
            });
        }

        // Posts the invoice id for token verification and shows whatever the service returns as
        // the modal message. The button is offered only to admins, on invoices whose
        // PaymentPlatform is "Apple".
        private async Task Verify(Invoice invoice)
        {
            await ExecuteWithSpinner(async () =>
            {
                try
                {
                    var result = await Client.PostAsync(new VerifyAppleTokenRequest
                    {
                        InvoiceId = invoice.Id
                    });
                    await ShowModal<ConfirmModal>(new { UseInBuiltIcon = true, Title = "Token Verification Result", Message = result });
                }
                catch (WebServiceException ex)
                {
                    await ShowModal<ConfirmModal>(new { UseInBuiltIcon = true, Title = "Error Verifying Token", Message = ex.Message });
                }
            });
        }

        // LiftRestrictions, Cancel, Retry and Refund follow one pattern: post the invoice id as a
        // string, force a fresh invoice list, then reload billing details. The reload matters
        // because flags such as HasOutstandingInvoices decide whether the licence count may
        // change.
        private async Task LiftRestrictions(Invoice invoice)
        {
            await ExecuteWithSpinner(async () =>
            {
                try
                {
                    await Client.PostAsync(new LiftInvoiceRestrictionsRequest {Id = invoice.Id.ToString()});
                    await LoadInvoices(true);
                    await LoadBillingDetails();
                }
                catch (WebServiceException ex)
                {
                    await ShowModal<ConfirmModal>(new { UseInBuiltIcon = true, Title = "Error Lifting Restrictions", Message = ex.Message });
                }
            });
        }

        // Cancelling asks for confirmation because it cannot be undone. Retry and LiftRestrictions
        // post without asking.
        private async Task Cancel(Invoice invoice)
        {
            var response =
                await ShowModal<ConfirmModal>(new { UseStandardModal = true, Title = "Cancel Invoice",
                    Message = "This this will cancel the invoice, operation is not reversible. Continue?" });
            if (response.Data is not true)
            {
                return;
            }

            await ExecuteWithSpinner(async () =>
            {
                try
                {
                    await Client.PostAsync(new CancelInvoiceRequest {Id = invoice.Id.ToString()});
                    await LoadInvoices(true);
                    await LoadBillingDetails();
                }
                catch (WebServiceException ex)
                {
                    await ShowModal<ConfirmModal>(new { UseInBuiltIcon = true, Title = "Error Cancelling Invoice", Message = ex.Message });
                }
            });
        }

        // Charges a single invoice again. The button appears only for Failed invoices on the
        // "Stripe" platform value.
        private async Task Retry(Invoice invoice)
        {
            await ExecuteWithSpinner(async () =>
            {
                try
                {
                    await Client.PostAsync(new ChargeInvoiceRequest {Id = invoice.Id.ToString()});
                    await LoadInvoices(true);
                    await LoadBillingDetails();
                }
                catch (WebServiceException ex)
                {
                    await ShowModal<ConfirmModal>(new { UseInBuiltIcon = true, Title = "Error Charging Invoice", Message = ex.Message });
                }
            });
        }

        // Refunds the invoice in full after confirmation. The button is offered to admins on Paid
        // invoices on the "Stripe" platform value.
        private async Task Refund(Invoice invoice)
        {
            var response =
                await ShowModal<ConfirmModal>(new { UseStandardModal = true, Title = "Refund Invoice",
                    Message = "This this will refund the invoice in full. Continue?" });
            if (response.Data is not true)
            {
                return;
            }

            await ExecuteWithSpinner(async () =>
            {
                try
                {
                    await Client.PostAsync(new RefundInvoiceRequest {Id = invoice.Id.ToString()});
                    await LoadInvoices(true);
                    await LoadBillingDetails();
                }
                catch (WebServiceException ex)
                {
                    await ShowModal<ConfirmModal>(new { UseInBuiltIcon = true, Title = "Error Refunding Invoice", Message = ex.Message });
                }
            });
        }

        private async Task ShowAppStoreReceipt(Invoice invoice)
        {
            await ShowModal<ConfirmModal>(new { UseInBuiltIcon = true, Title = "Work In Progress", Message = "This functionality is coming soon" });
        }

        // Opens the invoice in a report viewer. The viewer receives the cached report id as a
        // string and the parameter string InvoiceId=<id>.
        private async Task DownloadInvoice(Invoice invoice)
        {
            await ExecuteWithSpinner(async () =>
            {
                if (!_invoiceReportId.HasValue)
                {
                    // Only the first download in the dialog makes this request. The value is kept
                    // in _invoiceReportId for later downloads.
                    _invoiceReportId = (await Client.GetAsync(new GetInvoiceReportIdRequest())).AsGuid();
                }

                await ShowModal<ReportViewerModal>(new { ReportId = _invoiceReportId.ToString(), Parameters = $"InvoiceId={invoice.Id}" });
            });
        }

        // Does nothing when the edited count equals the stored one. App Store subscriptions get
        // only an explanatory modal and nothing is posted. Otherwise the method builds a
        // confirmation message. An increase during a trial notes the trial expiry date. An
        // increase outside a trial notes immediate billing, plus a pro-rata charge for annual
        // plans. A decrease gets no note. The count line is always appended.
        private async Task UpdateLicenceCount()
        {
            // A positive difference means licences are being added, a negative one means they are
            // being removed. For example, profile 10 and input 12 give a difference of 2.
            var diffLicences = _userLicences - _billingDetails.BillingProfile.UserLicenses;
            
            if (diffLicences == 0)
            {
                return;
            }

            if (_billingDetails.BillingProfile.IsAppStoreSubscription)
            {
                var response = await Modal.Show<ConfirmModal>(T["UpdateUserLicencesTitle|Update User Licences"].Value,
                    new
                    {
                        UseStandardModal = false,
                        UseInBuiltIcon = true,
                        Title = T["CannotUpdateUserLicencesTitle|Cannot Update User Licences"].Value,
                        Message = T["CannotUpdateUserLicencesMessage|Personal licence is only available for one user. Please upgrade to business licence to change the number of users. Note that after upgrading you will need to cancel your app store subscription to avoid double charging."]
                    }).Result;
                return;
            }

            var message = string.Empty;
            
            if (diffLicences > 0)
            {
                if (_billingDetails.InTrial)
                {
                    // "D" is the long date pattern of the current culture.
                    message = $"You will not be charged until your free trial ends on {_billingDetails.TrialExpiry:D}";
                }
                else
                {
                    message = "Any new licenses will be billed immediately.";
                    if (_billingDetails.BillingProfile.Annual)
                    {
                        message +=
                            " You will also be charged a pro-rata amount now for the additional cost of upgrading your subscription.";
                    }
                }
            }

            // Math.Abs turns a decrease into a positive count. A difference of -3 reads "3 user(s)
            // will be removed", and for a decrease this line is the whole message after two line
            // breaks.
            message += $"\n\n{Math.Abs(diffLicences)} user(s) will be {(diffLicences > 0 ? "added" : "removed")}";
            
            await ExecuteWithSpinner(async () =>
            {
                // The confirmation is shown inside the spinner, and declining it returns before
                // anything is posted or reloaded.
                var response = await Modal.Show<ConfirmModal>(T["UpdateUserLicencesTitle|Update User Licences"].Value,
                    new
                    {
                        Title = T["UpdateUserLicencesTitle|Update User Licences"].Value, 
                        Message = message,
                        UseStandardModal = true,
                        UseInBuiltIcon = false
                    }).Result;

                if (response.Data is not true)
                {
                    return;
                }
                try
                {
                    await Client.PostAsync(new UpdateUserLicencesRequest {UserLicences = _userLicences});
                }
                catch (WebServiceException ex)
                {
                    await ShowModal<ConfirmModal>(new { UseInBuiltIcon = true, Title = "Error", Message = ex.Message });
                }
                // Details are reloaded whether the post succeeded or failed, so after an error
                // _userLicences goes back to the stored count.
                await LoadBillingDetails();
            });
        }

        // Clears earlier validator messages, posts the bound contact request, and lets the
        // validator show field errors from a failed response. Nothing is reloaded on success, so
        // the form keeps the values just sent.
        private async Task UpdateBillingContact()
        {
            _webServiceValidatorUpdateBillingContact.ClearErrors();
            await ExecuteWithSpinner(async () =>
            {
                try
                {
                    await Client.PostAsync(_updateBillingContactRequest);
                }
                catch (WebServiceException ex)
                {
                    _webServiceValidatorUpdateBillingContact.DisplayErrors(ex);
                }
            });
        }

        // Starts payment method setup. Both the success and cancel URLs return to the current page
        // with tab=PaymentMethod, which OnParametersSetAsync reads to open that tab again. The
        // browser is then sent to the redirect URL from the response.
        private async Task UpdatePaymentMethod()
        {
            await ExecuteWithSpinner(async () =>
            {
                try
                {
                    var responseUri = $"{Navigation.Uri}?tab=PaymentMethod";
                    var setupResponse = await Client.PostAsync(new SetupPaymentMethodRequestWeb
                    {
                        SuccessUrl = responseUri,
                        CancelUrl = responseUri
                    });
                    
                    Navigation.NavigateTo(setupResponse.RedirectUrl, false);
                }
                catch (WebServiceException ex)
                {
                    await ShowModal<ConfirmModal>(new { UseInBuiltIcon = true, Title = "Error", Message = ex.Message });
                }
            });
        }

        // Converts the percentage back to a fraction before posting, e.g. 12.5 becomes 0.125. It
        // then reloads details, which rebuilds the request and the percentage from the saved
        // profile.
        private async Task UpdateSubscription()
        {
            _webServiceValidatorSubscription.ClearErrors();
            await ExecuteWithSpinner(async () =>
            {
                try
                {
                    _updateSubscriptionRequest.Discount = _discount / 100m;
                    await Client.PostAsync(_updateSubscriptionRequest);
                    await LoadBillingDetails();
                }
                catch (WebServiceException ex)
                {
                    _webServiceValidatorSubscription.DisplayErrors(ex);
                }
            });
        }

        // Loads data only on the first render; later parameter updates return right after the base
        // call. The edit context and tab selection are set only when billing details exist.
        // _render is set last, so the no-billing heading waits until the load has finished.
        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();
            
            if (!isFirstRender)
            {
                return;
            }
            
            await ExecuteWithSpinner(async () =>
            {
                _isAdmin = AuthenticationState.User.IsInRole(RoleNames.GodMode);
                await LoadBillingDetails();
                
                if (_billingDetails != null)
                {
                    _editContext = new EditContext(_updateBillingContactRequest);
                    // The query string match ignores case, so tab=paymentmethod also opens the
                    // payment tab.
                    if (NavigationManager.TryGetQueryString<string>("tab", out var tab) &&
                        "PaymentMethod".Equals(tab, StringComparison.InvariantCultureIgnoreCase))
                    {
                        _selectPaymentMethodTab = true;
                    }
                }
                _render = true;
            });
        }

        // Fetches billing details and derives every field the tabs read from them. A null result
        // stops here and leaves the other fields as they were; BuildRenderTree treats that as
        // billing not enabled.
        private async Task LoadBillingDetails()
        {
            _billingDetails = await Client.GetAsync(new GetBillingDetailsRequestWeb());

            if (_billingDetails == null)
            {
                return;
            }

            _warnDoubleCharge = !_billingDetails.BillingProfile.IsAppStoreSubscription &&
                                _billingDetails.HasIapInvoices &&
                                !_billingDetails.InTrial;
            _userLicences = _billingDetails.BillingProfile.UserLicenses;
            _paymentMethodList = _billingDetails.BillingProfile.GetPaymentMethods();
            // An empty payment method list counts as not set up. RenderPaymentMethodTab shows only
            // the first entry when there are any.
            _paymentMethodSetUp = _paymentMethodList.Count > 0;
            _region = _billingDetails.BillingProfile.Currency.TryGetRegionInfo();
            // The culture is built from the region's name and is used for invoice date and amount
            // formatting.
            _culture = new CultureInfo(_region.Name);
            // The upgrade button shows during a trial when no payment method exists or the trial
            // has not yet expired. A trial that has a payment method and has passed its expiry
            // hides it.
            _showUpgradeToFullAccount = _billingDetails.InTrial &&
                                        (!_paymentMethodSetUp || _billingDetails.TrialExpiry > DateTime.Now);
            // The stored discount is a fraction and is multiplied by 100 for the percentage input,
            // so 0.2 shows as 20.
            _discount = _billingDetails.BillingProfile.Discount * 100m;
            
            // Discount is copied here as the stored fraction. UpdateSubscription overwrites it
            // from _discount just before posting.
            _updateSubscriptionRequest = new UpdateSubscriptionRequest
            {
                IsAnnual = _billingDetails.BillingProfile.Annual,
                UserPrice = _billingDetails.BillingProfile.UserPrice,
                UserPriceAnnual = _billingDetails.BillingProfile.UserPriceAnnual,
                UserType = _billingDetails.BillingProfile.UserType,
                UserTypeAnnual = _billingDetails.BillingProfile.UserTypeAnnual,
                Discount = _billingDetails.BillingProfile.Discount,
                FreeUserLicences = _billingDetails.BillingProfile.FreeUserLicenses
            };
            
            // Address fields come from the customer record; email and name come from the billing
            // details.
            _updateBillingContactRequest = new UpdateBillingContactRequest
            {
                Address1 = _billingDetails.Customer.Address1,
                Address2 = _billingDetails.Customer.Address2,
                Address3 = _billingDetails.Customer.Address3,
                County = _billingDetails.Customer.County,
                PostCode = _billingDetails.Customer.PostCode,
                Telephone = _billingDetails.Customer.Telephone,
                Town = _billingDetails.Customer.Town,
                Email = _billingDetails.BillingEmail,
                Name = _billingDetails.BillingName
            };

            // The checks run in order and the first match wins: a pending licence total, then
            // outstanding invoices, then a trial whose expiry is before today. For example, a
            // profile with both a pending total and outstanding invoices shows the pending
            // message. When change is allowed, the message keeps its old text but is not shown.
            if (_billingDetails.BillingProfile.PendingTotalUserLicences != null)
            {
                _allowLicenceChange = false;
                _licenceUpdateMessage = $"You have asked to increase the number of user licences to {_billingDetails.BillingProfile.PendingTotalUserLicences.Value}, this will come to effect once all outstanding invoices are paid";
            }
            else if (_billingDetails.HasOutstandingInvoices)
            {
                _allowLicenceChange = false;
                _licenceUpdateMessage = $"Licence updates are not allowed before all outstanding invoices are paid";
            }
            else if (_billingDetails.InTrial && _billingDetails.TrialExpiry < DateTime.Today)
            {
                _allowLicenceChange = false;
                _licenceUpdateMessage = $"Licence updates are not allowed until subscription purchase is complete";
            }
            else
            {
                _allowLicenceChange = true;
            }
        }

        // The root div holds the Block component, captured into the inherited Block property. It
        // is followed by either the tabbed form or, once loading has finished without details, the
        // no-billing heading. While loading, neither appears.
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");

            builder.OpenComponent<Block>(1);
            builder.AddAttribute(2, "ShowOnLoad", false);
            builder.AddComponentReferenceCapture(3, block => Block = (Block)block);
            builder.CloseComponent();

            if (_billingDetails != null)
            {
                builder.OpenComponent<EditForm>(4);
                builder.AddAttribute(5, "EditContext", _editContext);
                // The form's child content ignores its EditContext argument and renders the tab
                // container.
                builder.AddAttribute(6, "ChildContent", (RenderFragment<EditContext>)(context => RenderTabContainer));
                builder.CloseComponent();
            }
            else if (_render)
            {
                builder.OpenElement(7, "h2");
                builder.AddContent(8, T["NoBillingLabel|Billing in not enabled"].Value);
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        private void RenderTabContainer(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TabContainer>(0);
            builder.AddAttribute(1, "Tabs", (RenderFragment)RenderTabs);
            builder.CloseComponent();
        }

        // Tabs appear in this order: Subscription, admin-only Pricing, Payment Method, Billing
        // Contact, Invoices, admin-only Email Templates. Each tab has fixed sequence numbers, so
        // diffing stays stable whether or not the admin tabs are present.
        private void RenderTabs(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Tab>(0);
            builder.AddAttribute(1, "Title", T["SubscriptionTabTitle|Subscription"].Value);
            builder.AddAttribute(2, "Icon", "far fa-repeat");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)RenderSubscriptionTab);
            builder.CloseComponent();

            if (_isAdmin)
            {
                builder.OpenComponent<Tab>(4);
                builder.AddAttribute(5, "Title", T["PricingTabTitle|Pricing (Admin)"].Value);
                builder.AddAttribute(6, "Icon", "far fa-pound-sign");
                builder.AddAttribute(7, "ChildContent", (RenderFragment)RenderPricingTab);
                builder.CloseComponent();
            }

            builder.OpenComponent<Tab>(8);
            builder.AddAttribute(9, "Title", T["PaymentMethodTabTitle|Payment Method"].Value);
            builder.AddAttribute(10, "Icon", "far fa-credit-card-front");
            builder.AddAttribute(11, "Active", _selectPaymentMethodTab);
            builder.AddAttribute(12, "ChildContent", (RenderFragment)RenderPaymentMethodTab);
            builder.CloseComponent();

            builder.OpenComponent<Tab>(13);
            builder.AddAttribute(14, "Title", T["BillingContactTabTitle|Billing Contact"].Value);
            builder.AddAttribute(15, "Icon", "far fa-address-card");
            builder.AddAttribute(16, "ChildContent", (RenderFragment)RenderBillingContactTab);
            builder.CloseComponent();

            builder.OpenComponent<Tab>(17);
            builder.AddAttribute(18, "Title", T["InvoicesTabTitle|Invoices"].Value);
            builder.AddAttribute(19, "Icon", "far fa-file-invoice-dollar");
            // Selecting Invoices loads the list only when it is not cached.
            builder.AddAttribute(20, "OnTabSelected", EventCallback.Factory.Create(this, () => LoadInvoices(false)));
            builder.AddAttribute(21, "ChildContent", (RenderFragment)RenderInvoicesTab);
            builder.CloseComponent();

            if (_isAdmin)
            {
                builder.OpenComponent<Tab>(22);
                builder.AddAttribute(23, "Title", T["EmailTemplatesTabTitle|Email Templates"].Value);
                builder.AddAttribute(24, "Icon", "far fa-envelope");
                // Selecting Email Templates always refetches, which replaces any unsaved edits.
                builder.AddAttribute(25, "OnTabSelected", EventCallback.Factory.Create(this, () => LoadEmailTemplates()));
                builder.AddAttribute(26, "ChildContent", (RenderFragment)RenderEmailTemplatesTab);
                builder.CloseComponent();
            }
        }

        // Shows the current price, quantity, licence type and total. Below that comes either the
        // blocked message or the licence input with its update button, then the double-charge
        // warning and the account buttons. Admins also get the charge, generate and turn-off
        // buttons.
        private void RenderSubscriptionTab(RenderTreeBuilder builder)
        {
            var profile = _billingDetails.BillingProfile;

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "form-group");

            RenderParagraphRow(builder, 2, "h4", T["SubscriptionChangeLabel|Change the number of user licences required for your team"].Value);
            RenderParagraphRow(builder, 3, null, _billingDetails.GetBillingPeriodDetails());

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "row");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "col-md-12");
            builder.OpenElement(8, "p");
            builder.AddContent(9, "Price: ");
            builder.AddContent(10, profile.GetPriceInfo());
            builder.CloseElement();
            builder.OpenElement(11, "p");
            builder.AddContent(12, "Quantity: ");
            builder.AddContent(13, profile.GetQuantityInfo());
            builder.CloseElement();
            builder.OpenElement(14, "p");
            builder.AddContent(15, "Licence type: ");
            // The licence type follows the billing period: the annual type for annual profiles,
            // otherwise the monthly one.
            builder.AddContent(16, profile.Annual ? profile.UserTypeAnnual : profile.UserType);
            builder.CloseElement();
            builder.OpenElement(17, "p");
            builder.AddContent(18, profile.GetTotalPriceInfo());
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            if (!_allowLicenceChange)
            {
                RenderParagraphRow(builder, 19, null, _licenceUpdateMessage);
            }
            else
            {
                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "class", "row");
                builder.OpenElement(22, "div");
                builder.AddAttribute(23, "class", "col-md-2");
                // The browser limits the input to 1 through 10000. The value is sent only when the
                // update button is pressed.
                RenderNumberInput(builder, 24, "form-control ml-1", "1", "10000", _userLicences,
                    value => _userLicences = value, () => _userLicences);
                builder.CloseElement();
                builder.OpenElement(25, "div");
                builder.AddAttribute(26, "class", "col-md-10");
                builder.OpenElement(27, "button");
                builder.AddAttribute(28, "type", "button");
                builder.AddAttribute(29, "class", "btn btn-primary text-white");
                builder.AddAttribute(30, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, UpdateLicenceCount));
                builder.AddAttribute(31, "disabled", !_allowLicenceChange);
                builder.AddContent(32, T["UpdateLicensesButtonLabel|Update your licenses"].Value);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            if (_warnDoubleCharge)
            {
                builder.AddMarkupContent(33,
                    "<div class=\"row\"><div class=\"col-md-12\"><p><span style=\"color: darkgoldenrod\">" +
                    "To avoid possible double charge please make sure you cancel your App Store subscription in your device settings." +
                    "</span></p></div></div>");
            }

            builder.AddMarkupContent(34, "<hr>");

            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "row");
            builder.OpenElement(37, "div");
            builder.AddAttribute(38, "class", "col-md-6 text-left");
            if (_showUpgradeToFullAccount)
            {
                RenderButton(builder, 39, "btn btn-success text-white", ConvertToFullSubscription,
                    T["ConvertToFullSubscriptionButtonLabel|Convert to full subscription"].Value);
                builder.AddMarkupContent(40, " &nbsp; ");
            }
            RenderButton(builder, 41, "btn btn-warning text-white", CancelAccount,
                T["CancelAccountButtonLabel|Cancel your account"].Value);
            builder.CloseElement();

            builder.OpenElement(42, "div");
            builder.AddAttribute(43, "class", "col-md-6 text-right");
            if (_isAdmin)
            {
                RenderButton(builder, 44, "btn btn-success text-white", Charge, "Charge Outstanding Invoices");
                builder.AddMarkupContent(45, " &nbsp; ");
                RenderButton(builder, 46, "btn btn-success text-white", GenerateInvoices, "Generate Invoices");
                builder.AddMarkupContent(47, " &nbsp; ");
                RenderButton(builder, 48, "btn btn-warning text-white", TurnOffBilling, "Turn Off Billing");
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        // Lets admins edit the next period's terms: annual or monthly billing, per-user prices and
        // types, discount percentage and free users. All are bound to _updateSubscriptionRequest
        // or _discount until Update Subscription posts them.
        private void RenderPricingTab(RenderTreeBuilder builder)
        {
            // The next period starts the day after the current one ends. For example, an end on
            // the 30th of a 30-day month gives the 1st of the following month, formatted with day,
            // full month name and four-digit year.
            var nextPeriodStart = _billingDetails.CurrentBillingPeriodEnd.AddDays(1).ToString("dd MMMM yyyy");

            RenderParagraphRow(builder, 0, "h4", T["PriceAndLicenceTypeTabHeader|Price and License Type"].Value);
            builder.AddMarkupContent(1, "<br>");
            RenderParagraphRow(builder, 2, "h5",
                $"Applied from next billing period starting on {nextPeriodStart}\u00A0[current: {(_billingDetails.CurrentBillingAnnual ? "annual" : "monthly")}]:");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "row");
            builder.AddMarkupContent(5, "<div class=\"col-md-3\"><p>Subscription:</p></div>");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "col-md-9");
            // The option values are the strings true and false, bound to IsAnnual. The labels say
            // Keep for the current period type and Switch to for the other.
            builder.OpenComponent<InputSelect2<bool>>(8);
            builder.AddAttribute(9, "class", "form-control");
            builder.AddAttribute(10, "Value", _updateSubscriptionRequest.IsAnnual);
            builder.AddAttribute(11, "ValueChanged",
                EventCallback.Factory.Create<bool>(this, value => _updateSubscriptionRequest.IsAnnual = value));
            builder.AddAttribute(12, "ValueExpression", (Expression<Func<bool>>)(() => _updateSubscriptionRequest.IsAnnual));
            builder.AddAttribute(13, "ChildContent", (RenderFragment)(options =>
            {
                options.OpenElement(0, "option");
                options.AddAttribute(1, "value", "true");
                options.AddContent(2, (_billingDetails.CurrentBillingAnnual ? "Keep " : "Switch to ") + "Annual");
                options.CloseElement();
                options.OpenElement(3, "option");
                options.AddAttribute(4, "value", "false");
                options.AddContent(5, (_billingDetails.CurrentBillingAnnual ? "Switch to " : "Keep ") + "Monthly");
                options.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(14, "<hr>");
            RenderParagraphRow(builder, 15, "h5",
                $"Applied from next billing period starting on {nextPeriodStart} and for any additional invoices for current period " +
                $"{_billingDetails.CurrentBillingPeriodStart:dd MMMM yyyy} - {_billingDetails.CurrentBillingPeriodEnd:dd MMMM yyyy}:");

            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "row");
            RenderNumberField(builder, 18, "col-md-3", "Monthly User Price:", "0", "999999",
                _updateSubscriptionRequest.UserPrice,
                value => _updateSubscriptionRequest.UserPrice = value,
                () => _updateSubscriptionRequest.UserPrice);
            RenderTextField(builder, 19, "col-md-9", "Monthly User Type:",
                _updateSubscriptionRequest.UserType,
                value => _updateSubscriptionRequest.UserType = value,
                () => _updateSubscriptionRequest.UserType);
            builder.CloseElement();

            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "row");
            RenderNumberField(builder, 22, "col-md-3", "Annual User Price:", "0", "999999",
                _updateSubscriptionRequest.UserPriceAnnual,
                value => _updateSubscriptionRequest.UserPriceAnnual = value,
                () => _updateSubscriptionRequest.UserPriceAnnual);
            RenderTextField(builder, 23, "col-md-9", "Annual User Type:",
                _updateSubscriptionRequest.UserTypeAnnual,
                value => _updateSubscriptionRequest.UserTypeAnnual = value,
                () => _updateSubscriptionRequest.UserTypeAnnual);
            builder.CloseElement();

            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "row");
            // Discount is entered as 0 to 100 percent into _discount, not into the request, and is
            // converted only when saving.
            RenderNumberField(builder, 26, "col-md-3", "Discount (%):", "0", "100",
                _discount,
                value => _discount = value,
                () => _discount);
            RenderNumberField(builder, 27, "col-md-2", "Free Users:", "0", "10000",
                _updateSubscriptionRequest.FreeUserLicences,
                value => _updateSubscriptionRequest.FreeUserLicences = value,
                () => _updateSubscriptionRequest.FreeUserLicences);
            builder.CloseElement();

            builder.OpenElement(28, "div");
            builder.AddAttribute(29, "class", "row");
            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "col-md-12");
            builder.AddMarkupContent(32, "<br>");
            RenderButton(builder, 33, "btn btn-primary text-white", UpdateSubscription,
                T["UpdateSubscriptionButtonLabel|Update Subscription"].Value);
            if (_billingDetails.BillingProfile.IsAppStoreSubscription)
            {
                builder.AddMarkupContent(34,
                    "<span style=\"color: red; margin-left: 10px\">Customer is on App Store subscription. " +
                    "Changes to user licence will not apply unless customer cancels App Store subscription.</span>");
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "row");
            builder.OpenElement(37, "div");
            builder.AddAttribute(38, "class", "col-md-12");
            // The validator is captured into _webServiceValidatorSubscription each time this tab
            // renders.
            builder.OpenComponent<WebServiceValidator>(39);
            builder.AddComponentReferenceCapture(40, validator => _webServiceValidatorSubscription = (WebServiceValidator)validator);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        // Shows the first payment method as a card picture, or a heading when none is set up. The
        // button label switches between set up and update, but both run the same setup flow.
        private void RenderPaymentMethodTab(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");
            if (!_paymentMethodSetUp)
            {
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "col-md-12");
                builder.OpenElement(4, "p");
                builder.AddAttribute(5, "class", "h4");
                builder.AddContent(6, T["NoPaymentMethodSetUpLabel|No payment method set up"].Value);
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                RenderCreditCard(builder, 7, _paymentMethodList[0]);
            }
            builder.CloseElement();

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "row");
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "col-md-3");
            RenderButton(builder, 12, "btn btn-primary text-white", UpdatePaymentMethod,
                _paymentMethodSetUp
                    ? T["UpdatePaymentMethodButtonLabel|Update Payment Method"].Value
                    : T["SetUpPaymentMethodButtonLabel|Set Up Payment Method"].Value);
            builder.CloseElement();
            builder.CloseElement();
        }

        // Draws the card front as SVG inside a region at the given sequence, so its own numbers
        // start at zero. Only the card number, name and expiry are taken from the payment method.
        private static void RenderCreditCard(RenderTreeBuilder builder, int sequence, PaymentMethod paymentMethod)
        {
            builder.OpenRegion(sequence);

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "creditcard col-md-12");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "front");

            builder.OpenElement(4, "svg");
            builder.AddAttribute(5, "version", "1.1");
            builder.AddAttribute(6, "id", "cardfront");
            builder.AddAttribute(7, "xmlns", "http://www.w3.org/2000/svg");
            builder.AddAttribute(8, "xmlns:xlink", "http://www.w3.org/1999/xlink");
            builder.AddAttribute(9, "x", "0px");
            builder.AddAttribute(10, "y", "0px");
            builder.AddAttribute(11, "viewBox", "0 0 750 471");
            builder.AddAttribute(12, "style", "enable-background:new 0 0 750 471;");
            builder.AddAttribute(13, "xml:space", "preserve");

            builder.OpenElement(14, "g");
            builder.AddAttribute(15, "id", "Front");
            builder.AddMarkupContent(16, CardBackgroundMarkup);

            builder.OpenElement(17, "text");
            builder.AddAttribute(18, "transform", "matrix(1 0 0 1 60.106 295.0121)");
            builder.AddAttribute(19, "id", "svgnumber");
            builder.AddAttribute(20, "class", "st2 st3 st4");
            builder.AddContent(21, paymentMethod.CardNumber);
            builder.CloseElement();

            builder.OpenElement(22, "text");
            builder.AddAttribute(23, "transform", "matrix(1 0 0 1 54.1064 428.1723)");
            builder.AddAttribute(24, "id", "svgname");
            builder.AddAttribute(25, "class", "st2 st5 st6");
            builder.AddContent(26, paymentMethod.Name);
            builder.CloseElement();

            builder.AddMarkupContent(27, CardLabelsMarkup);

            builder.OpenElement(28, "g");
            builder.OpenElement(29, "text");
            builder.AddAttribute(30, "transform", "matrix(1 0 0 1 574.4219 433.8095)");
            builder.AddAttribute(31, "id", "svgexpire");
            builder.AddAttribute(32, "class", "st2 st5 st9");
            builder.AddContent(33, paymentMethod.ExpMonth);
            builder.AddContent(34, "/");
            // The expiry is the month, a slash and the year minus 2000, e.g. month 12 and year
            // 2027 render as 12/27.
            builder.AddContent(35, paymentMethod.ExpYear - 2000);
            builder.CloseElement();
            builder.AddMarkupContent(36, ValidThruMarkup);
            builder.CloseElement();

            builder.AddMarkupContent(37, ChipMarkup);
            builder.CloseElement();

            builder.AddMarkupContent(38, "<g id=\"Back\"></g>");
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            builder.CloseRegion();
        }

        // Contact form whose text inputs are bound to the _updateBillingContactRequest fields. The
        // validator reference and a ValidationSummary for the shared edit context sit beside the
        // update button.
        private void RenderBillingContactTab(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "form-group");

            RenderParagraphRow(builder, 2, "h4", T["BillingContactTabTitle|Billing Contact"].Value);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "row");
            RenderTextField(builder, 5, "col-md-6", "Email Address for billing enquiries:",
                _updateBillingContactRequest.Email,
                value => _updateBillingContactRequest.Email = value,
                () => _updateBillingContactRequest.Email);
            RenderTextField(builder, 6, "col-md-6", "Contact Name for billing enquiries:",
                _updateBillingContactRequest.Name,
                value => _updateBillingContactRequest.Name = value,
                () => _updateBillingContactRequest.Name);
            builder.CloseElement();

            builder.AddMarkupContent(7, "<div class=\"row\"><div class=\"col-md-12\"><p class=\"h5\">Billing Address</p></div></div>");

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "row");
            RenderTextField(builder, 10, "col-md-6", "Address Line 1:",
                _updateBillingContactRequest.Address1,
                value => _updateBillingContactRequest.Address1 = value,
                () => _updateBillingContactRequest.Address1);
            RenderTextField(builder, 11, "col-md-6", "Address Line 2:",
                _updateBillingContactRequest.Address2,
                value => _updateBillingContactRequest.Address2 = value,
                () => _updateBillingContactRequest.Address2);
            builder.CloseElement();

            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "row");
            RenderTextField(builder, 14, "col-md-6", "Address Line 3:",
                _updateBillingContactRequest.Address3,
                value => _updateBillingContactRequest.Address3 = value,
                () => _updateBillingContactRequest.Address3);
            RenderTextField(builder, 15, "col-md-6", "Town:",
                _updateBillingContactRequest.Town,
                value => _updateBillingContactRequest.Town = value,
                () => _updateBillingContactRequest.Town);
            builder.CloseElement();

            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "row");
            RenderTextField(builder, 18, "col-md-6", "County:",
                _updateBillingContactRequest.County,
                value => _updateBillingContactRequest.County = value,
                () => _updateBillingContactRequest.County);
            RenderTextField(builder, 19, "col-md-6", "Post Code:",
                _updateBillingContactRequest.PostCode,
                value => _updateBillingContactRequest.PostCode = value,
                () => _updateBillingContactRequest.PostCode);
            builder.CloseElement();

            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "row");
            RenderTextField(builder, 22, "col-md-6", "Telephone:",
                _updateBillingContactRequest.Telephone,
                value => _updateBillingContactRequest.Telephone = value,
                () => _updateBillingContactRequest.Telephone);
            builder.CloseElement();

            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "row");
            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "col-md-3");
            builder.AddMarkupContent(27, "<br>");
            RenderButton(builder, 28, "btn btn-primary text-white", UpdateBillingContact,
                T["UpdateBillingContactButtonLabel|Update Contact Details"].Value);
            builder.CloseElement();
            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "col-md-9");
            builder.AddMarkupContent(31, "<br>");
            builder.OpenComponent<WebServiceValidator>(32);
            builder.AddComponentReferenceCapture(33, validator => _webServiceValidatorUpdateBillingContact = (WebServiceValidator)validator);
            builder.CloseComponent();
            builder.OpenComponent<ValidationSummary>(34);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        // Shows a Block while the list is null. Otherwise each invoice row shows reference, date,
        // total with currency and status. Action buttons follow, chosen by platform, status and
        // admin rights, and admins also get a one-line comments column.
        private void RenderInvoicesTab(RenderTreeBuilder builder)
        {
            if (_invoices == null)
            {
                builder.OpenComponent<Block>(0);
                builder.CloseComponent();
                return;
            }

            foreach (var invoice in _invoices)
            {
                // A missing PaymentPlatform counts as "Stripe", so such invoices get the download
                // and retry buttons.
                var isStripe = (invoice.PaymentPlatform ?? "Stripe") == "Stripe";

                // Sequence numbers repeat for each invoice, since every row opens and closes the
                // same structure.
                builder.OpenElement(1, "div");
                builder.AddAttribute(2, "class", "row");
                builder.AddAttribute(3, "style", "margin-left: 0px;");

                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "col-md-1");
                builder.OpenElement(6, "span");
                builder.AddAttribute(7, "class", "align-middle");
                builder.AddContent(8, invoice.Reference);
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(9, "div");
                builder.AddAttribute(10, "class", "col-md-1");
                builder.OpenElement(11, "p");
                // The date uses the billing culture's short date pattern.
                builder.AddContent(12, invoice.DatedOn.ToString("d", _culture));
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "class", "col-md-1");
                builder.OpenElement(15, "p");
                // The total uses a grouped two-decimal pattern with the billing culture's
                // separators, e.g. 1234.5 gives 1,234.50 under an English culture.
                builder.AddContent(16, invoice.TotalValue.ToString("##,##0.00", _culture));
                builder.AddContent(17, " ");
                builder.AddContent(18, invoice.Currency);
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(19, "div");
                builder.AddAttribute(20, "class", "col-md-1");
                builder.OpenElement(21, "p");
                builder.AddContent(22, invoice.Status);
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(23, "div");
                builder.AddAttribute(24, "class", "col-md-2");
                // Invoices on the "Stripe" platform value get Download. For other platforms, only
                // admins get the receipt button; non-admins see no first button.
                if (isStripe)
                {
                    RenderIconButton(builder, 25, T["Global_Download|Download"].Value,
                        () => DownloadInvoice(invoice), "far fa-download text-primary");
                }
                else if (_isAdmin)
                {
                    RenderIconButton(builder, 26, "Show App Store Receipt",
                        () => ShowAppStoreReceipt(invoice), "far fa-receipt text-primary");
                }

                if (_isAdmin && invoice.Status == "Paid" && isStripe)
                {
                    RenderIconButton(builder, 27, T["RefundMenuItem|Refund Invoice"].Value,
                        () => Refund(invoice), "far fa-undo text-danger");
                }

                if (invoice.Status == "Failed" && isStripe)
                {
                    RenderIconButton(builder, 28, T["RetryChargeMenuItem|Retry Charging Invoice"].Value,
                        () => Retry(invoice), "far fa-repeat text-success");
                }

                if (_isAdmin && CancellableInvoiceStatuses.Contains(invoice.Status))
                {
                    RenderIconButton(builder, 29, T["CancelInvoiceMenuItem|Cancel Invoice"].Value,
                        () => Cancel(invoice), "far fa-ban text-danger");
                }

                // A null HasRestriction counts as false.
                if (_isAdmin && invoice.HasRestriction.GetValueOrDefault())
                {
                    RenderIconButton(builder, 30, "Lift Restrictions imposed by non-payment of this invoice",
                        () => LiftRestrictions(invoice), "far fa-unlock text-success");
                }

                if (_isAdmin && invoice.PaymentPlatform == "Apple")
                {
                    RenderIconButton(builder, 31, "Verify Apple App Store Receipt",
                        () => Verify(invoice), "far fa-certificate text-primary");
                }

                if (_showDebugButtons && _isAdmin && invoice.Status == "Draft")
                {
                    RenderIconButton(builder, 32, "Mark as Paid (Test Build Only)",
                        () => MarkAsPaid(invoice), "far fa-money-bill text-success");
                }
                builder.CloseElement();

                if (_isAdmin)
                {
                    builder.OpenElement(33, "div");
                    builder.AddAttribute(34, "class", "col-md-6");
                    builder.OpenElement(35, "p");
                    builder.AddAttribute(36, "style", "height: 20px; overflow: hidden; font-family: monospace; font-size: smaller");
                    builder.AddAttribute(37, "title", invoice.Comments);
                    builder.AddContent(38, invoice.Comments?.Replace(Environment.NewLine, " ... "));
                    builder.CloseElement();
                    builder.CloseElement();
                }

                builder.CloseElement();
            }
        }

        // Shows a refresh hint while templates are null, otherwise one vertical tab per template
        // key with its editor.
        private void RenderEmailTemplatesTab(RenderTreeBuilder builder)
        {
            if (_billingEmailTemplates == null)
            {
                builder.AddMarkupContent(0, "<p> Click tab to refresh ...</p>");
                return;
            }

            builder.OpenComponent<VerticalTabContainer>(1);
            builder.AddAttribute(2, "Tabs", (RenderFragment)(tabs =>
            {
                foreach (var template in _billingEmailTemplates)
                {
                    tabs.OpenComponent<VerticalTab>(0);
                    tabs.AddAttribute(1, "Title", template.Key);
                    tabs.AddAttribute(2, "ChildContent", (RenderFragment)(content => RenderEmailTemplate(content, template)));
                    tabs.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }

        // Editor for one template. The subject and HTML body inputs write into template.Value, and
        // both buttons pass template.Key to ResetEmailTemplate or UpdateEmailTemplate.
        private void RenderEmailTemplate(RenderTreeBuilder builder, KeyValuePair<string, EmailTemplate> template)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-md-12");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "form-group");
            builder.OpenElement(6, "label");
            builder.AddContent(7, T["SubjectLabel|Subject"].Value);
            builder.AddContent(8, ":");
            builder.CloseElement();
            builder.OpenComponent<InputText>(9);
            builder.AddAttribute(10, "type", "text");
            builder.AddAttribute(11, "class", "form-control");
            builder.AddAttribute(12, "required", true);
            builder.AddAttribute(13, "Value", template.Value.Subject);
            builder.AddAttribute(14, "ValueChanged", EventCallback.Factory.Create<string>(this, value => template.Value.Subject = value));
            builder.AddAttribute(15, "ValueExpression", (Expression<Func<string>>)(() => template.Value.Subject));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "row");
            builder.AddAttribute(18, "style", "height: 500px;");
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "col-md-12");
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "form-group");
            builder.OpenComponent<InputHtml>(23);
            builder.AddAttribute(24, "data-height-class", "row");
            builder.AddAttribute(25, "data-height-adjustment", "20");
            builder.AddAttribute(26, "Value", template.Value.Body);
            builder.AddAttribute(27, "ValueChanged", EventCallback.Factory.Create<string>(this, value => template.Value.Body = value));
            builder.AddAttribute(28, "ValueExpression", (Expression<Func<string>>)(() => template.Value.Body));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "row text-right");
            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "col-md-12");
            RenderButton(builder, 33, "btn btn-warning text-white", () => ResetEmailTemplate(template.Key), "Reset To Default");
            builder.AddMarkupContent(34, " &nbsp; ");
            RenderButton(builder, 35, "btn btn-primary text-white", () => UpdateEmailTemplate(template.Key), "Update");
            builder.CloseElement();
            builder.CloseElement();
        }

        // Wraps content in a full-width row paragraph inside a region, so callers pass a single
        // sequence number. A null paragraphClass leaves the class attribute off.
        private static void RenderParagraphRow(RenderTreeBuilder builder, int sequence, string paragraphClass, object content)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-md-12");
            builder.OpenElement(4, "p");
            if (paragraphClass != null)
            {
                builder.AddAttribute(5, "class", paragraphClass);
            }
            builder.AddContent(6, content);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        // Builds a column with a label paragraph above an input fragment. The text and number
        // field helpers pass their inputs through here.
        private static void RenderField(RenderTreeBuilder builder, int sequence, string columnClass, string label, RenderFragment input)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", columnClass);
            builder.OpenElement(2, "p");
            builder.AddContent(3, label);
            builder.CloseElement();
            builder.AddContent(4, input);
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void RenderTextField(RenderTreeBuilder builder, int sequence, string columnClass, string label,
            string value, Action<string> setValue, Expression<Func<string>> valueExpression)
        {
            RenderField(builder, sequence, columnClass, label,
                input => RenderTextInput(input, 0, value, setValue, valueExpression));
        }

        // Generic, so one helper serves any numeric type that InputNumber accepts. The min and max
        // strings go straight onto the input.
        private void RenderNumberField<TValue>(RenderTreeBuilder builder, int sequence, string columnClass, string label,
            string min, string max, TValue value, Action<TValue> setValue, Expression<Func<TValue>> valueExpression)
        {
            RenderField(builder, sequence, columnClass, label,
                input => RenderNumberInput(input, 0, "form-control", min, max, value, setValue, valueExpression));
        }

        private void RenderTextInput(RenderTreeBuilder builder, int sequence, string value,
            Action<string> setValue, Expression<Func<string>> valueExpression)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<InputText>(0);
            builder.AddAttribute(1, "class", "form-control");
            builder.AddAttribute(2, "Value", value);
            builder.AddAttribute(3, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.AddAttribute(4, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        // ValueExpression lets the input find its field in the surrounding edit context. min and
        // max are plain attributes enforced by the browser.
        private void RenderNumberInput<TValue>(RenderTreeBuilder builder, int sequence, string cssClass, string min, string max,
            TValue value, Action<TValue> setValue, Expression<Func<TValue>> valueExpression)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<InputNumber<TValue>>(0);
            builder.AddAttribute(1, "class", cssClass);
            builder.AddAttribute(2, "min", min);
            builder.AddAttribute(3, "max", max);
            builder.AddAttribute(4, "Value", value);
            builder.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<TValue>(this, setValue));
            builder.AddAttribute(6, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        // The click runs onClick through an EventCallback bound to this component, so the
        // component re-renders after the task completes.
        private void RenderButton(RenderTreeBuilder builder, int sequence, string cssClass, Func<Task> onClick, string label)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "type", "button");
            builder.AddAttribute(2, "class", cssClass);
            builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.AddContent(4, label);
            builder.CloseElement();
            builder.CloseRegion();
        }

        // Icon-only button that uses title as its hover text. iconClass is inserted into an <i>
        // element as raw markup.
        private void RenderIconButton(RenderTreeBuilder builder, int sequence, string title, Func<Task> onClick, string iconClass)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "type", "button");
            builder.AddAttribute(2, "class", IconButtonClass);
            builder.AddAttribute(3, "title", title);
            builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.AddMarkupContent(5, $"<i class=\"{iconClass}\"></i>");
            builder.CloseElement();
            builder.CloseRegion();
        }
    }
}
