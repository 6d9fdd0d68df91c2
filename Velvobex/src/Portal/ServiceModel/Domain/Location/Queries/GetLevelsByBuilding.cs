/*
 * Requests the levels of one building, and is also open to Self Service Work Orders. Assigned is a
 * bool, so it is false when omitted.
 */
using ServiceStack;
using ServiceStack.DataAnnotations;
using ServiceStack.Velvobex;

using Velvobex.Portal.ServiceModel.Domain.Location.Models;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.Location.Queries
{
    [Authenticate]
    [Route("/Location/GetLevelsByBuilding", "GET")]
    [RequiresAnyRole("Self Service Work Orders", "Administrator", "Data Administrator", "GodMode", "Location Editor")]
    public class GetLevelsByBuilding : UserBoundPortalQuery<QueryList<LevelModel>>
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
