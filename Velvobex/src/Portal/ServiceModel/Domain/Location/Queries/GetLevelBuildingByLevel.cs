/*
 * GET request for the level-building link of a given level, open to authenticated callers holding
 * one of four roles. Its response type is fixed by IQuery as a single LevelBuildingModel.
 */
using ServiceStack;
using ServiceStack.DataAnnotations;
using ServiceStack.Velvobex;

using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Location.Models;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Location.Queries
{
    [Authenticate]
    [Route("/Location/GetLevelBuildingByLevel", "GET")]
    [RequiresAnyRole("Administrator", "Data Administrator", "GodMode", "Location Editor")]
    public class GetLevelBuildingByLevel : QueryList<LevelBuildingModel>, IQuery<QuerySingleton<LevelBuildingModel>>
    {
        public string LevelId { get; set; }
        /// <summary>
        /// Ignore from ServiceStack.DataAnnotations is the marker OrmLite uses to leave a property
        /// out of its column mapping.
        /// </summary>
        [Ignore]
        public string CustomerId { get; set; }
    }
}
