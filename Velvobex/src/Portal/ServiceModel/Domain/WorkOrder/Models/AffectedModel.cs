/*
 * Holds a name only, with no PortalModel base or id.
 */
namespace Velvobex.Portal.ServiceModel.Domain.WorkOrder.Models
{
    public class AffectedModel
    {
        public string Name { get; set; }
    }
}
