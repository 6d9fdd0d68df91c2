/*
 * Project read model: name, code, the owning data group's id held as a string, and the data group
 * model itself.
 */
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Models;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.WorkOrder.Models
{
    public class ProjectModel : PortalModel
    {
        public string Name { get; set; }
        public string Code { get; set; }
        public string DataGroupId { get; set; }
        public DataGroupModel DataGroup { get; set; }
    }
}
