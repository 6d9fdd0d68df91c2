using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Authentication.Models;

/// <summary>
/// GetSsoStatus is NoAuthenticate and returns this type, so any field added here is readable
/// without signing in.
/// </summary>
public class SsoStatusModel : PortalModel
{
   /// <summary>
   /// Gets or sets a value indicating whether [sso is enabled].
   /// </summary>
   /// <value><c>true</c> if [sso is enabled]; otherwise, <c>false</c>.</value>
   public bool SsoEnabled { get; set; }

   /// <summary>
   /// Gets or sets a value indicating whether [force sso login].
   /// </summary>
   /// <value><c>true</c> if [force sso login]; otherwise, <c>false</c>.</value>
   public bool ForceSsoLogin { get; set; }

   /// <summary>
   /// Gets or sets the sso redirect URL.
   /// </summary>
   /// <value>The sso redirect URL.</value>
   public string SsoRedirectUrl { get; set; }
}
