using Bunit;
using Microsoft.AspNetCore.Components;

namespace Velvobex.Tests.App;

internal static class Settling
{
    /// <summary>Waits until the screen stops changing: pages that reload in the background render again after each action.</summary>
    public static void Settle<T>(this IRenderedComponent<T> page) where T : IComponent
    {
        for (var (markup, still) = ("", 0); still < 3; Thread.Sleep(150))
            (markup, still) = markup == page.Markup ? (markup, still + 1) : (page.Markup, 0);
    }
}
