/*
 * Role-name constants grouped by area, each one taken from a constant of Roles, so code can refer
 * to a role by constant. GodMode, KingMode and Administrator recur in several classes with the
 * same values, so a check written against any of those classes compares the same text. Being
 * const, each value is compiled into the code that uses it.
 */
using Velvobex.Portal.ServiceModel.Domain.Security.Models;

namespace Velvobex.Portal
{
    /// <summary>Role names under the names the request attributes use; they are the Roles constants.</summary>
    public static class Role
    {
        public const string GodMode = Roles.VelvobexAdminRoleName;
        public const string KingMode = Roles.PartnerAdminRoleName;

        /// <summary>
        /// Reached as Role.RoleNames; inside Role the name RoleNames means this class, and
        /// elsewhere in the namespace it means the top-level one below.
        /// </summary>
        public static class RoleNames
        {
            public const string GodMode = Roles.VelvobexAdminRoleName;
            public const string KingMode = Roles.PartnerAdminRoleName;
            public const string Administrator = Roles.AdministratorRoleName;
            public const string UserManager = Roles.UserManagerRoleName;
            public const string RoleManager = Roles.RoleManagerRoleName;
            public const string DataGroupManager = Roles.DataGroupManagerRoleName;
            public const string DeviceManager = Roles.DeviceManagerRoleName;
            public const string ReportDesigner = Roles.ReportDesignerRoleName;
            public const string InsightSupervisor = Roles.InsightSupervisorRoleName;
        }
    }

    public static class MerchelloRoles
    {
        public const string GodMode = Roles.VelvobexAdminRoleName;
        public const string KingMode = Roles.PartnerAdminRoleName;
        public const string Administrator = Roles.AdministratorRoleName;
        public const string DataAdministrator = Roles.DataAdministratorRoleName;
        public const string WorkOrderSelf = Roles.SelfServiceWorkOrderRoleName;
        public const string LocationEditor = Roles.LocationEditorRoleName;
    }

    public static class PortalRole
    {
        public const string GodMode = Roles.VelvobexAdminRoleName;
        public const string KingMode = Roles.PartnerAdminRoleName;
        public const string Administrator = Roles.AdministratorRoleName;
    }

    /// <summary>
    /// Holds the same three values as PortalRole.
    /// </summary>
    public static class SecurityRoles
    {
        public const string GodMode = Roles.VelvobexAdminRoleName;
        public const string KingMode = Roles.PartnerAdminRoleName;
        public const string Administrator = Roles.AdministratorRoleName;
    }

    /// <summary>
    /// Only GodMode and Billing; a role listed in Role.RoleNames, such as Administrator, is not
    /// found here.
    /// </summary>
    public static class RoleNames
    {
        public const string GodMode = Roles.VelvobexAdminRoleName;
        public const string Billing = Roles.BillingRole;
    }

    /// <summary>
    /// HTTP method names as constant strings.
    /// </summary>
    public static class Verbs
    {
        public const string GET = "GET";
        public const string POST = "POST";
    }
}
