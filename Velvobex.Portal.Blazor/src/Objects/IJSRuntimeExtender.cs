/*
 * Extension methods that let any IJSRuntime show a browser alert or write to the browser console
 * by calling the global JavaScript alert and console.log functions.
 */
using Microsoft.JSInterop;

namespace Velvobex.Portal.Blazor.Objects
{
    public static class IJSRuntimeExtender
    {
        public async static Task Alert(this IJSRuntime runtime, string buf)
        {
            await runtime.InvokeVoidAsync("alert", buf);
        }
        public async static Task Alert(this IJSRuntime runtime, Exception ex)
        {
            // The whole ToString text, including stack trace and inner exceptions, goes into the
            // alert.
            await runtime.InvokeVoidAsync("alert", $"An error occurred --> {ex.ToString()}");
        }
        public async static Task LogConsole(this IJSRuntime runtime, Func<string> buf)
        {
            // The delegate runs on each call, before the interop call starts.
            string body = buf();
            await runtime.InvokeVoidAsync("console.log", body);
        }
    }
}
