/*
 * A pipeline handler that counts each request in with the spinner service before sending it, and
 * counts it out afterwards.
 */
namespace Velvobex.Portal.Blazor.Shared.Infrastructure;

/// <summary>Shows the loader overlay while each request of the app's JsonHttpClient runs.</summary>
public class AutoClientInjectionHandler : DelegatingHandler
{
    private readonly ClientInjectionService _spinner;

    public AutoClientInjectionHandler(ClientInjectionService spinner)
    {
        _spinner = spinner;
    }

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        _spinner.Show();
        try
        {
            return await base.SendAsync(request, cancellationToken);
        }
        finally
        {
            // In finally, so a failed or cancelled request still lowers the count and the overlay
            // can hide.
            _spinner.Hide();
        }
    }
}
