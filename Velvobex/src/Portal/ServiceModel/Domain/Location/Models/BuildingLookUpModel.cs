/*
 * Minimal building record holding code, name and area id, which BuildingModel extends with the
 * full set of building fields.
 */
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Location.Models
{
    public class BuildingLookUpModel : PortalModel
    {
        public string Code { get; set; }

        public string Name { get; set; }

        public string AreaId { get; set; }
    }
}
