/*
 * Holds the role names the portal checks as string constants, along with two helpers over them.
 * FilterVisibleRoles trims a role list by the caller's admin level using HiddenRoles.
 * IsReservedName tells whether a name equals any constant; it finds the constants by reflection
 * and caches them in _reservedRoleNames on first use. Request attributes elsewhere pass some of
 * these names as literals, such as "GodMode", "Insight" or "Administrator", so renaming a constant
 * does not update them and the strings must stay equal.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Velvobex.Portal.ServiceModel.Domain.Security.Models
{
    public static class Roles
    {
        /// <summary>
        /// Lists the Velvobex admin and partner admin roles, the ones stripped from lists shown to
        /// callers who are neither. The constants it reads are compile-time values, so the array is
        /// filled even though it is declared before them.
        /// </summary>
        public static string[] HiddenRoles = new string[2] { VelvobexAdminRoleName, PartnerAdminRoleName };

        /// <summary>
        /// Returns the roles the caller may see. A Velvobex admin check wins over a partner admin
        /// check when both flags are set.
        /// </summary>
        public static string[] FilterVisibleRoles(this string[] roles, bool isVelvobexAdmin, bool isPartnerAdmin)
        {
            // Velvobex admins get the same array back unchanged, duplicates and order included,
            // and a null array stays null.
            if (isVelvobexAdmin)
            {
                return roles;
            }
            else if (isPartnerAdmin)
            {
                // Partner admins see their own role but never the Velvobex admin role, e.g.
                // {"GodMode","KingMode","Bookings"} becomes {"KingMode","Bookings"}.
                return roles.Except(new string[1] { VelvobexAdminRoleName }).ToArray();
            }
            else
            {
                // Except compares case-sensitively and also drops duplicates, so
                // {"Bookings","Bookings","KingMode","godmode"} becomes {"Bookings","godmode"}; a
                // null roles array throws ArgumentNullException.
                return roles.Except(HiddenRoles).ToArray();
            }
        }

        /// <summary>
        /// Every const string here counts as reserved in IsReservedName, including names without
        /// the RoleName suffix such as ApiRole and BillingRole.
        /// </summary>
        public const string VelvobexAdminRoleName = "GodMode";
        public const string PartnerAdminRoleName = "KingMode";
        public const string WebClientRoleName = "Web Client";
        public const string DeviceManagerRoleName = "Device Manager";
        public const string UserManagerRoleName = "User Manager";
        public const string ScopedUserRoleName = "Scoped User";
        public const string RoleManagerRoleName = "Role Manager";
        public const string DataGroupManagerRoleName = "Data Group Manager";

        public const string AdministratorRoleName = "Administrator";
        public const string ApiRole = "API";
        public const string BillingRole = "Billing";
        public const string ReportDesignerRoleName = "Report Designer";
        public const string PortalDesignerRoleName = "Portal Designer";
        public const string BookingsRoleName = "Bookings";
        public const string SubcontractorRoleName = "Subcontractor";
        public const string InsightRoleName = "Insight";
        public const string DataAdministratorRoleName = "Data Administrator";
        public const string InsightSupervisorRoleName = "Insight Supervisor";
        public const string InsightWebReadOnlyOverviewRoleName = "Insight Read Only Overview";
        public const string InsightWebSurveyRoleName = "Insight Web Surveys";
        public const string InsightCreateSurveyRoleName = "Insight Create Surveys";
        public const string InsightEditBuildingsRoleName = "Insight Edit Buildings";
        public const string InsightEditProjectsRoleName = "Insight Edit Projects";
        public const string ServiceMasterRoleName = "ServiceMaster";
        public const string SelfServiceWorkOrderRoleName = "Self Service Work Orders";
        public const string AssetInspectorRoleName = "Asset Inspector";
        public const string AssetMaintenanceRoleName = "Asset Maintenance";
        public const string AssetPrimaryContractorRoleName = "Asset Authorisation Primary Contractor";
        public const string AssetMaintenanceContractorRoleName = "Asset Authorisation Maintenance Contractor";
        public const string AssetTechnicalAuditRoleName = "Asset Authorisation Technical Auditor";
        public const string AssetDataCollectorRoleName = "Asset Authorisation Data Collector";
        public const string AssetDecommissionRoleName = "Asset Decommission";
        public const string AssetHierarchyRoleName = "Asset Hierarchy";
        public const string SiteLogRoleName = "Site Log";
        public const string TimexRoleName = "Time Tracker";
        public const string FabricSurveyRoleName = "Fabric Survey";
        public const string LocationEditorRoleName = "Location Editor";
        public const string RequestAssetsRoleName = "Request Assets";
        public const string SurveyDesignerRoleName = "Survey Designer";
        public const string AssetQaRoleName = "Asset Quality Assurance";
        public const string AssetDocumentEditorRoleName = "Asset Documents";
        public const string AssetReportsName = "Asset Reports";
        public const string AssetWebViewSurveysRoleName = "Asset Web View Audits";
        public const string AssetWebEditSurveysRoleName = "Asset Web Edit Audits";
        public const string AssetWebSurveySupervisorRoleName = "Asset Web Audit Supervisor";
        public const string AssetValidationRoleName = "Asset Validation";
        public const string ExpensesRoleName = "Work Order Expenses";
        public const string StockRoleName = "Stock";
        public const string StockAuditRoleName = "Stock Audit";
        public const string AssignTasksRoleName = "Assign Work Orders";
        public const string UnassignTasksRoleName = "Unassign Work Orders";
        public const string RequestTasksRoleName = "Request Work Orders";
        public const string TimeRecordEditRoleName = "Edit Time Records";
        public const string DealerRoleName = "ServiceMaster Deny Work Order Completion";
        public const string DenyCreateTasksRoleName = "ServiceMaster Deny Work Order Creation";
        public const string DataImportRoleName = "Data Import";
        public const string DiaryPlannerRoleName = "Diary Planner";
        public const string DeviceTrackerRoleName = "Device Tracker";
        public const string AbortJobRoleName = "Abort Jobs";
        public const string TimexWebTimeSheetsRoleName = "Time Tracker TimeSheets";
        public const string TimexWebExpensesRoleName = "Time Tracker Expenses";
        public const string TimexWebPostRoleName = "Time Tracker Post Expenses and TimeSheets";
        public const string TimexWebPayrollRoleName = "Time Tracker Payroll";
        public const string TimexWebAdminRoleName = "Time Tracker Administrator";
        public const string TimexWebTimeSheetAuthoriserRoleName = "Time Tracker Authorise Time Sheets";
        public const string TimexWebExpenseAuthoriserRoleName = "Time Tracker Authorise Expenses";
        public const string DenyMobileClientRoleName = "Deny Mobile Client";
        public const string SchedulingRoleName = "Scheduling";

        /// <summary>
        /// Filled once by IsReservedName and reused afterwards; concurrent first calls may each
        /// build an identical array, and the last write wins without changing the answer.
        /// </summary>
        private static string[] _reservedRoleNames;

        public static bool IsReservedName(string name)
        {

            if (_reservedRoleNames == null)
            {
                // IsLiteral with !IsInitOnly picks out const fields only, so the HiddenRoles
                // array, a static field that is not a constant, is skipped.
                var fields = typeof(Roles).GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy).Where(fi =>
                    fi.IsLiteral && !fi.IsInitOnly);

                // The cast assumes every const is a string; adding a non-string constant would
                // make this throw InvalidCastException on the first call.
                _reservedRoleNames = fields.Select(c => (string)c.GetRawConstantValue()).ToArray();
            }

            // Contains uses ordinal equality, so "Administrator" is reserved but "administrator"
            // is not, and null returns false.
            return _reservedRoleNames.Contains(name);
        }
        
    }
}
