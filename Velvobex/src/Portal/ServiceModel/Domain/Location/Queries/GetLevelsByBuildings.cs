/*
 * Requests levels for several buildings at once through a list of ids. Access is limited to
 * Administrator, KingMode and GodMode, a different role set from the other level queries.
 */
using System.Collections.Generic;

using ServiceStack;
using ServiceStack.Velvobex;

using Velvobex.Portal.ServiceModel.Domain.Location.Models;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.Location.Queries
{
    [Authenticate]
    [Route("/Location/GetLevelsByBuildings", "GET")]
    [RequiresAnyRole("Administrator", "KingMode", "GodMode")]
    public class GetLevelsByBuildings : UserBoundPortalQuery<QueryList<LevelModel>>
    {
        public List<string> BuildingIds { get; set; }
    }
}
