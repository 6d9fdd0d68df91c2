/*
 * Renders the side menu and the pages it leads to against the in-process server. Open builds the
 * stack by hand: the editor cascade with its design flag, the component assemblies, the
 * authentication state read after sign-in, and a router whose Found template renders the matched
 * route without a layout. The tests follow menu links, hide entries from a user without their
 * roles, add a report page from the menu and reopen its editor, save a widget page's widget, role
 * and dates and reload it, and fetch a video page's clip.
 */
using System.Reflection;
using System.Text;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Velvobex.Portal.Blazor.Infrastructure;
using Velvobex.Portal.Blazor.Shared;
using Velvobex.Portal.Blazor.Shared.Components.Inputs;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Widgets;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Queries;
using Velvobex.Portal.ServiceModel.Domain.Content.Commands;
using Velvobex.Portal.ServiceModel.Domain.Content.Models;
using Velvobex.Portal.ServiceModel.Domain.Content.Models.ContentTypes;
using Velvobex.Portal.ServiceModel.Domain.Content.Queries;
using Velvobex.Portal.ServiceModel.Domain.Resources.Models;
using Velvobex.Tests.App.Account;

namespace Velvobex.Tests.App.Content;

/// <summary>The side menu and the pages it leads to (a report page, a widget page, a video page), as the app's router shows them.</summary>
public class ContentPagesTests : ShellContext
{
    /// <summary>
    /// Content id under which the /Pages/Noticeboard page is read back after saving.
    /// </summary>
    private const string Noticeboard = "15a00000-0000-4000-8000-000000000104";

    /// <summary>The app's router under the signed-in user and the design-mode editor, at the address.</summary>
    private async Task<IRenderedComponent<CascadingEditor>> Open(string address, bool design = false)
    {
        // The state is read before rendering, so it reflects whichever SignIn the test ran last.
        var state = await Services.GetRequiredService<AuthenticationStateProvider>().GetAuthenticationStateAsync();
        // Navigating first sets the address the router matches on its first render.
        Nav.NavigateTo(address);
        // Edit carries the design flag, Found wraps the matched route data in a RouteView with no
        // layout, and the router is given the same two assemblies that are cascaded.
        return Render<CascadingEditor>(p => p
            .Add(e => e.Edit, design)
            .AddChildContent<CascadingValue<Assembly[]>>(a => a
                .Add(c => c.Value, new[] { typeof(Velvobex.Portal.Blazor.Program).Assembly, typeof(VelvobexComponentBase).Assembly })
                .AddChildContent<CascadingValue<Task<AuthenticationState>>>(s => s
                    .Add(c => c.Value, Task.FromResult(state))
                    .AddChildContent<CustomRouter>(r => r
                        .Add(c => c.Assemblies, new[] { typeof(Velvobex.Portal.Blazor.Program).Assembly, typeof(VelvobexComponentBase).Assembly })
                        .Add(c => c.Found, route => b => { b.OpenComponent<RouteView>(0); b.AddAttribute(1, nameof(RouteView.RouteData), route); b.CloseComponent(); })))));
    }

    [Fact]
    public async Task The_side_menu_leads_to_the_reports_and_pages()
    {
        await SignIn("admin@velvobex.test", "admin");
        var menu = Render<CascadingEditor>(p => p.AddChildContent<NavMenu>());
        // Navigation editor is awaited as the sign that the menu's entries have arrived before
        // they are checked.
        menu.WaitForAssertion(() => Assert.Contains("Navigation editor", menu.Markup));
        string[] entries = ["Reports", "Fire door inspections", "Estate overview", "Site noticeboard", "Induction video", "Navigation editor"];
        Assert.All(entries, e => Assert.Contains(menu.FindAll("a span"), s => s.TextContent == e));

        // The menu renders again once the signed-in user's state arrives: click the entry as it then stands.
        menu.WaitForAssertion(() =>
        {
            menu.FindAll("a").First(a => a.TextContent.Trim() == "Fire door inspections").Click();
            // Clicking the report entry must move the address to its content route under
            // /Portal/Content.
            Assert.EndsWith("/Portal/Content/15a00000-0000-4000-8000-000000000102", Nav.Uri);
        });
        menu.FindAll("a").First(a => a.TextContent.Trim() == "Site noticeboard").Click();
        Assert.EndsWith("/Pages/Noticeboard", Nav.Uri);
    }

