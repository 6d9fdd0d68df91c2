using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Velvobex.Portal.Blazor.Shared.Components.RootComponent;
using Velvobex.Portal.Blazor.Shared.Components.RootComponent.Services;
using Velvobex.Portal.ServiceModel.Domain.Billing.Models;
using Velvobex.Portal.ServiceModel.Domain.Billing.Queries;

namespace Velvobex.Tests.App.Customer;

/// <summary>The Customer entries of Administration, opened as the hub opens them, with their tabs and unlabelled inputs.</summary>
public abstract class CustomerContext : Security.AdminModalContext
{
    /// <summary>Selects the dialog's tab of that title.</summary>
    protected Task Tab(string title) => Press(title, "a.nav-link");

    /// <summary>Types the value into the input that matches the selector at that place, again if a load overwrote it.</summary>
    protected Task Type(string selector, int at, string value) => Type(() => Host.FindAll(selector)[at], value);

    /// <summary>Types the value into the input under the label, again if a load overwrote it.</summary>
    protected Task Enter(string label, string value) =>
        Type(() => Host.FindAll("input").First(i => i.ParentElement.Children.Any(l => l.TextContent.Trim() == label)), value);

    private Task Type(Func<AngleSharp.Dom.IElement> input, string value) => Host.WaitForAssertionAsync(() =>
    {
        if (input().GetAttribute("value") != value)
            Act(() => input().ChangeAsync(new() { Value = value })).GetAwaiter().GetResult();
        Assert.Equal(value, input().GetAttribute("value"));
    }, TimeSpan.FromSeconds(10));

    /// <summary>Clicks the button (or other element) whose text is the label, once the screen shows it.</summary>
    protected async Task Press(string label, string selector = "button")
    {
        await Host.WaitForAssertionAsync(() => Assert.Contains(Host.FindAll(selector), b => b.TextContent.Trim() == label), TimeSpan.FromSeconds(10));
        await Act(() => Host.FindAll(selector).First(b => b.TextContent.Trim() == label).ClickAsync(new()));
    }

    private IRenderedComponent<RootComponent> _root;

    /// <summary>Opens the dialog's drop-down at that place and picks the item, in the root component the list opens in.</summary>
    protected async Task Pick(int select, string item)
    {
        // The list opens at the select's size, which the page's script measures.
        JSInterop.Setup<BoundingClientRect>("window.VelvobexComponent.GetBounds", _ => true).SetResult(new BoundingClientRect());
        _root ??= Render<CascadingValue<IRootComponentService>>(p => p
            .Add(c => c.Value, Services.GetRequiredService<IRootComponentService>()).AddChildContent<RootComponent>()).FindComponent<RootComponent>();
        await Host.WaitForAssertionAsync(() => Assert.True(Host.FindAll(".select2-container").Count > select), TimeSpan.FromSeconds(10));
        await Act(() => Host.FindAll(".select2-container")[select].ClickAsync(new()));
        await _root.WaitForAssertionAsync(() => Assert.Contains(_root.FindAll("li.select2-results__option"), o => o.TextContent.Trim() == item), TimeSpan.FromSeconds(10));
        await Act(() => _root.FindAll("li.select2-results__option").First(o => o.TextContent.Trim() == item).MouseDownAsync(new()));
        // The select tells its dialog once its list has closed: the dialog settles after that.
        await Host.WaitForAssertionAsync(() => Assert.Contains(item, Host.FindAll(".select2-selection__rendered")[select].TextContent), TimeSpan.FromSeconds(10));
        Host.Settle();
    }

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
