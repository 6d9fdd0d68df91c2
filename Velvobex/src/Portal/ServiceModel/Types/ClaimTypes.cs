/*
 * Defines custom claim type strings, each formed by adding a path suffix to one shared prefix.
 * Because each is a concatenation of constants, every member is a compile-time constant usable in
 * attributes and switch cases.
 */
namespace Velvobex.Portal.ServiceModel.Types
{
    public static class ClaimTypes
    {
        /// <summary>
        /// Internal, so only this assembly sees the prefix; other code uses the full constants.
        /// </summary>
        internal const string ClaimType2020Namespace = "http://velvobex.com/ws/2020/10/identity/claims";

        /// <summary>
        /// Suffixes are written as they stand, some lowercase and some camelCase, such as fullName.
        /// </summary>
        public const string CustomerId = ClaimType2020Namespace + "/customerid";

        public const string UserId = ClaimType2020Namespace + "/userid";

        public const string JobTitle = ClaimType2020Namespace + "/jobtitle";

        public const string FirstName = ClaimType2020Namespace + "/firstname";

        public const string LastName = ClaimType2020Namespace + "/lastname";

        public const string FullName = ClaimType2020Namespace + "/fullName";

        public const string Culture = ClaimType2020Namespace + "/culture";

        public const string DeskNumber = ClaimType2020Namespace + "/deskNumber";

        public const string DeskPhoneNumber = ClaimType2020Namespace + "/deskPhoneNumber";

        public const string MobilePhoneNumber = ClaimType2020Namespace + "/mobilePhoneNumber";

        public const string BuildingId = ClaimType2020Namespace + "/buildingId";

        public const string CostCentreId = ClaimType2020Namespace + "/costCentreId";

        public const string LevelId = ClaimType2020Namespace + "/levelId";

        public const string LocationId = ClaimType2020Namespace + "/locationId";

        public const string PasswordExpired = ClaimType2020Namespace + "/passwordExpired";

        public const string BuildingPassNumber = ClaimType2020Namespace + "/buildingPassNumber";

        public const string SsoIdentity = ClaimType2020Namespace + "/ssoIdentity";
    }
}
