// Part of the stand-in for the portal's API server: credentials sign-in (with the user's time-based
// 2FA code once registered) and sign-out as a cookie session, whose claims also keep the session's
// impersonation.
using System.Security.Claims;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using ServiceStack;
using ServiceStack.Text;

namespace Velvobex.PortalServer;

public static class Auth
{
    /// <summary>Claim naming the customer the session impersonates.</summary>
    public const string ImpersonatedCustomer = "impersonated-customer";

    /// <summary>Claim naming the user who impersonates the session's user.</summary>
    public const string Impersonator = "impersonator";

    private static readonly AsyncLocal<HttpContext> current = new();

    /// <summary>The request being answered, for the handlers that read or change its session.</summary>
    public static HttpContext Current => current.Value;

    /// <summary>The customer the session acts for: the one it impersonates, else the user's own.</summary>
    public static string CustomerOf(SeedUser user) => Current?.User?.FindFirst(ImpersonatedCustomer)?.Value ?? user?.CustomerId;

    public static void MapAuth(this WebApplication app)
    {
        app.Use((ctx, next) =>
        {
            current.Value = ctx;
            return next(ctx);
        });
        app.MapMethods("/api/auth", new[] { "GET", "POST" }, (HttpContext ctx) => Authenticate(ctx, null));
        app.MapMethods("/api/auth/{provider}", new[] { "GET", "POST" }, (HttpContext ctx, string provider) => Authenticate(ctx, provider));
    }

    private static async Task Authenticate(HttpContext ctx, string provider)
    {
        var request = ctx.Request.HasJsonContentType()
            ? JsonSerializer.DeserializeFromString<Authenticate>(await new StreamReader(ctx.Request.Body).ReadToEndAsync()) ?? new()
            : new Authenticate { UserName = ctx.Request.Query["UserName"], Password = ctx.Request.Query["Password"] };
        provider ??= request.provider;
        var store = ctx.RequestServices.GetRequiredService<Store>();

        if (string.Equals(provider, "logout", StringComparison.OrdinalIgnoreCase))
        {
            await ctx.SignOutAsync(CookieAuthenticationDefaults.AuthenticationScheme);
            await ApiError.WriteJson(ctx, new AuthenticateResponse());
            return;
        }

        SeedUser user;
        if (string.IsNullOrEmpty(provider) && string.IsNullOrEmpty(request.UserName))
        {
            // No credentials: answers for the session, as the portal's server does.
            user = ctx.User.Identity?.IsAuthenticated == true ? store.FindUser(ctx.User.Identity.Name) : null;
            if (user == null)
            {
                await ApiError.Write(ctx, 401, new ResponseStatus("Unauthorized", "Not signed in."));
                return;
            }
        }
        else if (provider is null or "credentials")
        {
            user = store.FindUser(request.UserName);
            if (user == null || user.Password != request.Password || user.Disabled != null)
            {
                await ApiError.Write(ctx, 401, new ResponseStatus("Unauthorized", "Invalid UserName or Password"));
                return;
            }
            if (user.HasTwoFactor && !TwoFactor.Verify(user.TwoFactorSecret, request.AccessToken))
            {
                await ApiError.Write(ctx, 401, string.IsNullOrEmpty(request.AccessToken)
                    ? new ResponseStatus("Unauthorized", Velvobex.Portal.ServiceModel.Domain.Authentication.AuthenticationError.Requires2FA)
                    : new ResponseStatus("Unauthorized", "2FA code invalid. Please verify and re-enter."));
                return;
            }
            await SignIn(ctx, user);
        }
        else
        {
            await ApiError.Write(ctx, 501, new ResponseStatus("NotImplemented", $"The stand-in server has no sign-in provider '{provider}'."));
            return;
        }

        await ApiError.WriteJson(ctx, new AuthenticateResponse
        {
            UserId = user.UserId,
            SessionId = Guid.NewGuid().ToString("n"),
            UserName = user.UserName,
            DisplayName = user.FullName ?? user.UserName,
        });
    }

    /// <summary>Starts the session of the user, with the session's other claims (its impersonation).</summary>
    public static Task SignIn(HttpContext ctx, SeedUser user, params Claim[] session)
    {
        var claims = new List<Claim> { new(ClaimTypes.Name, user.UserName), new(ClaimTypes.NameIdentifier, user.UserId ?? "") };
        claims.AddRange((user.Roles ?? new()).Select(r => new Claim(ClaimTypes.Role, r)));
        claims.AddRange(session);
        return ctx.SignInAsync(CookieAuthenticationDefaults.AuthenticationScheme,
            new ClaimsPrincipal(new ClaimsIdentity(claims, CookieAuthenticationDefaults.AuthenticationScheme)));
    }
}
