namespace Velvobex.Portal.ServiceModel.Domain.Device.Models
{
    /// <summary>A row of the devices grid.</summary>
    public class DevicesModel : DeviceModel
    {
    }
}
