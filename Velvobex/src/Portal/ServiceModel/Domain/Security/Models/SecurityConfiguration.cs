/*
 * Holds one set of account security settings: password composition, history, lockout and expiry
 * rules, the email domains allowed for registration, and SAML and OpenID Connect sign-in options,
 * each labelled with DisplayName. The constructor fills in the defaults. Any code that creates an
 * instance, including a deserializer that calls the parameterless constructor, starts from those
 * defaults and only overwrites the values it supplies.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Velvobex.Portal.ServiceModel.Domain.Security.Models
{
    public class SecurityConfiguration
    {
        [DisplayName("Use advanced security.")]
		public bool UseAdvancedSecurity { get; set; }

        [DisplayName("Allow devices to authenticate using fingerprint.")]
        public bool AllowFingerprintAuthentication { get; set; }

		[DisplayName("Use enhanced password algorithm.")]
		public bool UseEnhancedPasswordAlgorithm { get; set; }

		[DisplayName("Maximum repeated characters.")]
		public int MaxDuplicateCharacters { get; set; }

		[DisplayName("Maximum sequence of alphanumeric characters.")]
		public int MaxAlphabeticalCharacters { get; set; }

		[DisplayName("Minimum required password length.")]
		public int MinRequiredPasswordLength { get; set; }

		[DisplayName("Minimum required non alphanumeric characters.")]
		public int MinRequiredNonAlphanumericCharacters { get; set; }

		[DisplayName("Maximum invalid password attempts.")]
		public int MaxInvalidPasswordAttempts { get; set; }

		[DisplayName("Maximum historic passwords to retain.")]
		public int MaxHistoricPasswords { get; set; }

        [DisplayName("Password expiry notice period in days.")]
        public int PasswordExpiryNoticePeriodInDays { get; set; }

		[DisplayName("Password expiry in days.")]
		public int PasswordExpiryInDays { get; set; }

		[DisplayName("Password word exclusions (word(s) per line).")]
		public string PasswordWordExclusions { get; set; }

		[DisplayName("Disallow keyboard combination passwords e.g. QWERTY")]
		public bool DisallowKeyboardCombinationPasswords { get; set; }

		[DisplayName("Must contain upper case letters.")]
		public bool MustContainUpperCaseLetters { get; set; }

		[DisplayName("Must contain lower case letters.")]
		public bool MustContainLowerCaseLetters { get; set; }

        [DisplayName("Must contain numbers.")]
        public bool MustContainBase10Digits { get; set; }

		[DisplayName("Must contain non alphanumeric characters.")]
		public bool MustContainNonAlphaNumericCharacters{ get; set; }

		/// <summary>
		/// Range is only checked where DataAnnotations validation runs on this object; the
		/// constructor default of 4 sits at its upper end.
		/// </summary>
		[DisplayName("Minimum number of character groups required.")]
		[Range(0, 4, ErrorMessage = "Minimum characters groups required must be between 0 and 4.")]
		public int MinCharacterGroupsRequired { get; set; }

		[DisplayName("Domains users can register an account from.")]
		public string ValidUserEmailDomains { get; set; }

		[DisplayName("SAML enabled.")]
		public bool SamlEnabled { get; set; }

		[DisplayName("Force SAML login.")]
		public bool ForceSamlLogin { get; set; }

		[DisplayName("Domain.")]
		public string Domain { get; set; }

		[DisplayName("SAML endpoint.")]
		public string SamlEndpoint { get; set; }

		[DisplayName("SAML certificate.")]
		public string SamlCertificate { get; set; }

		[DisplayName("SAML signing certificate.")]
		public string SamlSigningCertificate { get; set; }

		[DisplayName("SAML encription certificate.")]
		public string SamlEncryptionCertificate { get; set; }

		[DisplayName("SAML signing private ceritificate.")]
		public string SamlSigningPrivateCertificate { get; set; }

		[DisplayName("SAML issuer ID.")]
		public string SamlIssuerId { get; set; }

		[DisplayName("OIDC enabled.")]
		public bool OidcEnabled { get; set; }

		[DisplayName("OIDC authority.")]
		public string OidcAuthority { get; set; }

		[DisplayName("OIDC client ID.")]
		public string OidcClientId { get; set; }

		[DisplayName("OIDC secret.")]
		public string OidcSecret { get; set; }

        [DisplayName("OIDC user ID claim.")]
        public string OidcUserIdClaim { get; set; }

        [DisplayName("Force OIDC login.")]
		public bool ForceOidcLogin { get; set; }


		/// <summary>
		/// Properties not assigned here, namely UseAdvancedSecurity,
		/// AllowFingerprintAuthentication, UseEnhancedPasswordAlgorithm, SamlEnabled and
		/// ForceSamlLogin, keep the C# default of false.
		/// </summary>
		public SecurityConfiguration()
		{
			//Defaults
			MustContainUpperCaseLetters = true;
			MustContainLowerCaseLetters = true;
			MustContainBase10Digits = true;
			MustContainNonAlphaNumericCharacters = true;
			MaxAlphabeticalCharacters = 3;
			MaxDuplicateCharacters = 2;
			MinRequiredPasswordLength = 6;
			// A minimum of zero adds no count requirement on its own; the
			// MustContainNonAlphaNumericCharacters flag set above is a separate setting.
			MinRequiredNonAlphanumericCharacters = 0;
			MaxInvalidPasswordAttempts = 5;
			MaxHistoricPasswords = 24;
			PasswordExpiryInDays = 30;
			PasswordExpiryNoticePeriodInDays = 15;
			DisallowKeyboardCombinationPasswords = true;
			// Text settings start as empty strings rather than null, so readers can split or
			// compare them without a null check.
			PasswordWordExclusions = "";
			MinCharacterGroupsRequired = 4;
			ValidUserEmailDomains = "";
			Domain = "";
			SamlEndpoint = "";
			SamlIssuerId = "";
			SamlCertificate = "";
			SamlSigningCertificate = "";
			SamlEncryptionCertificate = "";
			SamlSigningPrivateCertificate = "";
			// OIDC is explicitly off by default, matching the implicit false of the SAML flags.
			OidcEnabled = false;
			OidcAuthority = "";
			OidcClientId = "";
			OidcSecret = "";
			OidcUserIdClaim = "";
			ForceOidcLogin = false;
		}
    }
}
