/*
 * Reads and writes browser cookies by evaluating script against document.cookie through the JS
 * runtime. SetValue writes one encoded pair with an optional expiry and the root path, and
 * GetValue scans the pairs for the first whose encoded name matches.
 */
using Microsoft.JSInterop;

namespace Velvobex.Portal.Blazor.Shared.Components
{
    /// <summary>
    /// Browser cookies through document.cookie. Keys and values are URI-encoded; a cookie set
    /// without days lasts as long as the browser session.
    /// </summary>
    public class Cookie : ICookie
    {
        private readonly IJSRuntime _jsRuntime;

        public Cookie(IJSRuntime jsRuntime)
        {
            _jsRuntime = jsRuntime;
        }

        public async Task SetValue(string key, string value, int? days = null)
        {
            // Format "R" gives the RFC 1123 date cookies expect, in GMT; a null days leaves
            // expires out.
            var expires = days.HasValue ? "; expires=" + DateTime.UtcNow.AddDays(days.Value).ToString("R") : "";
            var cookie = $"{Uri.EscapeDataString(key)}={Uri.EscapeDataString(value ?? "")}{expires}; path=/";
            await _jsRuntime.InvokeVoidAsync("eval", $"document.cookie = \"{cookie}\"");
        }

        public async Task<string> GetValue(string key, string def = "")
        {
            var cookies = await _jsRuntime.InvokeAsync<string>("eval", "document.cookie");
            var name = Uri.EscapeDataString(key) + "=";
            // The name carries its '=', so key "a" does not match a cookie "ab=1".
            var found = (cookies ?? "").Split(';').Select(c => c.Trim()).FirstOrDefault(c => c.StartsWith(name, StringComparison.Ordinal));
            return found == null ? def : Uri.UnescapeDataString(found.Substring(name.Length));
        }
    }
}
