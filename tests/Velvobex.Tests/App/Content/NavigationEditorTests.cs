/*
 * Checks the menu editor on the Navigation page three ways: adding content under a submenu, adding
 * root content and renaming a child, and adding, moving and deleting a root submenu. Each test
 * signs in and renders the page through Editor, drives it with clicks and changes, and then checks
 * both the markup and the tree the server returns from Roots. Almost every action is followed by
 * Settle, because the page reloads and redraws in the background. Without it, the next lookup can
 * find elements that are about to be replaced.
 */
using Bunit;
using Velvobex.Portal.Blazor.Pages.Navigation;
using Velvobex.Portal.ServiceModel.Domain.Navigation.Models;
using Velvobex.Portal.ServiceModel.Domain.Navigation.Queries;

namespace Velvobex.Tests.App.Content;

/// <summary>Editing the side menu's tree on /Portal/Navigation against the stand-in server.</summary>
public class NavigationEditorTests : AppContext
{
    private async Task<IRenderedComponent<Navigation>> Editor()
    {
        await SignIn("admin@velvobex.test", "admin");
        var page = Render<Navigation>();
        // "Older site" is a child in the seeded tree, so its text shows the tree has loaded; the
        // wait allows up to ten seconds.
        page.WaitForAssertion(() => Assert.Contains("Older site", page.Markup), TimeSpan.FromSeconds(10));
        // Settle returns only once the markup has stayed the same over three polls 150 ms apart.
        page.Settle();
        return page;
    }

    private static void Click(IRenderedComponent<Navigation> page, string text)
    {
        page.Settle();
        // First throws if no link has that exact trimmed text, so a missing button fails the test
        // here. Settling on both sides lets the link appear first and lets the redraw finish
        // afterwards.
        page.FindAll("a").First(a => a.TextContent.Trim() == text).Click();
        page.Settle();
    }

    /// <summary>
    /// Reads the whole tree from the server, so the assertions test what was saved and not only
    /// what the page shows.
    /// </summary>
    private async Task<List<NavigationModel>> Roots() => (await Client.GetAsync(new GetNavigationFull())).Results;

    [Fact]
    public async Task Content_added_under_a_submenu_shows_below_it()
    {
        var page = await Editor();

        Click(page, "Add Content");
        // The new entry's name box is the text input inside the level-1 row that Add Content
        // opened.
        page.Find("div.navigationeditor-level-1 input[type=text]").Change("Reports");
        page.Find("input[value='Add Content']").Click();
        page.Settle();

        // FirstChild is the row's label, so the check matches the item's name and not text from
        // nested controls.
        Assert.Contains("Reports", page.FindAll(".navigationeditor-level-1").Select(e => e.FirstChild.TextContent.Trim()));
        var sites = (await Roots()).Single(n => n.Name == "Sites");
        // The new content is appended after the existing child, giving the order Older site then
        // Reports.
        Assert.Equal(new[] { "Older site", "Reports" }, sites.Children.Select(c => c.Name));
        // The saved child must be linked to this fixed content id, which the server assigns to the
        // new entry.
        Assert.Equal("c0000000-0000-4000-8000-000000000001", sites.Children[1].ContentId);
    }

    [Fact]
    public async Task Root_content_links_its_content_and_a_renamed_child_keeps_its_name()
    {
        var page = await Editor();

        Click(page, "Add Root Content");
        page.Find("div.navigationeditor-item input[type=text]").Change("Start");
        page.Find("input[value='Save Changes']").Click();
        page.Settle();
        // Single fails unless exactly one root is named Start.
        var start = (await Roots()).Single(n => n.Name == "Start");
        Assert.Equal("c0000000-0000-4000-8000-000000000001", start.ContentId);
        // Root content is stored as a plain link, not as a submenu.
        Assert.False(start.IsSubMenu);

        var child = page.FindAll(".navigationeditor-level-1").Single(e => e.FirstChild.TextContent.Trim() == "Older site");
        // The edit icon sits inside the clickable element, so the click goes to its parent.
        child.QuerySelector("i.fa-edit").ParentElement.Click();
        page.Settle();
        // Single asserts that only the row being edited shows a text box.
        page.FindAll(".navigationeditor-level-1 input[type=text]").Single().Change("Archive");
        page.Find(".navigationeditor-level-1 input[value='Save Changes']").Click();
        page.Settle();
        Click(page, "Add Root Submenu"); // the page draws the tree again from what it holds
        Assert.Contains("Archive", page.FindAll(".navigationeditor-level-1").Select(e => e.FirstChild.TextContent.Trim()));
        // Together with the line above, this shows the rename replaced the old name rather than
        // adding a second row.
        Assert.DoesNotContain("Older site", page.FindAll(".navigationeditor-level-1").Select(e => e.FirstChild.TextContent.Trim()));
    }

    [Fact]
    public async Task A_root_submenu_is_added_moved_up_and_deleted()
    {
        var page = await Editor();
        // Root names captured before the add, used to build the expected order after the move.
        var before = (await Roots()).Select(n => n.Name).ToList();

        Click(page, "Add Root Submenu");
        page.Find("input[type=text]").Change("Tools");
        page.Find("input[value='Save Changes']").Click();
        page.Settle();
        // A new root submenu is saved at the end of the root list.
        Assert.Equal("Tools", (await Roots()).Last().Name);

        page.Settle();
        // Tools is the last level-0 row, and its up arrow swaps it with the root just before it.
        page.FindAll(".navigationeditor-level-0").Last().QuerySelector("i.fa-caret-up").ParentElement.Click();
        page.Settle();
        // With roots A, B, C before the test, the list becomes A, B, C, Tools after the add, and
        // A, B, Tools, C after the move; this builds that second list.
        var moved = before.Take(before.Count - 1).Append("Tools").Append(before.Last()).ToList();
        Assert.Equal(moved, (await Roots()).Select(n => n.Name));
        // Page and server must agree on the new order.
        Assert.Equal(moved, page.FindAll(".navigationeditor-level-0").Select(e => e.FirstChild.TextContent.Trim()));

        var tools = page.FindAll(".navigationeditor-level-0").Single(e => e.TextContent.Contains("Tools"));
        tools.QuerySelector("i.fa-trash").ParentElement.Click();
        page.Settle();
        // Delete asks a second time, and only the Confirm? link removes the item.
        page.FindAll("a").Single(a => a.TextContent.Trim() == "Confirm?").Click();
        page.Settle();
        Assert.DoesNotContain("Tools", page.Markup);
        Assert.DoesNotContain("Tools", (await Roots()).Select(n => n.Name));
    }
}
