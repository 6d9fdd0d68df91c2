/*
 * Authenticated GET requests for reading projects, open to four roles. One fetches a single
 * project by the ProjectId taken from the route path. The other is a list query answered with
 * QueryList<ProjectModel>, whose conditions combine with AND by default and which carries a
 * CustomerId marked Ignore.
 */
using FluentValidation;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Location.Models;
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Models;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;
using ServiceStack.DataAnnotations;
using ServiceStack.Velvobex;

namespace Velvobex.Portal.ServiceModel.Domain.WorkOrder.Queries
{
    [Authenticate]
    [Route("/Project/GetProjectById/{ProjectId}", "GET")]
    [RequiresAnyRole("Administrator", "Data Administrator", "GodMode", "Location Editor")]
    public class GetProjectById : QuerySingleton<LevelModel>, IQuery<QuerySingleton<ProjectModel>>
    {
        public string ProjectId { get; set; }
    }

    [Authenticate]
    [Route("/Project/GetProjects", "GET")]
    [QueryData(DefaultTerm = QueryTerm.And)]
    [RequiresAnyRole("Administrator", "Data Administrator", "GodMode", "Location Editor")]
    public class GetProjects : QueryData<ProjectModel>, IQuery<QueryList<ProjectModel>>
    {
        [Ignore]
        public string CustomerId { get; set; }
    }
}
