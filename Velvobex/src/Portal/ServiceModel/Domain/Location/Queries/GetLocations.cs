/*
 * Queries location list rows, optionally narrowed by building and level, combining plain filters
 * with Or by default. LocationModel marks BuildingId and LevelId with Ensure. The allowed roles
 * add Self Service Work Orders and Device Manager to the four editing roles.
 */
using ServiceStack;
using ServiceStack.Velvobex;

using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Location.Models;
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Location.Queries
{
    [Authenticate]
    [Route("/Location/GetLocations", "GET")]
    [QueryData(DefaultTerm = QueryTerm.Or)]
    [RequiresAnyRole("Administrator", "Data Administrator", "GodMode", "Location Editor", "Self Service Work Orders", "Device Manager")]
    public class GetLocations : QueryData<LocationsModel>, IQuery<QueryList<LocationsModel>>, IUserBoundMessage
    {
        public GetLocations() { }
        /// <summary>
        /// Sets both filters at once. Passing null for either leaves that filter unset.
        /// </summary>
        public GetLocations(string buildingId, string levelId)
        {
            BuildingId = buildingId;
            LevelId = levelId;
        }

        /// <summary>
        /// A UserContext slot, as required by IUserBoundMessage.
        /// </summary>
        public UserContext Context { get; set; }
        public string BuildingId { get; set; }
        public string LevelId { get; set; }
    }
}
