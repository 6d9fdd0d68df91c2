using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Authentication.Models;

/// <summary>
/// Response of GetTwoFactorRegistrationDetails, which requires only a signed-in caller.
/// </summary>
public class TwoFactorSecretModel : PortalModel
{
   /// <summary>
   /// Gets or sets the secret.
   /// </summary>
   /// <value>The secret.</value>
   public string Secret { get; set; }
   /// <summary>
   /// Gets or sets the qr secret.
   /// </summary>
   /// <value>The qr secret.</value>
   public string QrSecret { get; set; }
}
