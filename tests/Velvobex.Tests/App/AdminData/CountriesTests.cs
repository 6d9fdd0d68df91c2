using Bunit;
using Velvobex.Portal.Blazor.Modals.Administration.Settings;
using Velvobex.Portal.ServiceModel.Domain.Country.Queries;

namespace Velvobex.Tests.App.AdminData;

/// <summary>Countries: the list, adding a country through its dialog, deleting it.</summary>
public class CountriesTests : AdminModalContext
{
    [Fact]
    public async Task The_administrator_adds_a_country_and_sees_it_listed()
    {
        await Open<CountriesModal>();
        Click("Add Country");
        var dialog = Dialog<CountryModal>();
        Fill(dialog, "input[type=text]", "Norway", "Norge", "Krone", "NOK", "NO", "NOR");
        dialog.FindAll("button").Single(b => b.TextContent == "Save").Click();

        Closed<CountryModal>();
        var countries = await Client.GetAsync(new GetCountries());
        Assert.Equal("NOR", Assert.Single(countries.Results).ISOAlpha3Code);
        See("Norway");
    }
}
