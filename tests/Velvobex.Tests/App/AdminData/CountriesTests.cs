/*
 * Exercises the countries list through its dialogs and checks the server with GetCountries after
 * each step: a filled dialog saves a country, an empty one is refused with a validation message
 * and stores nothing, a confirmed delete removes a posted country, and the populate button fills
 * an empty list that the search box then filters. Assert.Single and Assert.Empty expect no other
 * countries to be stored.
 */
using Bunit;
using Velvobex.Portal.Blazor.Modals.Administration.Settings;
using Velvobex.Portal.ServiceModel.Domain.Country.Commands;
using Velvobex.Portal.ServiceModel.Domain.Country.Queries;

namespace Velvobex.Tests.App.AdminData;

/// <summary>Countries: the list, adding a country through its dialog, deleting it, populating an empty list.</summary>
public class CountriesTests : AdminModalContext
{
    [Fact]
    public async Task The_administrator_adds_a_country_and_sees_it_listed()
    {
        await Open<CountriesModal>();
        Click("Add Country");
        var dialog = Dialog<CountryModal>();
        // Fills the dialog's text inputs with the six values; the last, NOR, is what the server
        // check reads back as ISOAlpha3Code.
        Fill(dialog, "input[type=text]", "Norway", "Norge", "Krone", "NOK", "NO", "NOR");
        dialog.FindAll("button").Single(b => b.TextContent == "Save").Click();

        Closed<CountryModal>();
        var countries = await Client.GetAsync(new GetCountries());
        Assert.Equal("NOR", Assert.Single(countries.Results).ISOAlpha3Code);
        See("Norway");
    }

    [Fact]
    public async Task A_country_without_names_or_currency_is_refused_in_its_dialog()
    {
        await Open<CountriesModal>();
        Click("Add Country");
        var dialog = Dialog<CountryModal>();

        dialog.FindAll("button").Single(b => b.TextContent == "Save").Click();

        See("'English Name' must not be empty.");
        Assert.NotEmpty(Host.FindComponents<CountryModal>());
        Assert.Empty((await Client.GetAsync(new GetCountries())).Results);
    }

    [Fact]
    public async Task The_administrator_deletes_a_country_after_confirming()
    {
        await SignIn("admin@velvobex.test", "admin");
        await Client.PostAsync(new CreateUpdateCountry { Id = Guid.NewGuid().ToString(), EnglishName = "Norway", NativeName = "Norge", Currency = "Krone", CurrencyCode = "NOK" });
        await Open<CountriesModal>();
        See("Norway");

        Click("Delete");
        Click("Yes");

        Host.WaitForAssertion(() => Assert.DoesNotContain("Norway", Host.Markup), Wait);
        Assert.Empty((await Client.GetAsync(new GetCountries())).Results);
    }

    [Fact]
    public async Task Populating_an_empty_list_adds_the_framework_s_countries_which_the_filter_finds()
    {
        await Open<CountriesModal>();

        // Find throws until the button has rendered, so the click is retried inside
        // WaitForAssertion until it succeeds or Wait runs out.
        Host.WaitForAssertion(() => Host.Find("button[title='Populate database with default countries']").Click(), Wait);

        See("Afghanistan");
        var countries = (await Client.GetAsync(new GetCountries())).Results;
        Assert.Contains(countries, c => c.ISOAlpha3Code == "GBR" && c.CurrencyCode == "GBP" && c.EnglishName == "United Kingdom");
        await Host.InvokeAsync(() => Host.Find("input[type=search]").Input("norway"));
        See("Norway");
        // The text deu is not part of the name Germany, so this shows the filter matching more
        // than the English name; Afghanistan must drop out.
        await Host.InvokeAsync(() => Host.Find("input[type=search]").Input("deu"));
        See("Germany");
        Assert.DoesNotContain("Afghanistan", Host.Markup);
    }
}
