using System.Collections.Generic;
using ServiceStack;
using ServiceStack.Velvobex;
using Velvobex.Portal.ServiceModel.Domain.Location.Models;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.Location.Queries
{
    /// <summary>
    /// The level/building pairings of the buildings, with their floor areas. LevelsToAssign are
    /// levels not yet saved against the building, for which rows are included too.
    /// </summary>
    [Authenticate]
    [Route("/Location/GetLevelBuildings", "GET")]
    [RequiresAnyRole("Administrator", "Data Administrator", "GodMode", "Location Editor")]
    public class GetLevelBuildings : UserBoundPortalQuery<QueryList<LevelBuildingsModel>>
    {
        public List<string> BuildingIds { get; set; }
        public List<LevelModel> LevelsToAssign { get; set; }
    }
}
