/*
 * Adds a VAT rate through its dialog twice: with an end date a year ahead it is saved and listed,
 * and with an end date equal to its start it is refused and nothing reaches the server.
 */
using Bunit;
using Velvobex.Portal.Blazor.Modals.Administration.VatRegister;
using Velvobex.Portal.ServiceModel.Domain.VatRegister.Queries;

namespace Velvobex.Tests.App.AdminData;

/// <summary>The VAT register: adding a rate through its dialog, whose end date must lie ahead.</summary>
public class VatRegisterTests : AdminModalContext
{
    /// <summary>
    /// Formats today shifted by the given days as yyyy-MM-dd, the value format of a date input;
    /// Day(-1) gives yesterday.
    /// </summary>
    private static string Day(int days) => DateTime.Today.AddDays(days).ToString("yyyy-MM-dd");

    private async Task<IRenderedComponent<VatRegisterModal>> AddRate(int endsInDays)
    {
        await Open<VatRegistersModal>();
        Click("Add VAT Register");
        var dialog = Dialog<VatRegisterModal>();
        Fill(dialog, "input.form-control", "Standard", "20", Day(-1), Day(endsInDays));
        dialog.FindAll("button").Single(b => b.TextContent == "Save").Click();
        return dialog;
    }

    [Fact]
    public async Task The_administrator_adds_a_vat_rate_and_sees_it_listed()
    {
        await AddRate(365);

        Closed<VatRegisterModal>();
        var rate = Assert.Single((await Client.GetAsync(new GetVatRegisters())).Results);
        Assert.Equal(("Standard", 20m), (rate.Name, (decimal)rate.Amount));
        See("Standard");
    }

    [Fact]
    public async Task A_rate_that_has_already_ended_is_refused()
    {
        // Start and end both become Day(-1), so the end date is not later than the start.
        await AddRate(-1);

        See("'ToDate' must be greater than");
        Assert.Empty((await Client.GetAsync(new GetVatRegisters())).Results);
    }
}
