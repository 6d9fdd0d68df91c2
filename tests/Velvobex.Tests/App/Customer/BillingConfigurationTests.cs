/*
 * Edits one row on the Billing Configuration page through its dialog and checks the change on the
 * screen and on the server. CascadingServices is rendered first so the Modal host exists to hold
 * the dialog and the root exists to hold the drop-down lists. The test clicks the Harbour Lane
 * row, fills a text field, picks a contact and a project through the two select2 lists, adds notes
 * and submits. It then checks that the list shows the edit and that the server still holds two
 * rows.
 */
using Bunit;
using Velvobex.Portal.Blazor.Components.Billing;
using Velvobex.Portal.Blazor.Modals.Billing;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.RootComponent;
using Velvobex.Portal.ServiceModel.Domain.Billing.Queries;

namespace Velvobex.Tests.App.Customer;

/// <summary>The Billing Configuration page (/BillingConfiguration): its list and the dialog that edits a row, its contact and project picked there.</summary>
public class BillingConfigurationTests : AppContext
{
    [Fact]
    public async Task An_edited_row_is_saved_in_place_and_shown_in_the_list_beside_a_row_without_start_date()
    {
        await SignIn("admin@velvobex.test", "admin");
        // Any call to the bounds script returns an empty rectangle, because opening a select2 list
        // measures the select.
        JSInterop.Setup<BoundingClientRect>("window.VelvobexComponent.GetBounds", _ => true).SetResult(new BoundingClientRect());
        var root = Render<CascadingServices>();
        // The dialog renders inside this Modal, so dialog lookups go through host and not through
        // page.
        var host = root.FindComponent<Modal>();
        var page = Render<BillingConfigurationComponent>();
        page.WaitForAssertion(() => Assert.Contains("Greyfield", page.Markup));

        // The click runs through InvokeAsync so the row's handler runs on the renderer's
        // dispatcher.
        await page.InvokeAsync(() => page.FindAll("tr").First(r => r.TextContent.Contains("Harbour Lane")).Click());
        // The dialog has loaded the row once the contact's organisation name appears.
        host.WaitForAssertion(() => Assert.Contains("Harbour Lane Estates Ltd", host.FindComponent<BillingConfigurationModal>().Markup));
        var dialog = host.FindComponent<BillingConfigurationModal>();
        // The field is found through its label text, which is in the input's parent element.
        await dialog.InvokeAsync(() => dialog.FindAll("input").First(i => i.ParentElement.TextContent.StartsWith("Industry Classification")).Change("Facilities"));
        // Select 0 gets the contact organisation and select 1 gets the project, matching the
        // values checked on the server below.
        foreach (var (select, item) in new[] { (0, "Greyfield Property Services"), (1, "Greyfield surveys") })
        {
            // A click in the dialog begins with a press there, which leaves its lists and picks as they are.
            await host.InvokeAsync(() => host.FindAll(".select2-container")[select].MouseDown());
            await host.InvokeAsync(() => host.FindAll(".select2-container")[select].Click());
            // The options render in the root component, not in the dialog; WaitForAssertion
            // retries until the option exists, and a mouse-down on it picks it.
            root.WaitForAssertion(() => root.FindAll("li.select2-results__option").First(o => o.TextContent.Trim() == item).MouseDown());
            dialog.WaitForAssertion(() => Assert.Contains(item, dialog.FindAll(".select2-selection__rendered")[select].TextContent));
            // The select tells its dialog once its list has closed: the dialog settles after that.
            host.Settle();
        }
        await dialog.InvokeAsync(() => dialog.Find("textarea").Change("Invoiced quarterly"));
        // Submitting the form saves the row, and the page's list then reloads.
        await dialog.InvokeAsync(() => dialog.Find("form").Submit());

        page.WaitForAssertion(() => Assert.Contains("Facilities", page.Markup));
        var rows = (await Client.GetAsync(new GetBillingConfigurations())).Results;
        // Saving updates the edited row in place, so the count stays at two.
        Assert.Equal(2, rows.Count);
        var edited = rows.Single(r => r.Name == "Harbour Lane");
        // The tuple compares notes, contact organisation and project name in one assertion.
        Assert.Equal(("Invoiced quarterly", "Greyfield Property Services", "Greyfield surveys"), (edited.Notes, edited.Contact.OrgName, edited.Project.Name));
        Assert.Contains("Greyfield surveys", page.FindAll("tr").First(r => r.TextContent.Contains("Harbour Lane")).TextContent);
    }
}
