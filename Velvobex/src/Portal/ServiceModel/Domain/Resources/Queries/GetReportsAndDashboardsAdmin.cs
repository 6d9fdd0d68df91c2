/*
 * Defines the GET request /Resources/ReportsAndDashboardsAdmin, a QueryData search over
 * ResourcesModel whose conditions are OR-combined by default, bound to the caller through Context
 * and limited to the four resource-admin roles.
 */
using Velvobex.Portal.FrameworkModel.Messages;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Resources.Models;
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.Resources.Queries
{
    //ServiceStack Endpoint Definitions
    [ServiceStack.Velvobex.Authenticate]
    [Route("/Resources/ReportsAndDashboardsAdmin", "GET")]
	[QueryData(DefaultTerm = QueryTerm.Or)]
	[ServiceStack.Velvobex.RequiresAnyRole("GodMode", Security.Models.Roles.PartnerAdminRoleName, Security.Models.Roles.ReportDesignerRoleName, Security.Models.Roles.AdministratorRoleName)]
    public class GetReportsAndDashboardsAdmin : QueryData<ResourcesModel>, IQuery<QueryList<ResourcesModel>>, IUserBoundMessage
    {
        public UserContext Context { get; set; }

        /// <summary>
        /// Defaults to an empty string, so an omitted type filter arrives as empty rather than
        /// null.
        /// </summary>
        public string TypeFilter { get; set; } = string.Empty;

        public string SystemResourceFilter { get; set; }
    }
}
