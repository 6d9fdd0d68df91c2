// Part of the stand-in for the portal's API server: the account and shell requests — the current
// user and customer as the session sees them, customer and user impersonation (kept on the session),
// two-factor registration, password reset links and changes, forced password changes, and the
// designer's restart. No e-mail is sent: a reset link is written to the server's console.
using System.Security.Claims;
using System.Security.Cryptography;
using ServiceStack;
using Velvobex.Portal.ServiceModel.Domain.Application.Commands;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Commands;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Queries;
using Velvobex.Portal.ServiceModel.Domain.Customer.Commands;
using Velvobex.Portal.ServiceModel.Domain.Customer.Models;
using Velvobex.Portal.ServiceModel.Domain.Customer.Queries;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.PortalServer;

/// <summary>A seeded user's account state beyond its profile.</summary>
public partial class SeedUser
{
    /// <summary>The base32 secret of the user's authenticator: issued on registration, in force once HasTwoFactor.</summary>
    public string TwoFactorSecret { get; set; }

    /// <summary>The user's password reset link: the last one created.</summary>
    public Guid? ResetLinkId { get; set; }
}

public class Account(Store store) : IHandler
{
    public bool TryAnswer(object request, SeedUser user, out object answer)
    {
        answer = null;
        var session = Auth.Current?.User;
        switch (request)
        {
            case GetAuthenticatedUser:
                answer = CurrentUser(user, session);
                return true;
            case GetCustomer:
                var customers = store.All(typeof(CustomerModel)).Cast<CustomerModel>().ToList();
                answer = customers.FirstOrDefault(c => c.CustomerId == Auth.CustomerOf(user)) ?? customers.FirstOrDefault()
                    ?? throw new ApiError(404, "NotFound", "The store holds no customer.");
                return true;
            case ImpersonateCustomer impersonate:
                var customer = (CustomerModel)store.Find(typeof(CustomerModel), impersonate.SelectedCustomerId)
                    ?? throw new ApiError(404, "NotFound", $"No customer has the id {impersonate.SelectedCustomerId}.");
                Restart(user, Claims(session, Auth.Impersonator).Append(new Claim(Auth.ImpersonatedCustomer, customer.CustomerId)));
                answer = new ScalarResponse<string> { Value = customer.CustomerId };
                return true;
            case RemoveCustomerImpersonation:
                Restart(user, Claims(session, Auth.Impersonator));
                return true;
            case ImpersonateUser impersonate:
                var target = store.Users.FirstOrDefault(u => u.UserId == impersonate.SelectedUserId)
                    ?? throw new ApiError(404, "NotFound", $"No user that can sign in has the id {impersonate.SelectedUserId}.");
                Restart(target, new[] { new Claim(Auth.Impersonator, session?.FindFirst(Auth.Impersonator)?.Value ?? user.UserName) });
                answer = new ScalarResponse<string> { Value = target.UserId };
                return true;
            case RemoveUserImpersonation:
                if (store.FindUser(session?.FindFirst(Auth.Impersonator)?.Value) is { } impersonator)
                    Restart(impersonator, Array.Empty<Claim>());
                return true;
            case RestartApplicationRequest:
                // The stand-in keeps no caches to reload: a restart changes nothing.
                return true;
            case GetTwoFactorRegistrationDetails details:
                var registering = Target(details.UserId, user);
                // A user keeps the secret issued until 2FA is reset, so the QR shown again stays valid.
                registering.TwoFactorSecret ??= TwoFactor.NewSecret();
                answer = new TwoFactorSecretModel
                {
                    Secret = registering.TwoFactorSecret,
                    QrSecret = TwoFactor.QrImage($"otpauth://totp/Velvobex:{Uri.EscapeDataString(registering.UserName)}?secret={registering.TwoFactorSecret}&issuer=Velvobex"),
                };
                return true;
            case RegisterTwoFactor register:
                var registered = Target(register.UserId, user);
                if (!TwoFactor.Verify(registered.TwoFactorSecret, register.Code))
                    throw new ApiError(400, "Code", "2FA code invalid. Please verify and re-enter.",
                        new() { new ResponseError { FieldName = "Code", ErrorCode = "Code", Message = "2FA code invalid. Please verify and re-enter." } });
                SetTwoFactor(registered, true);
                return true;
            case ResetUserTwoFactor reset:
                SetTwoFactor(Target(reset.SelectedUserId, null), false);
                return true;
            case PasswordResetRequest reset:
                // Answers alike whether or not the address is known, so it tells no one which are.
                var forgetful = store.Users.FirstOrDefault(u => string.Equals(u.Email ?? u.UserName, reset.EmailAddress, StringComparison.OrdinalIgnoreCase));
                if (forgetful != null)
                {
                    // A new link replaces the user's last one.
                    if (store.Find(typeof(ActivationLinkModel), forgetful.ResetLinkId?.ToString()) is { } last)
                        store.Remove(last);
                    forgetful.ResetLinkId = Guid.NewGuid();
                    store.Add(new ActivationLinkModel { ActivationLinkId = forgetful.ResetLinkId.Value, IsPasswordReset = true });
                    Console.WriteLine($"Password reset link for {forgetful.UserName}: {reset.ActivationUrl}/{forgetful.ResetLinkId}");
                }
                return true;
            case ChangePasswordRequest change:
                ChangePassword(change, user);
                return true;
            case ForcePasswordChange force:
                Target(force.SelectedUserId, null).PasswordChangeRequired = true;
                return true;
        }
        return false;
    }

