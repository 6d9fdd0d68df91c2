/*
 * Takes a new building through its dialog tabs: it gets a name, code and status, two levels and
 * one pinning project are assigned, and after a save and reopen the assignments must still be
 * there. One level is then taken off, and a second save and reopen must show only the other.
 * Assigned reads the dual list box's second select, the assigned side, and compares its items in
 * order.
 */
using Bunit;
using Velvobex.Portal.Blazor.Modals.Administration.Settings;
using Velvobex.Portal.Blazor.Shared.Components.Inputs;
using Velvobex.Portal.ServiceModel.Domain.Location.Models;
using Velvobex.Portal.ServiceModel.Domain.Projects.Models;

namespace Velvobex.Tests.App.AdminData;

/// <summary>Buildings: the levels and pinning projects a building's tabs assign, kept and listed on reopening.</summary>
public class BuildingAssignmentsTests : Security.AssignmentContext
{
    /// <summary>The items of the dual list box of T on the assigned side.</summary>
    private Task Assigned<T>(params string[] names) => Host.WaitForAssertionAsync(() => Assert.Equal(names,
        Host.FindComponent<DualListbox<T>>().FindAll("select")[1].QuerySelectorAll("option").Select(o => o.TextContent.Trim())), TimeSpan.FromSeconds(10));

    /// <summary>
    /// Saves, waits for the dialog to close and the Gatehouse row to appear, reopens the dialog by
    /// double-clicking that row, then switches to the given tab; the waits keep each step from
    /// acting on a dialog that is still closing or not yet open.
    /// </summary>
    private async Task Reopen(string tab)
    {
        await Click("Save", "button.btn-success");
        await Hides("Assign Levels");
        await Shows("Gatehouse");
        await Act(() => Host.FindAll("tr").First(r => r.TextContent.Contains("Gatehouse")).DoubleClickAsync(new()));
        await Shows("Assign Levels");
        await Click(tab, "a.nav-link");
    }

    [Fact]
    public async Task Levels_and_a_project_moved_onto_a_new_building_are_kept_and_so_is_a_removal()
    {
        await Open<BuildingsModal>();
        await Click("Add Building");
        await Shows("Select Building Status...");
        await Act(() => Host.FindAll("input[required]")[0].ChangeAsync(new() { Value = "Gatehouse" }));
        await Act(() => Host.FindAll("input[required]")[1].ChangeAsync(new() { Value = "GH" }));
        // The status is set by invoking the select component's change callback on the renderer's
        // thread, not through its markup.
        await Host.InvokeAsync(() => Host.FindComponents<DynamicSelect<string>>().Single(s => s.Instance.FieldName == "BuildingStatusId").Instance.OnSelectedItemChanged.InvokeAsync("Active"));
        await Click("Assign Levels", "a.nav-link");
        await Shows("G | Ground floor");
        await Assigned<LevelModel>();
        await Assign<LevelModel>("G | Ground floor");
        await Assign<LevelModel>("1 | First floor");
        await Click("Assign Pinning Projects", "a.nav-link");
        await Assign<ProjectModel>("Riverside Campus");

        await Reopen("Assign Pinning Projects");
        await Assigned<ProjectModel>("Riverside Campus");
        await Click("Level Details", "a.nav-link");
        Assert.Equal(new[] { "G", "1" }, Host.FindComponent<BuildingModal>().FindAll("tbody tr td:first-child").Select(td => td.TextContent.Trim()));
        await Click("Assign Levels", "a.nav-link");
        // The assigned side lists First floor before Ground floor, although they were assigned the
        // other way round, while Level Details keeps G before 1.
        await Assigned<LevelModel>("1 | First floor", "G | Ground floor");
        await Assign<LevelModel>("1 | First floor", back: true);

        await Reopen("Assign Levels");
        await Assigned<LevelModel>("G | Ground floor");
    }
}
