/*
 * Defines the GET /GetAssetsBySchedule request, which returns AssetModelLight entries for the
 * schedule in ScheduleId. The Assigned flag is sent with it and is false whenever the caller
 * leaves it out.
 */
using ServiceStack;
using Velvobex.Portal.ServiceModel.Types;

using Velvobex.Portal.ServiceModel.Domain.Asset.Models;
using Velvobex.Portal.ServiceModel.Objects;

using Velvobex.Portal.FrameworkModel.Queries;

namespace Velvobex.Portal.ServiceModel.Domain.Asset.Queries
{
    [ServiceStack.Velvobex.Authenticate]
    [Route("/GetAssetsBySchedule", "GET")]
    [ServiceStack.Velvobex.RequiresAnyRole("Self Service Work Orders", "GodMode", "Scheduling")]
    public class GetAssetsBySchedule : UserBoundPortalQuery<QueryList<AssetModelLight>>
    {
        public string ScheduleId { get; set; }
        public bool Assigned { get; set; }
    }

}
