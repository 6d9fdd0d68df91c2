/*
 * Event type entry with a Name that overrides the base Id and also implements IPickListEvent.
 */
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.WorkOrder.Models
{
    public class WorkOrderEventTypeModel : PortalModel , IPickListEvent
    {
        public override string Id { get; set; }
        public string Name { get; set; }
    }
}
