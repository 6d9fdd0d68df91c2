/*
 * Adds a data group type through the Data Group Types admin entry and checks that it appears in
 * the grid and on the server with its description.
 */
using Bunit;
using Velvobex.Portal.Blazor.Modals.Administration.Security;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Queries;

namespace Velvobex.Tests.App.Security;

/// <summary>Administration / Data Group Types: creating a type.</summary>
public class DataGroupTypesTests : AdminModalContext
{
    [Fact]
    public async Task A_new_data_group_type_is_saved_and_listed()
    {
        await Open<DataGroupTypesModal>();
        await Click("Add Group Type");
        await Shows("Description:");

        // The first form-control input that is not the grid's search box is the name field.
        await Act(() => Host.FindAll("input.form-control:not([type=search])")[0].ChangeAsync(new() { Value = "Region" }));
        await Act(() => Host.Find("textarea").ChangeAsync(new() { Value = "Groups sites by region" }));
        await Click("Save", "button.btn-success");

        // Waits for a cell whose trimmed text is exactly the name, so partial matches elsewhere
        // don't count.
        await Host.WaitForAssertionAsync(() => Assert.Contains(Host.FindAll("td"), td => td.TextContent.Trim() == "Region"), TimeSpan.FromSeconds(10));
        Assert.Contains((await Client.GetAsync(new GetDataGroupTypes())).Results, t => t.Name == "Region" && t.Description == "Groups sites by region");
    }
}
