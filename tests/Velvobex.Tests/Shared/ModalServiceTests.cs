/*
 * Tests how a confirm dialog shown through the modal service resolves its result: Yes gives data
 * true and No gives false, while navigating away or clicking the backdrop cancels it. A backdrop
 * click is ignored when background cancel is disabled, or when the mouse went down inside the
 * dialog. Open renders the Modal host, shows the dialog through the service and waits until its
 * message appears, so every test starts with one visible dialog.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;
using Velvobex.Portal.Blazor.Shared.Components.Modals;

namespace Velvobex.Tests.Shared;

/// <summary>The modal service opens a component in the Modal host and hands back how it closed.</summary>
public class ModalServiceTests : SharedLibraryContext
{
    private IModalService Modals => Services.GetRequiredService<IModalService>();

    private (IRenderedComponent<Modal> host, IModalReference modal) Open(ModalOptions options = null)
    {
        // The host has to be rendered for the dialog shown below to appear in its markup, which
        // the wait checks.
        var host = Render<Modal>();
        var modal = Modals.Show<ConfirmModal>("Delete", new { Title = "Delete", Message = "Delete the item?", UseStandardModal = true }, options);
        host.WaitForAssertion(() => Assert.Contains("Delete the item?", host.Markup));
        return (host, modal);
    }

    [Fact]
    public async Task Confirming_closes_the_modal_with_its_result()
    {
        var (host, modal) = Open();

        host.FindAll("button").Single(b => b.TextContent.StartsWith("Yes")).Click();

        var result = await modal.Result;
        Assert.False(result.Cancelled);
        Assert.Equal(true, result.Data);
        host.WaitForAssertion(() => Assert.DoesNotContain("Delete the item?", host.Markup));
    }

    [Fact]
    public async Task Answering_no_closes_the_modal_with_false()
    {
        var (host, modal) = Open();

        host.FindAll("button").Single(b => b.TextContent.StartsWith("No")).Click();

        var result = await modal.Result;
        Assert.False(result.Cancelled);
        Assert.Equal(false, result.Data);
    }

    [Fact]
    public async Task Navigating_to_a_page_cancels_the_open_dialog()
    {
        var (host, modal) = Open();

        // Any navigation through the navigation manager is expected to cancel the dialog; the
        // target path itself is not checked.
        Services.GetRequiredService<NavigationManager>().NavigateTo("/PinAnchoring/true/1");

        // The timeout makes the test fail after five seconds instead of hanging if the dialog is
        // never cancelled.
        Assert.True((await modal.Result.WaitAsync(TimeSpan.FromSeconds(5))).Cancelled);
        host.WaitForAssertion(() => Assert.DoesNotContain("Delete the item?", host.Markup));
    }

    [Fact]
    public async Task A_click_beside_the_dialog_cancels_it()
    {
        var (host, modal) = Open();

        // A backdrop cancel takes both a press and a click on the backdrop element.
        host.Find("div.modal").MouseDown();
        host.Find("div.modal").Click();

        Assert.True((await modal.Result).Cancelled);
    }

    [Fact]
    public void A_press_in_the_dialog_clears_an_earlier_press_beside_it()
    {
        var (host, modal) = Open();

        host.Find("div.modal").MouseDown();
        // The press moves onto a button inside the dialog before the click lands on the backdrop,
        // so the earlier backdrop press must no longer count.
        host.FindAll("button").Single(b => b.TextContent.StartsWith("No")).MouseDown();
        host.Find("div.modal").Click();

        // A pending result means the dialog is still open.
        Assert.False(modal.Result.IsCompleted);
    }

    [Fact]
    public void A_click_beside_the_dialog_is_ignored_when_background_cancel_is_disabled()
    {
        var (host, modal) = Open(new ModalOptions { DisableBackgroundCancel = true });

        host.Find("div.modal").MouseDown();
        host.Find("div.modal").Click();

        Assert.False(modal.Result.IsCompleted);
        Assert.Contains("Delete the item?", host.Markup);
    }
}
