using Bunit;
using Velvobex.Portal.Blazor.Components.Billing;
using Velvobex.Portal.Blazor.Modals.Billing;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.ServiceModel.Domain.Billing.Queries;

namespace Velvobex.Tests.App.Customer;

/// <summary>The Billing Configuration page (/BillingConfiguration): its list and the dialog that edits a row.</summary>
public class BillingConfigurationTests : AppContext
{
    [Fact]
    public async Task An_edited_row_is_saved_in_place_and_shown_in_the_list_beside_a_row_without_start_date()
    {
        await SignIn("admin@velvobex.test", "admin");
        var host = Render<Modal>();
        var page = Render<BillingConfigurationComponent>();
        page.WaitForAssertion(() => Assert.Contains("Greyfield", page.Markup));

        await page.InvokeAsync(() => page.FindAll("tr").First(r => r.TextContent.Contains("Harbour Lane")).Click());
        host.WaitForAssertion(() => Assert.Contains("Harbour Lane Estates Ltd", host.FindComponent<BillingConfigurationModal>().Markup));
        var dialog = host.FindComponent<BillingConfigurationModal>();
        await dialog.InvokeAsync(() => dialog.FindAll("input").First(i => i.ParentElement.TextContent.StartsWith("Industry Classification")).Change("Facilities"));
        await dialog.InvokeAsync(() => dialog.Find("textarea").Change("Invoiced quarterly"));
        await dialog.InvokeAsync(() => dialog.Find("form").Submit());

        page.WaitForAssertion(() => Assert.Contains("Facilities", page.Markup));
        var rows = (await Client.GetAsync(new GetBillingConfigurations())).Results;
        Assert.Equal(2, rows.Count);
        Assert.Equal("Invoiced quarterly", rows.Single(r => r.Name == "Harbour Lane").Notes);
    }
}
