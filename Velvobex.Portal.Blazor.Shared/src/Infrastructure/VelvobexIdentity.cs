/*
 * ClaimsIdentity with typed read-only accessors for user profile claims. Each property returns the
 * value of the first claim of its type, or null when there is none. Most claim types sit under a
 * custom namespace and a few use the standard SOAP identity types. UserName uses the default name
 * claim type, and PasswordExpired parses its claim as a boolean.
 */
using System.Collections.Generic;
using System.Security.Claims;

namespace Velvobex.Portal.Blazor.Shared.Infrastructure
{
    public class VelvobexIdentity : ClaimsIdentity
    {
        /// <summary>
        /// With no claims and no authentication type, this identity reports IsAuthenticated as
        /// false.
        /// </summary>
        public VelvobexIdentity() { }

        /// <summary>
        /// Passing null for the name and role claim types makes the base use its defaults. A
        /// non-empty authenticationType makes IsAuthenticated true.
        /// </summary>
        public VelvobexIdentity(IEnumerable<Claim> claims, string authenticationType) : base(null, claims, authenticationType, null, null) { }

        /// <summary>
        /// Claim types are compared with ordinal equality, so the mixed casing across these names
        /// (firstname, fullName, customerid, costCentreId) must match the issued claims exactly.
        /// </summary>
        public string FirstName => this.FindFirst(c => c.Type == "http://velvobex.com/ws/2020/10/identity/claims/firstname")?.Value;

        public string LastName => this.FindFirst(c => c.Type == "http://velvobex.com/ws/2020/10/identity/claims/lastname")?.Value;

        public string FullName => this.FindFirst(c => c.Type == "http://velvobex.com/ws/2020/10/identity/claims/fullName")?.Value;

        public string Culture => this.FindFirst(c => c.Type == "http://velvobex.com/ws/2020/10/identity/claims/culture")?.Value;

        public string DeskNumber => this.FindFirst(c => c.Type == "http://velvobex.com/ws/2020/10/identity/claims/deskNumber")?.Value;

        public string DeskPhoneNumber => this.FindFirst(c => c.Type == "http://velvobex.com/ws/2020/10/identity/claims/deskPhoneNumber")?.Value;

        public string MobilePhoneNumber => this.FindFirst(c => c.Type == "http://velvobex.com/ws/2020/10/identity/claims/mobilePhoneNumber")?.Value;

        public string CostCentreId => this.FindFirst(c => c.Type == "http://velvobex.com/ws/2020/10/identity/claims/costCentreId")?.Value;

        public string BuildingPassNumber => this.FindFirst(c => c.Type == "http://velvobex.com/ws/2020/10/identity/claims/buildingPassNumber")?.Value;

        public string BuildingId => this.FindFirst(c => c.Type == "http://velvobex.com/ws/2020/10/identity/claims/buildingId")?.Value;

        public string JobTitle => this.FindFirst(c => c.Type == "http://velvobex.com/ws/2020/10/identity/claims/jobtitle")?.Value;

        public string LocationId => this.FindFirst(c => c.Type == "http://velvobex.com/ws/2020/10/identity/claims/locationId")?.Value;

        public string CustomerId => this.FindFirst(c => c.Type == "http://velvobex.com/ws/2020/10/identity/claims/customerid")?.Value;

        public string UserId => this.FindFirst(c => c.Type == "http://velvobex.com/ws/2020/10/identity/claims/userid")?.Value;

        public string LevelId => this.FindFirst(c => c.Type == "http://velvobex.com/ws/2020/10/identity/claims/levelId")?.Value;

        /// <summary>
        /// Uses the static default name claim type, which equals this instance's name claim type
        /// because the constructor passes null for it.
        /// </summary>
        public string UserName => this.FindFirst(c => c.Type == DefaultNameClaimType)?.Value;

        /// <summary>
        /// Taken from the standard given-name claim, not from the custom first-name claim that
        /// FirstName reads.
        /// </summary>
        public string DisplayName => this.FindFirst(c => c.Type == "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/givenname")?.Value;

        public string Email => this.FindFirst(c => c.Type == "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/emailaddress")?.Value;

        public string Sid => this.FindFirst(c => c.Type == "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/sid")?.Value;

        public bool PasswordExpired
        {
            get
            {
                Claim claim = this.FindFirst(c => c.Type == "http://velvobex.com/ws/2020/10/identity/claims/passwordExpired");
                // A missing claim gives false. bool.Parse accepts "true" or "false" in any case,
                // with surrounding whitespace, and throws FormatException for any other text.
                return claim is not null && bool.Parse(claim.Value);
            }
        }
    }
}
