/*
 * Gives the survey action tests one shared screen. OpenList signs in, then renders a fragment that
 * holds a Modal host next to the SurveyHeaders page, both inside a cascading authentication state,
 * and waits until the rows load. The helpers find rows, menu entries and buttons by their visible,
 * trimmed text. They call Settle on the screen before each lookup.
 */
using Bunit;
using Bunit.Rendering;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Velvobex.Portal.Blazor.Pages.Survey;
using Velvobex.Portal.Blazor.Shared.Components.Modal;

namespace Velvobex.Tests.App.Survey;

/// <summary>
/// /Survey/Headers as the App shows it: signed in, under the authentication state, beside the modal
/// host its row actions open their dialogs in.
/// </summary>
public abstract class SurveyListContext : AppContext
{
    protected IRenderedComponent<ContainerFragment> Screen { get; private set; }

    protected async Task OpenList(string userName = "admin@velvobex.test", string password = "admin")
    {
        await SignIn(userName, password);
        // The task itself is cascaded rather than awaited, because the cascading value is typed as
        // Task<AuthenticationState>.
        var state = Services.GetRequiredService<AuthenticationStateProvider>().GetAuthenticationStateAsync();
        Screen = Render(b =>
        {
            b.OpenComponent<CascadingValue<Task<AuthenticationState>>>(0);
            b.AddAttribute(1, "Value", state);
            b.AddAttribute(2, "ChildContent", (RenderFragment)(c =>
            {
                // Row actions open their dialogs in this Modal, so it has to render in the same
                // tree as the page.
                c.OpenComponent<Modal>(3);
                c.CloseComponent();
                c.OpenComponent<SurveyHeaders>(4);
                c.CloseComponent();
            }));
            b.CloseComponent();
        });
        // S-1601 showing up is the sign that the rows have loaded.
        Shows("S-1601");
        Screen.Settle();
    }

    protected void Shows(string text) => Screen.WaitForAssertion(() => Assert.Contains(text, Screen.Markup));

    /// <summary>
    /// Matches by substring and takes the first match; it throws if no row contains the number.
    /// </summary>
    protected AngleSharp.Dom.IElement Row(string surveyNumber) => Screen.FindAll("tbody tr").First(r => r.TextContent.Contains(surveyNumber));

    /// <summary>Picks the entry of the survey's row menu.</summary>
    protected void Menu(string surveyNumber, string entry)
    {
        Screen.Settle();
        // Entries are compared exactly after trimming, so a partial label finds nothing and
        // throws.
        Row(surveyNumber).QuerySelectorAll(".dropdown-item").First(i => i.TextContent.Trim() == entry).Click();
    }

    protected void Click(string text, string selector = "button")
    {
        Screen.Settle();
        Screen.FindAll(selector).First(b => b.TextContent.Trim() == text).Click();
    }
}
