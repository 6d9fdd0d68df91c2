using System.Reflection;
using System.Text;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Velvobex.Portal.Blazor.Infrastructure;
using Velvobex.Portal.Blazor.Shared;
using Velvobex.Portal.Blazor.Shared.Components.Widgets;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Queries;
using Velvobex.Portal.ServiceModel.Domain.Content.Models;
using Velvobex.Portal.ServiceModel.Domain.Content.Models.ContentTypes;
using Velvobex.Portal.ServiceModel.Domain.Content.Queries;

namespace Velvobex.Tests.App.Content;

/// <summary>The seeded side menu and the pages it leads to (a widget page, a video page), as the app's router shows them.</summary>
public class ContentPagesTests : AppContext
{
    private const string Noticeboard = "15a00000-0000-4000-8000-000000000104";

    private NavigationManager Nav => Services.GetRequiredService<NavigationManager>();

    /// <summary>The app's router under the signed-in user and the design-mode editor, at the address.</summary>
    private async Task<IRenderedComponent<CascadingEditor>> Open(string address, bool design = false)
    {
        var state = await Services.GetRequiredService<AuthenticationStateProvider>().GetAuthenticationStateAsync();
        Nav.NavigateTo(address);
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
        menu.WaitForAssertion(() => Assert.Contains("Navigation editor", menu.Markup));
        string[] entries = ["Reports", "Fire door inspections", "Estate overview", "Site noticeboard", "Induction video", "Navigation editor"];
        Assert.All(entries, e => Assert.Contains(menu.FindAll("a span"), s => s.TextContent == e));

        // The menu renders again once the signed-in user's state arrives: click the entry as it then stands.
        menu.WaitForAssertion(() =>
        {
            menu.FindAll("a").First(a => a.TextContent.Trim() == "Fire door inspections").Click();
            Assert.EndsWith("/Portal/Content/15a00000-0000-4000-8000-000000000102", Nav.Uri);
        });
        menu.FindAll("a").First(a => a.TextContent.Trim() == "Site noticeboard").Click();
        Assert.EndsWith("/Pages/Noticeboard", Nav.Uri);
    }

    [Fact]
    public async Task A_widget_page_saves_its_widgets_roles_and_dates_and_shows_them_again()
    {
        await SignIn("admin@velvobex.test", "admin");
        var page = await Open("/Pages/Noticeboard", design: true);
        page.WaitForAssertion(() => Assert.Contains("Site Manager", page.Markup));
        page.Settle();

        page.FindAll("a.dropdown-item").Single(a => a.TextContent == "Html Widget").Click();
        page.Find("input[id='7e000000-0000-4000-8000-000000000001']").Change(true);
        var dates = page.FindAll("input[type=date]");
        dates[0].Change("2024-01-01");
        page.FindAll("input[type=date]")[1].Change("2099-12-31");
        page.FindAll("a.navbar-nav-link").Single(a => a.TextContent.Contains("Save")).Click();
        page.WaitForAssertion(() => Assert.Contains(((Bunit.TestDoubles.BunitNavigationManager)Nav).History, h => h.Options.ForceLoad));

        var saved = (await Client.GetAsync(new GetContent())).Results.Single(c => c.Id == Noticeboard);
        Assert.Contains("HtmlWidget", (string)saved.GetContent<PageContent>().Parameters["Widgets"]);
        Assert.Equal(new DateTimeOffset(2099, 12, 31, 0, 0, 0, TimeSpan.Zero), saved.Expires);
        var roles = await Client.GetAsync(new GetRolesByContent { SelectedContentId = Noticeboard, Assigned = true });
        Assert.Equal(new[] { "Site Manager" }, roles.Results.Select(r => r.Name));

        var reloaded = await Open("/Pages/Noticeboard");
        reloaded.WaitForAssertion(() => Assert.Single(reloaded.FindAll(".grid-stack-item")));
    }

    [Fact]
    public async Task A_video_page_plays_its_stored_clip()
    {
        await SignIn("admin@velvobex.test", "admin");
        var page = await Open("/Pages/InductionVideo");

        page.WaitForAssertion(() => Assert.Contains("Site induction", page.Markup));
        var clip = await Client.GetByteArrayAsync(page.Find("video source").GetAttribute("src"));
        Assert.Equal("ftyp", Encoding.ASCII.GetString(clip, 4, 4));
    }
}
