/*
 * Works the Data Groups admin entry: assigning a user and a child group to North region through
 * dual list boxes, the Not Scoped filter, and filtering by a type renamed after the group was
 * given it. Saves are checked by asking the server what is assigned to the group's id.
 */
using Bunit;
using Velvobex.Portal.Blazor.Modals.Administration.Security;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Queries;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Commands;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Models;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Queries;

namespace Velvobex.Tests.App.Security;

/// <summary>Administration / Data Groups: a group's users and child groups, and its type by its present name.</summary>
public class DataGroupsTests : AssignmentContext
{
    /// <summary>
    /// Id of the seeded North region group, used for the server queries and to re-point that group
    /// at a new type.
    /// </summary>
    private const string North = "18a08000-0000-4000-8000-000000000001";

    [Fact]
    public async Task A_group_s_assigned_user_and_child_group_are_kept()
    {
        await Open<DataGroupsModal>();
        await Shows("North region");

        // Double-clicking the row opens the group's edit dialog; the Child Data Groups tab label
        // shows once it has rendered.
        await Act(() => Host.FindAll("tr").First(r => r.TextContent.Contains("North region")).DoubleClickAsync(new()));
        await Shows("Child Data Groups");
        await Click("Users", "a.nav-link");
        await Assign<UserModel>("Wes Client");
        await Click("Child Data Groups", "a.nav-link");
        await Assign<DataGroupModel>("South region");
        await Click("Save", "button.btn-success");

        // The tab label disappearing means the dialog closed after the save.
        await Hides("Child Data Groups");
        var users = await Client.GetAsync(new GetUsersByDataGroup { Assigned = true, DataGroupId = North });
        Assert.Equal("Wes Client", Assert.Single(users.Results).FullName);
        var children = await Client.GetAsync(new GetChildDataGroups { Assigned = true, DataGroupId = North });
        Assert.Equal("South region", Assert.Single(children.Results).Name);
    }

    [Fact]
    public async Task The_not_scoped_filter_lists_the_unscoped_groups()
    {
        await Open<DataGroupsModal>();
        await Shows("North region");

        await Click("Not Scoped");

        await Hides("North region");
        await Shows("South region");
    }

    [Fact]
    public async Task A_group_is_listed_with_its_type_s_present_name_and_found_by_it()
    {
        await Open<DataGroupsModal>();
        // The type is created as "Coastal", given to North region, then saved again under the same
        // id as "Seaboard", so only its present name can match the filter.
        var type = Guid.NewGuid().ToString();
        await Client.PostAsync(new CreateUpdateDataGroupType { Id = type, Name = "Coastal" });
        await Client.PostAsync(new CreateUpdateDataGroup { Id = North, Name = "North region", DataGroupTypeId = type });
        await Client.PostAsync(new CreateUpdateDataGroupType { Id = type, Name = "Seaboard" });
        await Shows("South region");

        // Fires the input event on the filter box; no submit is involved.
        await Act(() => Host.Find("input[placeholder='Type to filter...']").InputAsync(new() { Value = "Seaboard" }));

        await Hides("South region");
        // Only North region carries the renamed type, so a single row remains.
        Assert.Contains("Seaboard", Assert.Single(Host.FindAll("tbody tr")).TextContent);
    }
}