    /// <summary>The signed-in user as the app reads it, with the session's customer and impersonation.</summary>
    public static AuthenticatedUserModel CurrentUser(SeedUser user, ClaimsPrincipal session)
    {
        if (user == null)
            return new AuthenticatedUserModel { IsAuthenticated = false };
        var model = (AuthenticatedUserModel)Store.As(user, typeof(AuthenticatedUserModel));
        model.IsAuthenticated = true;
        model.AuthProvider = "credentials";
        model.UserAuthName ??= user.UserName;
        model.CustomerId = Auth.CustomerOf(user);
        model.IsImpersonatingCustomer = session?.FindFirst(Auth.ImpersonatedCustomer) != null;
        model.IsImpersonatingUser = session?.FindFirst(Auth.Impersonator) != null;
        return model;
    }


    /// <summary>The session's claims of the given types, to carry into its next start.</summary>
    private static IEnumerable<Claim> Claims(ClaimsPrincipal session, params string[] types) =>
        (session?.Claims ?? Enumerable.Empty<Claim>()).Where(c => types.Contains(c.Type)).Select(c => new Claim(c.Type, c.Value));

    /// <summary>Starts the session again as the user with the claims (cookie sign-in writes only a header).</summary>
    private static void Restart(SeedUser user, IEnumerable<Claim> claims) =>
        Auth.SignIn(Auth.Current, user, claims.ToArray()).GetAwaiter().GetResult();

    /// <summary>The user with the id, else the signed-in user.</summary>
    private SeedUser Target(string userId, SeedUser user) =>
        (string.IsNullOrEmpty(userId) ? user : store.Users.FirstOrDefault(u => u.UserId == userId))
        ?? throw new ApiError(404, "NotFound", $"No user that can sign in has the id {userId}.");

    /// <summary>Marks the user, and the user's row in the user list, as having 2FA or not.</summary>
    private void SetTwoFactor(SeedUser user, bool on)
    {
        user.HasTwoFactor = on;
        if (!on)
            user.TwoFactorSecret = null;
        if (store.Find(typeof(UserModel), user.UserId) is UserModel row)
            row.TwoFactorSet = on;
    }

    /// <summary>Sets the password of the reset link's user (the link is then used up), else of the signed-in user.</summary>
    private void ChangePassword(ChangePasswordRequest change, SeedUser user)
    {
        if (!string.IsNullOrEmpty(change.ActivationId))
        {
            user = store.Users.FirstOrDefault(u => string.Equals(u.ResetLinkId?.ToString(), change.ActivationId, StringComparison.OrdinalIgnoreCase))
                ?? throw new ApiError(404, "NotFound", "The password reset link is not valid.");
            store.Remove(store.Find(typeof(ActivationLinkModel), change.ActivationId));
            user.ResetLinkId = null;
        }
        if (user == null)
            throw new ApiError(401, "Unauthorized", "Not signed in.");
        user.Password = change.Password;
        user.PasswordChangeRequired = false;
        user.PasswordExpired = false;
    }
}

/// <summary>
/// Time-based one-time codes (RFC 6238: HMAC-SHA1 over 30-second steps, 6 digits) from a base32
/// secret, as an authenticator app computes them, and the QR image that hands the secret to one.
/// </summary>
public static class TwoFactor
{
    private const string Base32 = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";

    public static string NewSecret()
    {
        var bits = RandomNumberGenerator.GetBytes(20).SelectMany(b => Enumerable.Range(0, 8).Select(i => (b >> (7 - i)) & 1)).ToArray();
        return new string(bits.Chunk(5).Select(c => Base32[c.Aggregate(0, (v, bit) => v << 1 | bit)]).ToArray());
    }

    /// <summary>The code of the secret for the 30-second step that holds the time.</summary>
    public static string Code(string secret, DateTimeOffset time)
    {
        var key = secret.ToUpperInvariant().SelectMany(c => Enumerable.Range(0, 5).Select(i => (Base32.IndexOf(c) >> (4 - i)) & 1))
            .Chunk(8).Where(c => c.Length == 8).Select(c => (byte)c.Aggregate(0, (v, bit) => v << 1 | bit)).ToArray();
        var counter = BitConverter.GetBytes(time.ToUnixTimeSeconds() / 30);
        if (BitConverter.IsLittleEndian)
            Array.Reverse(counter);
        var hash = HMACSHA1.HashData(key, counter);
        var at = hash[^1] & 0x0F;
        var number = (hash[at] & 0x7F) << 24 | hash[at + 1] << 16 | hash[at + 2] << 8 | hash[at + 3];
        return (number % 1_000_000).ToString("D6");
    }

    /// <summary>Whether the code is the secret's for now or the step before or after (clocks drift).</summary>
    public static bool Verify(string secret, string code) =>
        !string.IsNullOrEmpty(secret) && !string.IsNullOrEmpty(code)
        && new[] { -30, 0, 30 }.Any(s => Code(secret, DateTimeOffset.UtcNow.AddSeconds(s)) == code);

    /// <summary>The text as a QR code, a PNG data URI an img can show.</summary>
    public static string QrImage(string text)
    {
        using var data = new QRCoder.QRCodeGenerator().CreateQrCode(text, QRCoder.QRCodeGenerator.ECCLevel.Q);
        return "data:image/png;base64," + Convert.ToBase64String(new QRCoder.PngByteQRCode(data).GetGraphic(5));
    }
}
