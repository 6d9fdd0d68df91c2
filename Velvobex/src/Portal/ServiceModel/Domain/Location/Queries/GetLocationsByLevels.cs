/*
 * Requests the locations on a set of levels given as a list of ids, carrying a UserContext as
 * IUserBoundMessage requires. Unlike the neighbouring location queries, it declares no QueryData
 * default term.
 */
using System.Collections.Generic;

using ServiceStack;
using ServiceStack.Velvobex;

using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Location.Models;
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Location.Queries
{
    [Authenticate]
    [RequiresAnyRole("Administrator", "Data Administrator", "GodMode", "Location Editor")]
    [Route("/Location/GetLocationsByLevels", "GET")]
    public class GetLocationsByLevels : QueryList<LocationModel>, IQuery<QueryList<LocationModel>>, IUserBoundMessage
    {
        public List<string> LevelIds { get; set; }
        public UserContext Context { get; set; }
    }
}
