using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.Authentication.Queries;

/// <summary>
/// Requires a signed-in caller but no particular role. Clients call the route path ending in
/// Secret, not the class name.
/// </summary>
[Authenticate]
[Route("/Authentication/GetTwoFactorRegistrationSecret", "GET")]
public class GetTwoFactorRegistrationDetails : UserBoundPortalQuery<TwoFactorSecretModel>
{
   #region Declarations

   /// <summary>
   /// Gets or sets the user identifier.
   /// </summary>
   /// <value>The user identifier.</value>
   public string UserId { get; set; }
   #endregion Declarations
}
