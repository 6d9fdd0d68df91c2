/*
 * GET /Location/GetStaffLocations query over LocationModel that needs only authentication, with no
 * role check, and is answered with a plain List. The parameterless constructor lets the framework
 * build the request when it deserializes one. The two-argument constructor lets code create the
 * request directly with a building and a level.
 */
using Velvobex.Portal.ServiceModel.Domain.Location.Models;
using ServiceStack;
using ServiceStack.DataAnnotations;
using System.Collections.Generic;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.WorkOrder.Queries
{
    [Route("/Location/GetStaffLocations", HttpMethods.Get)]
    [Authenticate]
    public class GetStaffLocations :
        QueryData<LocationModel>,
        IQuery<List<LocationModel>>
    {
        public GetStaffLocations()
        {
        }

        public GetStaffLocations(string buildingId, string levelId)
        {
            BuildingId = buildingId;
            LevelId = levelId;
        }

        /// <summary>
        /// Neither constructor sets it, so it stays null until a caller assigns it.
        /// </summary>
        [Ignore]
        public string CustomerId { get; set; }
        public string BuildingId { get; set; }
        public string LevelId { get;set; }
    }
}
