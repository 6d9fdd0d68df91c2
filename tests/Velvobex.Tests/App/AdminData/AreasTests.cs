/*
 * Opens the areas list, posts a country and then an area tied to that country and to fixed project
 * and data group ids, searches by Riverside Campus, and checks that exactly one row remains
 * holding West yard, Norway and South region.
 */
using Bunit;
using Velvobex.Portal.Blazor.Modals.Administration.Settings;
using Velvobex.Portal.ServiceModel.Domain.Country.Commands;
using Velvobex.Portal.ServiceModel.Domain.Location.Commands;

namespace Velvobex.Tests.App.AdminData;

/// <summary>Areas: each area with the names of its country, project and data group, found by them.</summary>
public class AreasTests : AdminModalContext
{
    [Fact]
    public async Task An_area_is_listed_with_its_country_project_and_data_group_and_found_by_its_project()
    {
        await Open<AreasModal>();
        var country = Guid.NewGuid();
        await Client.PostAsync(new CreateUpdateCountry { Id = country.ToString(), EnglishName = "Norway", NativeName = "Norge", Currency = "Krone", CurrencyCode = "NOK" });
        await Client.PostAsync(new CreateUpdateArea { Id = Guid.NewGuid().ToString(), Code = "W", Name = "West yard", CountryId = country,
            ProjectId = Guid.Parse("17a00000-0000-4000-8000-000000000001"), DataGroupId = Guid.Parse("18a08000-0000-4000-8000-000000000002") });
        // South campus must show first, so the search runs against a list that has already loaded.
        See("South campus");

        Search("Riverside Campus");

        Host.WaitForAssertion(() => Assert.Contains("West yard", Host.Markup), Wait);
        // Assert.Single makes the search narrow the body rows to exactly one.
        Assert.Contains("Norway", Assert.Single(Host.FindAll("tbody tr")).TextContent);
        Assert.Contains("South region", Host.Find("tbody tr").TextContent);
    }
}
