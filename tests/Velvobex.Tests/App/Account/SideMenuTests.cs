/*
 * Renders NavMenu in design mode as the administrator, edits it through the markup, and checks
 * each result against the navigation the server returns. Menu must run first, since it signs in
 * and sets _shell, which Entry, Shown and Press all read. Saves from the page dialog force a
 * reload, awaited through Reloads. A drag is sent as the three events a browser fires: start on
 * the moved entry, then enter and drop on the target.
 */
using AngleSharp.Dom;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Velvobex.Portal.Blazor.Shared;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;
using Velvobex.Portal.ServiceModel.Domain.Navigation.Models;
using Velvobex.Portal.ServiceModel.Domain.Portal.Queries;

namespace Velvobex.Tests.App.Account;

/// <summary>Editing the side menu in design mode: its entries' edit, delete and drag, and the page dialog.</summary>
public class SideMenuTests : ShellContext
{
    /// <summary>
    /// The shell from the last Menu call; null before it.
    /// </summary>
    private IRenderedComponent<CascadingValue<IModalService>> _shell;

    private async Task Menu()
    {
        await SignIn("admin@velvobex.test", "admin");
        _shell = Shell<NavMenu>(edit: true);
        await _shell.WaitForAssertionAsync(() => Assert.Contains("Administration", _shell.Markup), TimeSpan.FromSeconds(10));
    }

    /// <summary>
    /// An entry is the first li, in document order, whose first span carries the name.
    /// </summary>
    private IElement Entry(string name) => _shell.FindAll("li").First(li => li.QuerySelector("span")?.TextContent == name);

    private Task Shown(string text) => _shell.WaitForAssertionAsync(() => Assert.Contains(text, _shell.Markup), TimeSpan.FromSeconds(10));

    /// <summary>
    /// Matches the start of the trimmed text so trailing words don't stop the match. The selector
    /// narrows the search to one kind of element, such as a for Add Page.
    /// </summary>
    private Task Press(string label, string selector = "button") =>
        Act(() => _shell.FindAll(selector).First(b => b.TextContent.Trim().StartsWith(label)).ClickAsync(new()));

    /// <summary>
    /// The top-level entries as the server now stores them, read fresh on each call.
    /// </summary>
    private async Task<List<NavigationModel>> Roots() => (await Client.GetAsync(new GetUserNavigation())).NavigationItems;

    [Fact]
    public async Task A_seeded_page_is_edited_and_renamed()
    {
        await Menu();
        // In edit mode each of these seeded entries has an edit button.
        Assert.All(new[] { "Home", "Sites", "Older site" }, name => Assert.NotNull(Entry(name).QuerySelector(".btn-nav-edit")));

        await Act(() => Entry("Home").QuerySelector(".btn-nav-edit").ClickAsync(new()));
        // Waits for the page dialog to load Home's address before reading its other fields.
        await _shell.WaitForAssertionAsync(() => Assert.Contains(_shell.FindAll("input"), i => i.GetAttribute("value") == "/"), TimeSpan.FromSeconds(10));
        Assert.Contains(_shell.FindAll("input"), i => i.GetAttribute("value") == "Html");
        _shell.FindAll("input").First(i => i.GetAttribute("value") == "Home").Change("Start");
        await Press("Save", "button.btn-success");

        await Reloads(_shell);
        // The renamed entry keeps first place.
        Assert.Equal("Start", (await Roots())[0].Name);
    }

    [Fact]
    public async Task A_folder_needs_a_name_is_added_and_deleted()
    {
        await Menu();

        await Press("Add Page", "a");
        await Shown("Sub Menu");
        _shell.Find("#checkbox_isfolder").Change(true);
        // Button 2 is the right button, pressed on the backdrop.
        _shell.Find("div.modal").MouseDown(new MouseEventArgs { Button = 2 });
        await Press("Save", "button.btn-success");
        // Saving without a name is refused with a validation message, and the dialog stays open.
        await Shown("must not be empty");
        _shell.FindAll(".modal-body input.form-control").First().Change("Tools");
        // Save moved up as the messages cleared: the click pressed on it lands beside the dialog, which
        // stays, though a right-click beside it came before.
        _shell.Find("div.modal").Click();
        await Press("Save", "button.btn-success");

        await Reloads(_shell);
        // The new folder comes last among the roots and is flagged as a submenu.
        Assert.Equal(("Tools", true), ((await Roots()).Last().Name, (await Roots()).Last().IsSubMenu));
        // Reloads the rendered menu so it shows the folder the server saved.
        await _shell.InvokeAsync(() => _shell.FindComponent<NavMenu>().Instance.ReloadMenu());
        await Act(() => Entry("Tools").QuerySelector(".btn-nav-delete").ClickAsync(new()));
        await Press("Delete", "button.btn-danger");
        // The assertion awaits Roots on each try, so it polls the server until the folder has
        // gone.
        await _shell.WaitForAssertionAsync(async () => Assert.DoesNotContain("Tools", (await Roots()).Select(n => n.Name)), TimeSpan.FromSeconds(10));
    }

    [Fact]
    public async Task The_second_page_dialog_of_a_session_hides_its_loading_overlay()
    {
        await Menu();

        await Press("Add Page", "a");
        await Shown("Sub Menu");
        await Press("Close", "button.btn-danger");
        await Press("Add Page", "a");
        await Shown("Sub Menu");

        // Groups every show and hide call by its first argument and requires each group to end
        // with a hide, so no overlay is left showing after the second dialog.
        _shell.WaitForAssertion(() => Assert.All(
            JSInterop.Invocations.Where(i => i.Identifier is "VelvobexBlock.Show" or "VelvobexBlock.Hide").GroupBy(i => i.Arguments[0]),
            block => Assert.Equal("VelvobexBlock.Hide", block.Last().Identifier)), TimeSpan.FromSeconds(10));
    }

    [Fact]
    public async Task An_entry_dropped_on_another_takes_its_place()
    {
        await Menu();

        await Entry("Administration").DragStartAsync(new DragEventArgs());
        await Entry("Sites").DragEnterAsync(new DragEventArgs());
        await Entry("Sites").DropAsync(new DragEventArgs());

        // Administration takes Sites' place, and Sites moves after it.
        Assert.Equal(new[] { "Home", "Administration", "Sites" }, (await Roots()).Select(n => n.Name).Take(3));
    }

    [Fact]
    public async Task A_drop_on_a_nested_entry_moves_the_entry_under_its_folder_once()
    {
        await Menu();

        await Entry("Administration").DragStartAsync(new DragEventArgs());
        await Entry("Older site").DragEnterAsync(new DragEventArgs());
        await Entry("Older site").DropAsync(new DragEventArgs());

        var roots = await Roots();
        Assert.DoesNotContain("Administration", roots.Select(n => n.Name));
        // roots[1] is the folder holding Older site; Administration lands before it there, and
        // only once.
        Assert.Equal(new[] { "Administration", "Older site" }, roots[1].Children.Select(n => n.Name));
    }
}
