/*
 * Defines the parameterless authenticated GET request /Resources/ByType/Report, which returns a
 * list of ResourceModel and is limited to the same four roles as the dashboard resource query.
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
    [Route("/Resources/ByType/Report", "GET")]
	[ServiceStack.Velvobex.RequiresAnyRole("GodMode", Security.Models.Roles.PartnerAdminRoleName, Security.Models.Roles.ReportDesignerRoleName, Security.Models.Roles.AdministratorRoleName)]
	public class GetReportResources : IQuery<QueryList<ResourceModel>>
	{
	}
}
