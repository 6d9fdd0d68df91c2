/*
 * User record returned by the user list and lookup queries. It carries names, email, password
 * fields, expiry, disabled and login-attempt state, roles and a two-factor flag, plus two computed
 * read-only properties.
 */
using Velvobex.Portal.ServiceModel.Objects;
using System;
using System.Collections.Generic;

namespace Velvobex.Portal.ServiceModel.Domain.Authentication.Models;

public class UserModel : PortalModel
{
    #region Declarations

    public string Name { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string FullName { get; set; }
    public string ExternalId { get; set; }
    public string SsoIdentity { get; set; }
    public string EmailAddress { get; set; }
    public string Password { get; set; }
    public string ConfirmPassword { get; set; }
    /// <summary>
    /// True only when PasswordChangeDate is set and falls after the current UTC time. A past date
    /// or null gives false.
    /// </summary>
    public bool PasswordChangeRequired => this.PasswordChangeDate != null && this.PasswordChangeDate! > DateTime.UtcNow;
    public DateTimeOffset? PasswordChangeDate { get; set; }
    public bool PasswordNeverExpires { get; set; }
    public DateTime? ExpirationDate { get; set; }
    public byte[] ProfilePicture { get; set; }
    public DateTimeOffset? Disabled { get; set; }
    public bool IsNew { get; set; }
    public int? InvalidLoginAttempts { get; set; }
    public List<string> Roles { get; set; }
    public bool TwoFactorSet { get; set; }
    /// <summary>
    /// After FullName, a null EmailAddress appends " [No Email Address]", an empty one appends
    /// nothing, and any other value appends the address in square brackets.
    /// </summary>
    public string DisplayName => FullName + ((EmailAddress != null) ? (string.IsNullOrEmpty(EmailAddress) ? string.Empty : $" [{EmailAddress}]") : " [No Email Address]");

    #endregion Declarations
}