    [Fact]
    public async Task The_side_menu_leaves_out_the_reports_and_the_pages_of_roles_a_user_may_not_open()
    {
        // The Contents dialog gives the older site's page the Site Manager role; the seed gives the navigation editor GodMode.
        await SignIn("admin@velvobex.test", "admin");
        // The update is posted as administrator; the sign-in that follows switches the shared
        // client to the web client user whose menu is checked.
        await Client.PostAsync(new UpdateUrlContentCommand { Id = "c0000000-0000-4000-8000-000000000002", Name = "Older site", Url = "/home", SelectedRoleIds = ["7e000000-0000-4000-8000-000000000001"] });
        await SignIn("webclient@velvobex.test", "webclient");
        var menu = Render<CascadingEditor>(p => p.AddChildContent<NavMenu>());

        menu.WaitForAssertion(() => Assert.Contains("Site noticeboard", menu.Markup));
        Assert.DoesNotContain("Fire door inspections", menu.Markup);
        Assert.DoesNotContain("Estate overview", menu.Markup);
        Assert.DoesNotContain("Navigation editor", menu.Markup);
        Assert.DoesNotContain("Older site", menu.Markup);
    }

    [Fact]
    public async Task A_report_page_added_from_the_side_menu_opens_as_that_report_and_edits_as_one()
    {
        await SignIn("admin@velvobex.test", "admin");
        var shell = Shell<NavMenu>(edit: true);
        // Add Page is clicked inside the wait, so the click is retried until the link has
        // rendered.
        shell.WaitForAssertion(() => shell.FindAll("a").First(a => a.TextContent.Trim() == "Add Page").Click());
        shell.WaitForAssertion(() => Assert.Contains("Sub Menu", shell.Markup));
        shell.Find(".modal-body input.form-control").Change("Door report");
        // The Url input is located through the form group whose label reads Url.
        shell.FindAll(".form-group").Single(g => g.QuerySelector("label")?.TextContent == "Url").QuerySelector("input").Change("/Pages/DoorReport");
        // Report is chosen through the string select's callback before the report select is looked
        // up below.
        await shell.InvokeAsync(() => shell.FindComponent<DynamicSelect<string>>().Instance.OnSelectedItemChanged.InvokeAsync("Report"));
        var reports = shell.FindComponent<DynamicSelect<ResourceModel>>().Instance;
        // The report is picked by name from the select's own items, so the value passed is the
        // item object itself.
        await shell.InvokeAsync(() => reports.OnSelectedItemChanged.InvokeAsync(reports.Items.Single(r => r.Name == "Fire door inspections")));
        await Act(() => shell.FindAll("button").First(b => b.TextContent == "Save").ClickAsync(new()));
        await Reloads(shell);

        var page = await Open("/Pages/DoorReport");
        page.WaitForAssertion(() => Assert.Contains("Inspector", page.Markup));

        // Reloading the menu brings the new page into it before its edit button is looked up; the
        // last Door report item is the one taken.
        await shell.InvokeAsync(() => shell.FindComponent<NavMenu>().Instance.ReloadMenu());
        await Act(() => shell.FindAll("li").Last(li => li.QuerySelector("span")?.TextContent == "Door report").QuerySelector(".btn-nav-edit").ClickAsync(new()));
        // The edit dialog must show the report chosen earlier as its selected item and keep Report
        // in one of its inputs.
        shell.WaitForAssertion(() => Assert.Equal("Fire door inspections", shell.Find(".modal .select2-selection__rendered").TextContent.Trim()));
        Assert.Contains(shell.FindAll("input"), i => i.GetAttribute("value") == "Report");
    }

