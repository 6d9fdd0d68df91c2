/*
 * Queries level list rows, with filters combined by Or by default, so each supplied filter widens
 * the match. Fields marked Ensure on the model, such as DataGroupId, still always apply.
 */
using ServiceStack;
using ServiceStack.DataAnnotations;
using ServiceStack.Velvobex;

using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Location.Models;
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Location.Queries
{
    [Route("/Location/GetLevels", "GET")]
    [QueryData(DefaultTerm = QueryTerm.Or)]
    [Authenticate]
    [RequiresAnyRole("Administrator", "Data Administrator", "GodMode", "Location Editor")]
    public class GetLevels : QueryData<LevelsModel>, IQuery<QueryList<LevelsModel>>, IUserBoundMessage
    {
        public GetLevels() { }
        /// <summary>
        /// Builds the request in code with only a building filter. The parameterless constructor is
        /// kept so the request can still be created without arguments.
        /// </summary>
        public GetLevels(string buildingId) => BuildingId = buildingId;
        public string BuildingId { get; set; }
        public UserContext Context { get; set; }
        /// <summary>
        /// Ignore is the data annotation OrmLite uses to exclude a property from its column
        /// mapping.
        /// </summary>
        [Ignore]
        public string CustomerId { get; set; }
    }
}
