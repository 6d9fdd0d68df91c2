/*
 * Copies text by calling the browser's navigator.clipboard.writeText through the JS runtime,
 * returning its completion as a Task.
 */
using Microsoft.JSInterop;

namespace Velvobex.Portal.Blazor.Shared.Infrastructure;

/// <summary>Puts text on the browser's clipboard.</summary>
public class ClipboardService : IClipboardService
{
    private readonly IJSRuntime _jsRuntime;

    public ClipboardService(IJSRuntime jsRuntime)
    {
        _jsRuntime = jsRuntime;
    }

    public Task CopyToClipboard(string text) => _jsRuntime.InvokeVoidAsync("navigator.clipboard.writeText", text).AsTask();
}
