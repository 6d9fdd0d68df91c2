/*
 * Shared authentication error codes, exposed as static strings so callers compare against one
 * value.
 */
namespace Velvobex.Portal.ServiceModel.Domain.Authentication;

public static class AuthenticationError
{
    public static string Requires2FA => "Requires2fa";
}
