/*
 * Renders the Reports page as the admin and checks search, the type and system toggle buttons,
 * opening an entry, and the empty states. Page waits for the three-entry message and settles, so
 * every test starts from the same full list. Toggle clicks a button by its label and waits for the
 * number of h6 headings, which Shown reads as the visible report names. Open clicks a heading's
 * parent element, and the tests then check the URI the NavigationManager ends on.
 */
using Bunit;
using Bunit.TestDoubles;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace Velvobex.Tests.App.Reports;

/// <summary>The reports page (/Reports): search, type and system toggles and opening a report, against the stand-in server.</summary>
public class ReportsTests : AppContext
{
    private async Task<IRenderedComponent<Velvobex.Portal.Blazor.Pages.Reports.Reports>> Page()
    {
        await SignIn("admin@velvobex.test", "admin");
        var page = Render<Velvobex.Portal.Blazor.Pages.Reports.Reports>();
        // The ten-second wait covers the first load; acting before this text appears would work on
        // an empty list.
        page.WaitForAssertion(() => Assert.Contains("Showing 3 reports.", page.Markup), TimeSpan.FromSeconds(10));
        page.Settle();
        return page;
    }

    private static void Toggle(IRenderedComponent<Velvobex.Portal.Blazor.Pages.Reports.Reports> page, string type, int shown)
    {
        // The button is matched on its full trimmed text, so labels that share words, such as
        // "System Resource" and "Non System Resource", stay apart.
        page.InvokeAsync(() => page.FindAll("button").First(b => b.TextContent.Trim() == type).Click());
        page.WaitForAssertion(() => Assert.Equal(shown, Shown(page).Count));
        page.Settle();
    }

    private static void Open(IRenderedComponent<Velvobex.Portal.Blazor.Pages.Reports.Reports> page, string name)
    {
        // Settling first lets any pending render finish, so the heading found belongs to the
        // current markup.
        page.Settle();
        // Single fails if two shown reports share the name; the click goes to the heading's parent
        // element.
        page.InvokeAsync(() => page.FindAll("h6").Single(h => h.TextContent == name).ParentElement.Click());
    }

    private static List<string> Shown(IRenderedComponent<Velvobex.Portal.Blazor.Pages.Reports.Reports> page) =>
        page.FindAll("h6").Select(h => h.TextContent).ToList();

    [Fact]
    public async Task A_search_narrows_the_list_and_a_report_opens_its_viewer()
    {
        var page = await Page();

        page.InvokeAsync(() => page.Find("input.form-control-lg").Change("door"));
        page.InvokeAsync(() => page.Find("form").Submit());
        // Only one seeded name contains "door", so the search leaves that single entry.
        page.WaitForAssertion(() => Assert.Equal(new[] { "Fire door inspections" }, Shown(page)));

        Open(page, "Fire door inspections");
        // Cast to bUnit's navigation manager, whose Uri records where the click navigated.
        var nav = (BunitNavigationManager)Services.GetRequiredService<NavigationManager>();
        Assert.EndsWith("/Reports/e0000000-0000-4000-8000-000000000001", nav.Uri);
    }

    [Fact]
    public async Task The_type_toggles_filter_by_type_and_a_dashboard_opens_the_dashboard_route()
    {
        var page = await Page();

        // The type buttons act as switches: Dashboard alone leaves one entry, adding Report shows
        // all three, and switching Dashboard off leaves the two reports.
        Toggle(page, "Dashboard", 1);
        Assert.Equal(new[] { "Estate overview" }, Shown(page));
        Toggle(page, "Report", 3);
        Toggle(page, "Dashboard", 2);
        Assert.DoesNotContain("Estate overview", Shown(page));

        // Switching Report off as well leaves no type selected, and all three entries show again.
        Toggle(page, "Report", 3);
        Open(page, "Estate overview");
        Assert.EndsWith("/Dashboards/e0000000-0000-4000-8000-000000000003", Services.GetRequiredService<NavigationManager>().Uri);
    }

    [Fact]
    public async Task The_system_toggles_list_only_system_or_non_system_resources()
    {
        var page = await Page();

        // The first press lists only system resources, of which none are shown; pressing again
        // clears it, and Non System Resource keeps all three.
        Toggle(page, "System Resource", 0);
        Toggle(page, "System Resource", 3);
        Toggle(page, "Non System Resource", 3);
    }

    [Fact]
    public async Task A_user_whose_roles_open_no_report_sees_none()
    {
        // This user's roles open no report, so Page's wait for three entries can't be used here.
        await SignIn("webclient@velvobex.test", "webclient");
        var page = Render<Velvobex.Portal.Blazor.Pages.Reports.Reports>();

        page.WaitForAssertion(() => Assert.Contains("No Reports", page.Markup), TimeSpan.FromSeconds(10));
    }

    [Fact]
    public async Task No_match_shows_no_reports()
    {
        var page = await Page();

        // No shown report name contains "boiler", so the list empties.
        page.InvokeAsync(() => page.Find("input.form-control-lg").Change("boiler"));
        page.InvokeAsync(() => page.Find("form").Submit());

        page.WaitForAssertion(() => Assert.Contains("No Reports", page.Markup));
        Assert.Empty(Shown(page));
    }
}
