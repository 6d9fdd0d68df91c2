using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Device.Models
{
    /// <summary>
    /// A position reported by a device. On the devices map it also carries the device and its
    /// default or last signed-in user, either of which may be null.
    /// </summary>
    public class GeoPositionModel : PortalModel
    {
        public string DeviceIdentifier { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double? Speed { get; set; }
        public DateTimeOffset? TimeStamp { get; set; }
        public DeviceModel Device { get; set; }
        public UserModel DefaultUser { get; set; }
        public UserModel LastLoggedUser { get; set; }
    }
}
