// Part of the stand-in for the portal's API server: the Devices entry's requests that no convention
// answers — the device actions (authorise, ban, tracking, sync and kill flags), the assigned user of
// UpdateDevice, the track points (the last one per device, or one device's between two dates) — and
// the list's status and role filters, narrowing what the conventions list.
using ServiceStack;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Domain.Authorisation.Models;
using Velvobex.Portal.ServiceModel.Domain.Device.Commands;
using Velvobex.Portal.ServiceModel.Domain.Device.Models;
using Velvobex.Portal.ServiceModel.Domain.Device.Queries;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.PortalServer;

public class Devices(Store store) : IHandler, IRows
{
    public bool TryAnswer(object request, SeedUser user, out object answer)
    {
        answer = null;
        switch (request)
        {
            case GetDevicesTracking all:
                var last = Points().GroupBy(p => p.DeviceIdentifier).Select(g => g.Last()).Select(Described)
                    .Where(p => all.SelectedUserId == null || p.DefaultUser?.Id == all.SelectedUserId || p.LastLoggedUser?.Id == all.SelectedUserId);
                answer = Answers.List(last);
                return true;
            case GetDeviceTracking one:
                answer = Answers.List(Points().Where(p => string.Equals(p.DeviceIdentifier, one.DeviceIdentifier, StringComparison.OrdinalIgnoreCase)
                    && (one.StartDate == null || p.TimeStamp >= one.StartDate) && (one.EndDate == null || p.TimeStamp <= one.EndDate)));
                return true;
        }
        Action<DeviceModel> change = request switch
        {
            AuthorizeDevice => d => d.IsAuthorised = true,
            BanDevice => d => d.IsAuthorised = false,
            EnableTracking => d => d.TrackDevice = true,
            DisableTracking => d => d.TrackDevice = false,
            ForceSystemSync => d => d.Flags |= DeviceFlags.ForceSystemSync,
            CancelSystemSync => d => d.Flags &= ~DeviceFlags.ForceSystemSync,
            ForceDataSync => d => d.Flags |= DeviceFlags.ForceCustomerSync,
            CancelDataSync => d => d.Flags &= ~DeviceFlags.ForceCustomerSync,
            KillDatabase => d => d.Flags |= DeviceFlags.KillDatabase,
            CancelKillDatabase => d => d.Flags &= ~DeviceFlags.KillDatabase,
            // The dialog sends the assigned user as AutoLoginModelId; the device keeps it as its auto-login user.
            UpdateDevice update => d =>
            {
                d.Name = update.Name;
                d.AutoLoginUserId = update.AutoLoginModelId;
                d.AutoLoginUserName = User(update.AutoLoginModelId?.ToString())?.FullName;
            },
            _ => null,
        };
        if (change == null)
            return false;
        var id = ((PortalCommand)request).Id;
        change((DeviceModel)store.Find(typeof(DeviceModel), id) ?? throw new ApiError(404, "NotFound", $"No device has the id {id}."));
        return true;
    }

    /// <summary>
    /// The devices list narrowed by the status (whether a device is authorised) and the roles (those
    /// of its assigned or last signed-in user), which no model property is named like.
    /// </summary>
    public IEnumerable<object> Rows(object request, SeedUser user, Type m, IEnumerable<object> rows)
    {
        if (request is not GetDevices list)
            return rows;
        var statuses = list.DeviceStatus?.Split(',', StringSplitOptions.RemoveEmptyEntries) ?? Array.Empty<string>();
        var roles = list.RoleFilter?.Split(',', StringSplitOptions.RemoveEmptyEntries)
            .Select(id => (store.Find(typeof(RoleModel), id) as RoleModel)?.Name).ToList();
        return rows.Cast<DevicesModel>().Where(d => (statuses.Length == 0 || statuses.Contains((d.IsAuthorised ? DeviceStatus.Authorised : DeviceStatus.Unauthorised).ToString()))
            && (roles == null || UsersOf(d).Any(u => u?.Roles?.Intersect(roles).Any() == true)));
    }

    private List<GeoPositionModel> Points() =>
        store.All(typeof(GeoPositionModel)).Cast<GeoPositionModel>().OrderBy(p => p.TimeStamp).ToList();

    /// <summary>A track point with its device and the device's assigned and last signed-in users, as the map's tooltips show them.</summary>
    private GeoPositionModel Described(GeoPositionModel stored)
    {
        var point = new GeoPositionModel().PopulateWith(stored);
        var device = store.All(typeof(DeviceModel)).Cast<DeviceModel>()
            .FirstOrDefault(d => string.Equals(d.IdentifierString, point.DeviceIdentifier, StringComparison.OrdinalIgnoreCase));
        point.Device = device;
        var users = UsersOf(device);
        point.DefaultUser = users[0];
        point.LastLoggedUser = users[1];
        return point;
    }

    /// <summary>The device's assigned user and its last signed-in user (null where there is none).</summary>
    public UserModel[] UsersOf(DeviceModel device) => new[]
    {
        User(device?.AutoLoginUserId?.ToString()),
        store.All(typeof(UserModel)).Cast<UserModel>().FirstOrDefault(u => device?.LastLoginUserName != null && u.Name == device.LastLoginUserName),
    };

    private UserModel User(string id) => (UserModel)store.Find(typeof(UserModel), id);
}
