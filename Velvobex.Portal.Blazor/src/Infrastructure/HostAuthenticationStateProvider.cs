using System.Security.Claims;
using Microsoft.AspNetCore.Components.Authorization;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Queries;
using Velvobex.Portal.ServiceModel.Infrastructure;
using VelvobexClaimTypes = Velvobex.Portal.ServiceModel.Types.ClaimTypes;

namespace Velvobex.Portal.Blazor.Shared.Infrastructure;

/// <summary>
/// The signed-in user as the API server's cookie session knows it. The state is asked for once and
/// kept until Reset; a user whose password has expired raises PasswordExpired, also to a handler
/// that subscribes after the state was loaded.
/// </summary>
public class HostAuthenticationStateProvider : AuthenticationStateProvider
{
    private static readonly AuthenticationState Anonymous = new(new ClaimsPrincipal(new VelvobexIdentity()));

    private readonly JsonHttpClient _client;
    private Task<AuthenticationState> _state;

    public HostAuthenticationStateProvider(JsonHttpClient client)
    {
        _client = client;
    }

    private EventHandler _passwordExpired;
    private bool _expired;

    public event EventHandler PasswordExpired
    {
        add
        {
            _passwordExpired += value;
            if (_expired)
                value(this, EventArgs.Empty);
        }
        remove => _passwordExpired -= value;
    }

    public override Task<AuthenticationState> GetAuthenticationStateAsync() => _state ??= LoadAsync();

    /// <summary>Forgets the user, after a sign-in or sign-out; with render the app is told at once.</summary>
    public Task Reset(bool render)
    {
        _state = null;
        if (render)
            NotifyAuthenticationStateChanged(GetAuthenticationStateAsync());
        return Task.CompletedTask;
    }

    private async Task<AuthenticationState> LoadAsync()
    {
        AuthenticatedUserModel user;
        try
        {
            user = await _client.GetAsync<AuthenticatedUserModel>(new GetAuthenticatedUser());
        }
        catch (ServiceStack.WebServiceException)
        {
            return Anonymous;
        }

        if (user == null || !user.IsAuthenticated)
            return Anonymous;

        var claims = new List<Claim>
        {
            new(ClaimTypes.Name, user.UserName ?? ""),
            new(VelvobexClaimTypes.UserId, user.UserId ?? user.Id ?? ""),
            new(VelvobexClaimTypes.CustomerId, user.CustomerId ?? ""),
            new(VelvobexClaimTypes.FirstName, user.FirstName ?? user.Profile?.FirstName ?? ""),
            new(VelvobexClaimTypes.LastName, user.LastName ?? user.Profile?.LastName ?? ""),
            new(VelvobexClaimTypes.FullName, user.FullName ?? ""),
            new(ClaimTypes.Email, user.Email ?? ""),
        };
        claims.AddRange((user.Roles ?? new()).Select(role => new Claim(ClaimTypes.Role, role)));

        _expired = user.PasswordExpired || user.PasswordChangeRequired;
        if (_expired)
            _passwordExpired?.Invoke(this, EventArgs.Empty);

        return new AuthenticationState(new ClaimsPrincipal(new VelvobexIdentity(claims, user.AuthProvider ?? "credentials")));
    }
}
