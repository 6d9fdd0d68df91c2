using Bunit;
using Microsoft.AspNetCore.Components;

namespace Velvobex.Tests.App;

internal static class Settling
{
    /// <summary>Waits until the screen stops changing: pages that reload in the background render again after each action.</summary>
    public static void Settle<T>(this IRenderedComponent<T> page) where T : IComponent
    {
        for (var markup = ""; markup != page.Markup; Thread.Sleep(150))
            markup = page.Markup;
    }
}
