/*
 * Read model for a custom icon, returned by the icon queries. It mirrors the create command's four
 * string fields on top of PortalModel's members.
 */
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Models;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Icon.Models
{
    public class CustomIconModel : PortalModel
    {
        public string Name { get; set; }
        public string Code { get; set; }
        public string Picture { get; set; }
        public string Picture_Metadata { get; set; }
    }
}
