/*
 * Opens the look-ups list and double-clicks the High risk row; the dialog that opens must hold an
 * input whose value is HIGH.
 */
using Bunit;
using Velvobex.Portal.Blazor.Modals.Administration.Settings;

namespace Velvobex.Tests.App.AdminData;

/// <summary>Look Ups: editing opens the dialog filled with the look-up.</summary>
public class LookUpsTests : AdminModalContext
{
    [Fact]
    public async Task Editing_a_look_up_opens_its_dialog_filled()
    {
        await Open<LookUpsModal>();
        See("High risk");

        // Retried until the row exists and takes the double-click.
        Host.WaitForAssertion(() => Host.FindAll("tr").First(r => r.TextContent.Contains("High risk")).DoubleClick(), Wait);

        var dialog = Dialog<LookUpModal>();
        dialog.WaitForAssertion(() => Assert.Contains(dialog.FindAll("input"), i => i.GetAttribute("value") == "HIGH"), Wait);
    }
}
