/*
 * Renders a string drop-down inside a cascading services wrapper, opens its list by clicking the
 * container, picks the last option with a mouse-down, and checks the callback value, that the list
 * closes and that the chosen text shows in the selection. The constructor registers the root
 * component and fixes the answer to the bounds lookup made through JS interop.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Velvobex.Portal.Blazor.Shared.Components.Inputs;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.RootComponent;

namespace Velvobex.Tests.Shared;

/// <summary>The drop-down select opens its list (in the page's root component) and picks an item.</summary>
public class DynamicSelectTests : SharedLibraryContext
{
    public DynamicSelectTests()
    {
        Services.AddRootComponent();
        // The matcher accepts any arguments, so every bounds call gets the same 200 by 30
        // rectangle instead of the default value loose mode gives unplanned calls.
        JSInterop.Setup<BoundingClientRect>("window.VelvobexComponent.GetBounds", _ => true)
            .SetResult(new BoundingClientRect { Width = 200, Height = 30 });
    }

    [Fact]
    public async Task Picking_an_item_sets_the_bound_value()
    {
        // The selection callback completes this source, so the test awaits the pick instead of
        // polling for it.
        var picked = new TaskCompletionSource<string>();
        var page = Render<CascadingServices>(p => p.Add(s => s.ChildContent, (RenderFragment)(b =>
        {
            b.OpenComponent<DynamicSelect<string>>(0);
            b.AddAttribute(1, "Items", new[] { "Leeds", "York" });
            b.AddAttribute(4, "Item", (RenderFragment<string>)(t => c => c.AddContent(5, t)));
            // A plain substring match, which is case-sensitive.
            b.AddAttribute(6, "SearchFilter", new Func<string, string, bool>((t, text) => t.Contains(text)));
            b.AddAttribute(7, "OnSelectedItemChanged", EventCallback.Factory.Create<string>(this, t => picked.TrySetResult(t)));
            b.CloseComponent();
        })));

        page.Find(".select2.select2-container").Click();
        // The last option is York, the second of the two items; the pick is made on mouse-down,
        // not on click.
        page.WaitForElement("li[role=option]:last-child").MouseDown();

        Assert.Equal("York", await picked.Task.WaitAsync(TimeSpan.FromSeconds(5)));
        // The list closes after the pick is handled, so the check is retried until it passes.
        page.WaitForAssertion(() => Assert.Empty(page.FindAll("li[role=option]")));
        Assert.Contains("York", page.Find(".select2-selection__rendered").TextContent);
    }
}
