// Part of the stand-in for the portal's API server: credentials sign-in and sign-out as a cookie session.
using System.Security.Claims;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using ServiceStack;
using ServiceStack.Text;

namespace Velvobex.PortalServer;

public static class Auth
{
    public static void MapAuth(this WebApplication app)
    {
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
            var claims = new List<Claim> { new(ClaimTypes.Name, user.UserName), new(ClaimTypes.NameIdentifier, user.UserId ?? "") };
            claims.AddRange((user.Roles ?? new()).Select(r => new Claim(ClaimTypes.Role, r)));
            await ctx.SignInAsync(CookieAuthenticationDefaults.AuthenticationScheme,
                new ClaimsPrincipal(new ClaimsIdentity(claims, CookieAuthenticationDefaults.AuthenticationScheme)));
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
}
