/*
 * Renders the surveys page on its own, signed in as the administrator, and checks the row order
 * and a template's combined label.
 */
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using Velvobex.Portal.Blazor.Pages.Survey;

namespace Velvobex.Tests.App.Survey;

/// <summary>The surveys list (/Survey/Headers) against the stand-in server.</summary>
public class SurveyHeadersTests : AppContext
{
    [Fact]
    public async Task The_list_shows_the_surveys_newest_first()
    {
        await SignIn("admin@velvobex.test", "admin");
        var page = Render<SurveyHeaders>();
        page.WaitForAssertion(() => Assert.Contains("S-1001", page.Markup), TimeSpan.FromSeconds(10));
        // S-1002 appearing earlier in the markup than S-1001 is how the test reads "newest first".
        Assert.True(page.Markup.IndexOf("S-1002") < page.Markup.IndexOf("S-1001"));
        Assert.Contains("Legionella risk, Plant room", page.Markup);
    }
}
