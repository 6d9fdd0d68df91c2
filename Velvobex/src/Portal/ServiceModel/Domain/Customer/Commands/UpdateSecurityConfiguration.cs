/*
 * Command posted to /Customer/UpdateSecurityConfiguration carrying a customer's whole security
 * configuration: password-policy counts and switches, allowed email domains, and SAML and OpenID
 * Connect sign-in settings. It uses ASP.NET Core's Authorize attribute where the other commands
 * here use Authenticate, with the same kind of role restriction. Only two fields are range-checked
 * by its validator.
 */
using FluentValidation;
using ServiceStack;
using ServiceStack.Velvobex;
using Microsoft.AspNetCore.Authorization;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.Customer.Commands;

[Authorize]
[Route("/Customer/UpdateSecurityConfiguration", Verbs.POST)]
[RequiresAnyRole("GodMode", "KingMode", "Administrator")]
public class UpdateSecurityConfiguration : UserBoundPortalCommand
{
    public bool UseAdvancedSecurity { get; set; }
    public bool AllowFingerprintAuthentication { get; set; }
    public bool UseEnhancedPasswordAlgorithm { get; set; }
    /// <summary>
    /// Apart from the two fields validated below, these integer limits have no range rules, so
    /// negative values reach the handler as sent.
    /// </summary>
    public int MaxDuplicateCharacters { get; set; }
    public int MaxAlphabeticalCharacters { get; set; }
    public int MinRequiredPasswordLength { get; set; }
    public int MinRequiredNonAlphanumericCharacters { get; set; }
    public int MaxInvalidPasswordAttempts { get; set; }
    public int MaxHistoricPasswords { get; set; }
    public int PasswordExpiryNoticePeriodInDays { get; set; }
    public int PasswordExpiryInDays { get; set; }
    /// <summary>
    /// Held as single strings, with no format checked here.
    /// </summary>
    public string PasswordWordExclusions { get; set; }
    public bool DisallowKeyboardCombinationPasswords { get; set; }
    public bool MustContainUpperCaseLetters { get; set; }
    public bool MustContainLowerCaseLetters { get; set; }
    public bool MustContainBase10Digits { get; set; }
    public bool MustContainNonAlphaNumericCharacters { get; set; }
    public int MinCharacterGroupsRequired { get; set; }
    public string ValidUserEmailDomains { get; set; }
    public bool SamlEnabled { get; set; }
    public bool ForceSamlLogin { get; set; }
    public string Domain { get; set; }
    public string SamlEndpoint { get; set; }
    public string SamlIssuerId { get; set; }
    /// <summary>
    /// The certificate fields and OidcSecret are plain strings with no validation rules.
    /// </summary>
    public string SamlCertificate { get; set; }
    public string SamlSigningCertificate { get; set; }
    public string SamlEncryptionCertificate { get; set; }
    public string SamlSigningPrivateCertificate { get; set; }
    public bool OidcEnabled { get; set; }
    public string OidcAuthority { get; set; }
    public string OidcClientId { get; set; }
    public string OidcSecret { get; set; }
    public string OidcUserIdClaim { get; set; }
    public bool ForceOidcLogin { get; set; }
}

public class SecurityConfigurationValidator : AbstractValidator<UpdateSecurityConfiguration>
{
    public SecurityConfigurationValidator()
    {
        // Both bounds are inclusive: 0 and 4 pass, while -1 or 5 fail.
        RuleFor(r => r.MinCharacterGroupsRequired).InclusiveBetween(0, 4);
        // 0 and 300 pass; 301 fails.
        RuleFor(r => r.PasswordExpiryInDays).InclusiveBetween(0, 300);
    }
}
