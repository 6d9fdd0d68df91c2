/*
 * Starts sign-in, optionally returning to a caller-supplied URL afterwards.
 */
namespace Velvobex.Portal.ServiceModel.Domain.Authentication;

public interface IAuthenticationStateProvider
{
    void SignIn(string customReturnUrl = null);
}