    [Fact]
    public async Task A_widget_page_saves_its_widgets_titles_contents_roles_and_dates_and_shows_them_again()
    {
        await SignIn("admin@velvobex.test", "admin");
        // The modal host is rendered before the page, so the widget settings dialog opened from
        // the page renders into it and is read through host.
        var host = Render<Modal>();
        var page = await Open("/Pages/Noticeboard", design: true);
        page.WaitForAssertion(() => Assert.Contains("Site Manager", page.Markup));
        page.Settle();

        page.FindAll("a.dropdown-item").Single(a => a.TextContent == "Html Widget").Click();
        page.Find(".grid-stack-item button.btn-primary").Click();
        host.WaitForAssertion(() => Assert.Contains("Title:", host.Markup));
        await Act(() => host.Find("input[type=text]").ChangeAsync(new() { Value = "Notices" }));
        await Act(() => host.Find("textarea").ChangeAsync(new() { Value = "<p>Fire drill on Friday</p>" }));
        await Act(() => host.FindAll("button").First(b => b.TextContent == "Close").ClickAsync(new()));
        page.Settle();
        // Ticks the checkbox whose id is a role id; the saved roles must afterwards be exactly
        // Site Manager.
        page.Find("input[id='7e000000-0000-4000-8000-000000000001']").Change(true);
        var dates = page.FindAll("input[type=date]");
        dates[0].Change("2024-01-01");
        // The date inputs are queried again for the second change, since the first change may have
        // re-rendered the page.
        page.FindAll("input[type=date]")[1].Change("2099-12-31");
        page.FindAll("a.navbar-nav-link").Single(a => a.TextContent.Contains("Save")).Click();
        // Saving must end with a navigation whose ForceLoad flag is set, read from the bUnit
        // navigation manager's history.
        page.WaitForAssertion(() => Assert.Contains(((Bunit.TestDoubles.BunitNavigationManager)Nav).History, h => h.Options.ForceLoad));

        var saved = (await Client.GetAsync(new GetContent())).Results.Single(c => c.Id == Noticeboard);
        Assert.Contains("HtmlWidget", (string)saved.GetContent<PageContent>().Parameters["Widgets"]);
        // The end date 2099-12-31 comes back as Expires at midnight with a zero offset.
        Assert.Equal(new DateTimeOffset(2099, 12, 31, 0, 0, 0, TimeSpan.Zero), saved.Expires);
        var roles = await Client.GetAsync(new GetRolesByContent { SelectedContentId = Noticeboard, Assigned = true });
        Assert.Equal(new[] { "Site Manager" }, roles.Results.Select(r => r.Name));

        // Opened again without design mode, the page must show one widget with the saved title and
        // body text.
        var reloaded = await Open("/Pages/Noticeboard");
        reloaded.WaitForAssertion(() => Assert.Single(reloaded.FindAll(".grid-stack-item")));
        Assert.Equal("Notices", reloaded.Find(".grid-stack-item h4").TextContent.Trim());
        Assert.Equal("Fire drill on Friday", reloaded.Find(".grid-stack-item .card-body").TextContent.Trim());
    }

    [Fact]
    public async Task A_video_page_plays_its_stored_clip()
    {
        await SignIn("admin@velvobex.test", "admin");
        var page = await Open("/Pages/InductionVideo");

        page.WaitForAssertion(() => Assert.Contains("Site induction", page.Markup));
        // The video source's src is fetched through the signed-in client.
        var clip = await Client.GetByteArrayAsync(page.Find("video source").GetAttribute("src"));
        // The clip must hold the ASCII text ftyp in its four bytes from offset 4.
        Assert.Equal("ftyp", Encoding.ASCII.GetString(clip, 4, 4));
    }
}
