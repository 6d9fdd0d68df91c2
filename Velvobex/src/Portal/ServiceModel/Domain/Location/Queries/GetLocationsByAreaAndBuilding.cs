/*
 * Queries location records filtered by area and building id, with Or as the default term.
 * LocationModel marks both AreaId and BuildingId with QueryTerm.Ensure.
 */
using ServiceStack;
using ServiceStack.Velvobex;

using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Location.Models;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Location.Queries
{
    [Route("/Location/GetLocationsByAreaAndBuilding", "GET")]
    [QueryData(DefaultTerm = QueryTerm.Or)]
    [Authenticate]
    [RequiresAnyRole("Administrator", "Data Administrator", "GodMode", "Location Editor")]
    public class GetLocationsByAreaAndBuilding : QueryData<LocationModel>, IQuery<QueryList<LocationModel>>
    {
        public string AreaId { get; set; }
        public string BuildingId { get; set; }
    }
}
