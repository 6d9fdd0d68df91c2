/*
 * Requests a single location for a building, and only GodMode and Location Editor may call it.
 * Assigned is a bool that defaults to false when omitted.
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
    [Route("/Location/GetLocationByBuilding", "GET")]
    [RequiresAnyRole("GodMode", "Location Editor")]
    public class GetLocationByBuilding : QuerySingleton<LocationModel>, IQuery<QuerySingleton<LocationModel>>
    {
        public bool Assigned { get; set; }
        public string BuildingId { get; set; }
        /// <summary>
        /// Ignore is the data annotation OrmLite uses to exclude a property from its column
        /// mapping.
        /// </summary>
        [Ignore]
        public string CustomerId { get; set; }
    }
}
