/*
 * GET request for one level. LevelId is bound from the route path, so /Location/GetLevelById/abc
 * sets it to "abc". The Self Service Work Orders role is accepted in addition to the four editing
 * roles.
 */
using ServiceStack;
using ServiceStack.Velvobex;

using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Location.Models;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Location.Queries
{
    [Authenticate]
    [Route("/Location/GetLevelById/{LevelId}", "GET")]
    [RequiresAnyRole("Administrator", "Data Administrator", "GodMode", "Location Editor", "Self Service Work Orders")]
    public class GetLevelById : QuerySingleton<LevelModel>, IQuery<QuerySingleton<LevelModel>>
    {
        public string LevelId { get; set; }
    }
}
