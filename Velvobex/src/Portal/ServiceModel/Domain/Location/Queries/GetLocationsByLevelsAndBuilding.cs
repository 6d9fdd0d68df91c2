/*
 * Queries location records for one building and a list of level ids, combining filters with Or by
 * default. LocationModel holds a single LevelId, while this request takes several.
 */
using System.Collections.Generic;

using ServiceStack;
using ServiceStack.Velvobex;

using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Location.Models;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Location.Queries
{
    [Route("/Location/GetLocationsByLevelsAndBuilding", "GET")]
    [QueryData(DefaultTerm = QueryTerm.Or)]
    [Authenticate]
    [RequiresAnyRole("Administrator", "Data Administrator", "GodMode", "Location Editor")]
    public class GetLocationsByLevelsAndBuilding : QueryData<LocationModel>, IQuery<QueryList<LocationModel>>
    {
        public List<string> LevelIds { get; set; }
        public string BuildingId { get; set; }
    }
}
