using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Device.Models;
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.Device.Queries
{
    /// <summary>
    /// The devices grid. Besides the implicit Contains/Between filters on the model's fields, the
    /// grid sends DeviceStatus (comma-joined DeviceStatus names) and RoleFilter (comma-joined role
    /// ids of the last signed-in user).
    /// </summary>
    [Route("/Device/GetDevices", "GET")]
    [Authenticate]
    [RequiresAnyRole("GodMode", "KingMode", "Device Manager", "Administrator")]
    [QueryData(QueryTerm.Or)]
    public class GetDevices : QueryData<DevicesModel>, IQuery<QueryList<DevicesModel>>, IUserBoundMessage
    {
        public UserContext Context { get; set; }

        public string DeviceStatus { get; set; }

        public string RoleFilter { get; set; }
    }

    [Route("/Device/GetDeviceById", "GET")]
    [Authenticate]
    [RequiresAnyRole("GodMode", "KingMode", "Device Manager", "Administrator")]
    public class GetDeviceById : UserBoundPortalQuery<QuerySingleton<DeviceModel>>
    {
        public string Id { get; set; }
    }

    /// <summary>
    /// Positions recorded by one device. Without dates the whole recorded history is returned;
    /// the dates are nullable so that they are then left out of the query.
    /// </summary>
    [Route("/Device/GetDeviceTracking", "GET")]
    [Authenticate]
    [RequiresAnyRole("GodMode", "KingMode", "Device Manager", "Administrator")]
    public class GetDeviceTracking : UserBoundPortalQuery<QueryList<GeoPositionModel>>
    {
        public string DeviceIdentifier { get; set; }
        public DateTimeOffset? StartDate { get; set; }
        public DateTimeOffset? EndDate { get; set; }
    }

    /// <summary>
    /// The last known position of each tracked device, for the map; SelectedUserId narrows it to
    /// the devices of one user.
    /// </summary>
    [Route("/Device/GetDevicesTracking", "GET")]
    [Authenticate]
    [RequiresAnyRole("GodMode", "KingMode", "Device Manager", "Administrator")]
    public class GetDevicesTracking : UserBoundPortalQuery<QueryList<GeoPositionModel>>
    {
        public string SelectedUserId { get; set; }
    }
}
