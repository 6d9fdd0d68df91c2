/*
 * Authenticated GET request for one AreaModel by project, with ProjectId bound from the route
 * path; callers need the GodMode or Location Editor role.
 */
using FluentValidation;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Location.Models;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack.Velvobex;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.Location.Queries
{
    [Authenticate]
    [Route("/Location/GetAreaByProject/{ProjectId}", "GET")]
    [RequiresAnyRole("GodMode", "Location Editor")]
    public class GetAreaByProject : QuerySingleton<AreaModel>, IQuery<QuerySingleton<AreaModel>>
    {
        public string ProjectId { get; set; }
    }
}
