using Bunit;
using Velvobex.Portal.ServiceModel.Domain.Billing.Models;
using Velvobex.Portal.ServiceModel.Domain.Billing.Queries;

namespace Velvobex.Tests.App.Customer;

/// <summary>The Customer entries of Administration, opened as the hub opens them, with their tabs and unlabelled inputs.</summary>
public abstract class CustomerContext : Security.AdminModalContext
{
    /// <summary>Selects the dialog's tab of that title.</summary>
    protected Task Tab(string title) => Press(title, "a.nav-link");

    /// <summary>Types the value into the input that matches the selector at that place, again if a load overwrote it.</summary>
    protected Task Type(string selector, int at, string value) => Host.WaitForAssertionAsync(() =>
    {
        if (Host.FindAll(selector)[at].GetAttribute("value") != value)
            Act(() => Host.FindAll(selector)[at].ChangeAsync(new() { Value = value })).GetAwaiter().GetResult();
        Assert.Equal(value, Host.FindAll(selector)[at].GetAttribute("value"));
    }, TimeSpan.FromSeconds(10));

    /// <summary>Clicks the button (or other element) whose text is the label, once the screen shows it.</summary>
    protected async Task Press(string label, string selector = "button")
    {
        await Host.WaitForAssertionAsync(() => Assert.Contains(Host.FindAll(selector), b => b.TextContent.Trim() == label), TimeSpan.FromSeconds(10));
        await Act(() => Host.FindAll(selector).First(b => b.TextContent.Trim() == label).ClickAsync(new()));
    }

    /// <summary>Types the value into the input under the label, again if a load overwrote it.</summary>
    protected Task Enter(string label, string value) => Type($"input", Host.FindAll("input").ToList()
        .FindIndex(i => i.ParentElement.Children.Any(l => l.TextContent.Trim() == label)), value);

    /// <summary>Waits until the server shows what the screen's action did.</summary>
    protected static async Task Until(Func<Task<bool>> done)
    {
        for (var tries = 0; !await done(); tries++)
        {
            Assert.True(tries < 100, "The server never showed the change.");
            await Task.Delay(100);
        }
    }

    protected Task<BillingDetailsExtended> Billing() => Client.GetAsync(new GetBillingDetailsRequestWeb());
}
