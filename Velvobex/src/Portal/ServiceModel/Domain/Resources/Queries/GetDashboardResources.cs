/*
 * Defines the authenticated GET request /Resources/ByType/Dashboard, which takes no parameters,
 * returns a list of ResourceModel and is open only to the Velvobex admin, partner admin, report
 * designer and administrator roles.
 */
using Velvobex.Portal.ServiceModel.Types;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Domain.Resources.Models;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;


namespace Velvobex.Portal.ServiceModel.Domain.Resources.Queries
{
	[ServiceStack.Velvobex.Authenticate]
    [Route("/Resources/ByType/Dashboard", "GET")]
	[ServiceStack.Velvobex.RequiresAnyRole("GodMode", Security.Models.Roles.PartnerAdminRoleName, Security.Models.Roles.ReportDesignerRoleName, Security.Models.Roles.AdministratorRoleName)]
	public class GetDashboardResources : IQuery<QueryList<ResourceModel>>
	{
	}
}
