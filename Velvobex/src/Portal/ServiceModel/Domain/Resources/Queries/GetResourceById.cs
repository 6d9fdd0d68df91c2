/*
 * Defines the authenticated GET request /Resources/GetResourceById, which returns a single
 * ResourceModel and carries ResourceId and CustomerId; the route has no path placeholders, so both
 * arrive as request parameters, and only the four resource-admin roles may call it.
 */
using FluentValidation;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Resources.Models;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.Resources.Queries
{
    //ServiceStack Endpoint Definitions
    [ServiceStack.Velvobex.Authenticate]
    [Route("/Resources/GetResourceById", "GET")]
    [ServiceStack.Velvobex.RequiresAnyRole("GodMode", Security.Models.Roles.PartnerAdminRoleName, Security.Models.Roles.ReportDesignerRoleName, Security.Models.Roles.AdministratorRoleName)]
    public class GetResourceById : IQuery<QuerySingleton<ResourceModel>>
    {
        public string ResourceId { get; set; }
        public string CustomerId { get; set; }
    }
}
