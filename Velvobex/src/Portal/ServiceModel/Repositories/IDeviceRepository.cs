/*
 * Reads and updates customer devices: flag bits, lookup by id or identifier, web client
 * registration and sync timing, and user assignment. Every call except GetCustomerIdByIdentifier
 * is scoped by customer id.
 */
using System.Threading;
using System.Threading.Tasks;
using Velvobex.Portal.ServiceModel.Domain.Device.Models;

namespace Velvobex.Portal.ServiceModel.Repositories;


public interface IDeviceRepository
{
    /// <summary>
    /// Flags is a DeviceFlags bit set, so one call can set or clear several bits.
    /// </summary>
    Task SetDeviceFlag(Guid customerId, Guid id, DeviceFlags flags);

    Task ClearDeviceFlag(Guid customerId, Guid id, DeviceFlags flags);

    DeviceModel GetDeviceByIdentifier(Guid customerId, Guid identifier);
    Task<DeviceModel> GetDevice(Guid customerId, Guid id, CancellationToken token);

    /// <summary>
    /// Nullable result, so a caller must handle an identifier with no customer.
    /// </summary>
    Guid? GetCustomerIdByIdentifier(Guid deviceIdentifier);

    DeviceModel RegisterWebClient(Guid customerId, Guid identifier, string name, string ipAddress);

    void SetWebClientSyncTime(Guid customerId, Guid identifier, string ipAddress, bool start);

    Task<List<Guid>> GetDevicesAssignedToUser(Guid customerId, Guid userId, CancellationToken token);
}
