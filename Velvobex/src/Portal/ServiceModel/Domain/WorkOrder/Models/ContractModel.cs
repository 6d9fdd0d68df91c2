/*
 * Contract with a Prefix and a Name on top of the PortalModel base.
 */
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.WorkOrder.Models
{
    public class ContractModel : PortalModel
    {
        public string Prefix { get; set; }
        public string Name { get; set; }
    }
}
