/*
 * Declares the POST request that registers a user with contact, job and workplace details, an
 * activation URL, a reCAPTCHA response and terms acceptance. Unlike the other role-restricted
 * commands here, it derives from PortalCommand rather than UserBoundPortalCommand. It still
 * requires authentication and any of four listed roles, and it implements IUserSettingsRequest.
 */
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.Authentication.Commands;

[Route("/Authentication/RegisterUser", "POST")]
[ServiceStack.Velvobex.Authenticate]
[ServiceStack.Velvobex.RequiresAnyRole("GodMode", "KingMode", "Administrator", "User Manager")]
public class RegisterUserRequest : PortalCommand, IUserSettingsRequest
{
    public string EmailAddress { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string JobTitle { get; set; }
    public string Postcode { get; set; }
    public string DeskNumber { get; set; }
    public string DeskPhoneNumber { get; set; }
    public string MobilePhoneNumber { get; set; }
    public string ActivationUrl { get; set; }
    public string ReCAPTCHAResponse { get; set; }
    public bool TermsAndConditionsAccepted { get; set; }
    public string BuildingId { get; set; }
    public string LevelId { get; set; }
    public string LocationId { get; set; }
    public string CostCentreId { get; set; }
    public string BuildingPassNumber { get; set; }
}
