/*
 * Describes the signed-in user that GetAuthenticatedUser returns: identity and names, password and
 * account expiry state, impersonation and two-factor flags, scope group ids and a profile. The
 * constructor creates an empty Profile, while Roles and Permissions start null. IsScoped and both
 * HasRole overloads read only Roles, and each returns false instead of failing when Roles is null.
 */
using Velvobex.Portal.ServiceModel.Objects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velvobex.Portal.ServiceModel.Domain.Authentication.Models;

public class AuthenticatedUserModel :
   PortalModel
{

   public AuthenticatedUserModel()
   {
      this.Profile = new UserProfileModel();
   }

   public bool IsAuthenticated { get; set; }
   public string FullName { get; set; }
   public string AuthProvider { get; set; }
   public string Email { get; set; }
   public DateTime CreatedAt { get; set; }
   public string FirstName { get; set; }
   public DateTime LastModified { get; set; }
   public bool FromToken { get; set; }
   public string LastName { get; set; }
   public string Sequence { get; set; }
   public string UserAuthId { get; set; }
   public string UserAuthName { get; set; }
   public string UserName { get; set; }
   public string ExternalId { get; set; }
   public List<string> Roles { get; set; }
   public List<string> Permissions { get; set; }
   public string UserId { get; set; }
   public string CustomerId { get; set; }
   public UserProfileModel Profile { get; set; }
   public bool PasswordExpired { get; set; }
   public bool UserExpired { get; set; }
   public bool PasswordNeverExpires { get; set; }
   public DateTime? ExpirationDate { get; set; }
   public DateTime? PasswordChangeDate { get; set; }
   public bool PasswordChangeRequired { get; set; }
   public string SsoIdentity { get; set; }
   public DateTime? Disabled { get; set; }
   public int? InvalidLoginAttempts { get; set; }
   public bool IsNew { get; set; }

   public byte[] ProfilePicture { get; set; }
   public bool IsImpersonatingCustomer { get; set; }
   public bool IsImpersonatingUser { get; set; }
   public bool HasTwoFactor { get; set; }
   public IReadOnlyList<Guid> ScopeGroups { get; set; }
   public IReadOnlyList<Guid> GroupsVisibleToScopedUser { get; set; }
   /// <summary>
   /// Returns false when Roles is null or empty. Otherwise it is true only if one entry equals
   /// "Scoped User" exactly, with the same case and spacing.
   /// </summary>
   public bool IsScoped()
   {
      if (this.Roles == null || this.Roles.Count == 0)
         return false;
      else
         return this.Roles.Contains("Scoped User");
   }

   /// <summary>
   /// True when any trimmed argument equals a stored role. Stored roles are compared untrimmed and
   /// case-sensitively. With Roles ["Administrator"], HasRole(" Administrator ", "X") is true. A
   /// call with two or more strings resolves here, and this overload does not split on commas.
   /// </summary>
   public bool HasRole(params string[] roles)
   {
      return (this.Roles != null && this.Roles
          .Select(r => r)
          .Intersect(roles.Select(s => s.Trim()))
          .Any());
   }

   /// <summary>
   /// A single-string call resolves here. It splits the argument on commas and trims each part, so
   /// "UserManager, Administrator" matches either role. A null role or null Roles gives false.
   /// </summary>
   public bool HasRole(string role)
   {
      return (this.Roles != null && role != null && this.Roles
          .Select(r => r)
          .Intersect(role.Split(',').Select(s => s.Trim()))
          .Any());
   }

}
