/*
 * Renders the account activation page under a dialog host and checks, through the dialogs the page
 * raises, that a known link activates the account and is then used up, and that an unknown link is
 * refused. The host is rendered before the page so the page's dialogs have a place to appear, and
 * every check polls the markup because activation finishes asynchronously.
 */
using Bunit;
using Bunit.TestDoubles;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Velvobex.Portal.Blazor.Pages;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Queries;

namespace Velvobex.Tests.App.Portal;

/// <summary>Activating an account from the e-mail link (/Account/Activate/{id}), signed out.</summary>
public class ActivateTests : AppContext
{
    private const string Link = "f0000000-0000-4000-8000-000000000001";

    /// <summary>
    /// Returns the host rather than the page because the messages for the link appear in the host's
    /// dialog.
    /// </summary>
    private IRenderedComponent<Modal> Open(string activationId)
    {
        var host = Render<Modal>();
        Render<Activate>(p => p.Add(a => a.ActivationId, activationId));
        return host;
    }

    [Fact]
    public async Task A_valid_link_activates_the_account_once_and_restarts_the_app()
    {
        var host = Render<Modal>();
        var page = Render<Activate>(p => p.Add(a => a.ActivationId, Link));

        host.WaitForAssertion(() => Assert.Contains("You account has been activated.", host.Markup), TimeSpan.FromSeconds(10));
        // Confirms with the first button whose text starts with "Yes" or "OK", whichever the
        // dialog offers.
        host.FindAll("button").First(b => b.TextContent.StartsWith("Yes") || b.TextContent.StartsWith("OK")).Click();

        // The cast gives access to History; a ForceLoad entry to the empty URI is the full reload
        // of the app.
        var nav = (BunitNavigationManager)Services.GetRequiredService<NavigationManager>();
        // The page renders once its activation has run to the end; the dialog host may not render again.
        page.WaitForAssertion(() => Assert.Contains(nav.History, h => h.Options.ForceLoad && h.Uri == ""), TimeSpan.FromSeconds(10));
        // A null answer for the same link after activation shows that it cannot activate a second
        // time.
        Assert.Null(await Client.GetAsync<ActivationLinkModel>(new GetActivationLink { ActivationId = Link }));
    }

    [Fact]
    public void An_unknown_link_is_refused_in_a_dialog()
    {
        var host = Open("f0000000-0000-4000-8000-0000000000ff");

        host.WaitForAssertion(() => Assert.Contains("Activation Link is not valid.", host.Markup), TimeSpan.FromSeconds(10));
        // Guards against the refusal appearing beside a success message.
        Assert.DoesNotContain("activated", host.Markup);
    }
}
