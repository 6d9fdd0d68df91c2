/*
 * Requests one location, with LocationId bound from the route path.
 */
using ServiceStack;
using ServiceStack.Velvobex;

using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Location.Models;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.Location.Queries
{
    [Authenticate]
    [Route("/Location/GetLocationsById/{LocationId}", "GET")]
    [RequiresAnyRole("Administrator", "Data Administrator", "GodMode", "Location Editor", "Self Service Work Orders")]
    public class GetLocationsById : UserBoundPortalQuery<QuerySingleton<LocationModel>>, IQuery<QuerySingleton<LocationModel>>
    {
        public GetLocationsById() { }
        /// <summary>
        /// The argument, named buildingId, is assigned to LocationId, so new GetLocationsById(x)
        /// looks up the location whose id is x.
        /// </summary>
        public GetLocationsById(string buildingId) => LocationId = buildingId;

        public string LocationId { get; set; }
    }
}
