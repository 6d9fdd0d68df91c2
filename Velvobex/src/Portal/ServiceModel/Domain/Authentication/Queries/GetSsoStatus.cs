using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Types;
using FluentValidation;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.Authentication.Queries;

/// <summary>
/// Reachable without signing in, so ReturnUrl and HostName are checked only by the validator below.
/// </summary>
[NoAuthenticate]
[Route("/Authentication/GetSsoStatus", "GET")]
public class GetSsoStatus : UserBoundPortalQuery<SsoStatusModel>
{
   #region Declarations

   /// <summary>
   /// Gets or sets the return URL.
   /// </summary>
   /// <value>The return URL.</value>
   public string ReturnUrl { get; set; }

   /// <summary>
   /// Gets or sets the name of the host.
   /// </summary>
   /// <value>The name of the host.</value>
   public string HostName { get; set; }

   #endregion Declarations

}

/// <summary>
/// NotEmpty fails on null, empty and whitespace-only strings, so a blank ReturnUrl or HostName is
/// rejected.
/// </summary>
public class GetSsoStatusValidator : AbstractValidator<GetSsoStatus>
{
   public GetSsoStatusValidator()
   {
      RuleFor(x => x.ReturnUrl).NotEmpty();
      RuleFor(x => x.HostName).NotEmpty();
   }
}
