using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Asset.Models;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.Scheduling.Queries
{

    //ServiceStack Endpoint Definitions
    [ServiceStack.Velvobex.Authenticate]
    [Route("/Scheduling/GetAssetsBySchedule")]
    [QueryData(DefaultTerm = QueryTerm.Or)]
    [ServiceStack.Velvobex.RequiresAnyRole("GodMode", Security.Models.Roles.SchedulingRoleName)]
    public class GetAssetsBySchedules : UserBoundPortalQuery<QueryList<AssetModel>>
    {
    }

    //ServiceStack Endpoint Definitions
    [ServiceStack.Velvobex.Authenticate]
    [Route("/Scheduling/GetBuildingsBySchedule")]
    [QueryData(DefaultTerm = QueryTerm.Or)]
    [ServiceStack.Velvobex.RequiresAnyRole("GodMode", Security.Models.Roles.SchedulingRoleName)]
    public class GetBuildingsBySchedules : UserBoundPortalQuery<QueryList<Location.Models.BuildingModel>>
    {
    }
}
