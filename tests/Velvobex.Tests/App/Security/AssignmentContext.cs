using Bunit;
using Velvobex.Portal.Blazor.Shared.Components.Inputs;

namespace Velvobex.Tests.App.Security;

/// <summary>An admin entry whose dialogs assign items with a dual list box, and whose saves are checked on the server.</summary>
public abstract class AssignmentContext : AdminModalContext
{
    /// <summary>Moves the item across the dialog's dual list box of T (back: from the right), as picking it in its list and clicking the arrow does.</summary>
    protected async Task Assign<T>(string name, bool back = false)
    {
        await Shows(name);
        var box = Host.FindComponent<DualListbox<T>>();
        var option = box.FindAll("option").First(o => o.TextContent.Trim() == name);
        JSInterop.Setup<List<string>>("VelvobexGetSelectedValues", _ => true).SetResult(new() { option.GetAttribute("value") });
        await Act(() => box.FindAll("select")[back ? 1 : 0].ChangeAsync(new()));
        await Act(() => box.FindAll("button")[back ? 2 : 1].ClickAsync(new()));
    }

    /// <summary>Waits until the server answers as the job should have left it.</summary>
    protected static async Task Eventually(Func<Task<bool>> done)
    {
        for (var tries = 0; tries < 50 && !await done(); tries++)
            await Task.Delay(200);
        Assert.True(await done());
    }

    /// <summary>Clicks the item of the row's menu.</summary>
    protected Task RowAction(string row, string item) =>
        Act(() => Host.FindAll("tr").First(r => r.TextContent.Contains(row)).QuerySelectorAll("span").First(s => s.TextContent.Trim() == item).ClickAsync(new()));
}
