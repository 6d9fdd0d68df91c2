/*
 * Links a schedule to one object by id, with TableName giving the item kind as a ScheduleItemTypes
 * value and Customer naming the customer.
 */
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types.Scheduling;
using Newtonsoft.Json;

namespace Velvobex.Portal.ServiceModel.Domain.Scheduling.Models
{
    public class ScheduleItemModel : PortalModel
    {
        public string ScheduleId { get; set; }
        public string ObjectId { get; set; }
        public ScheduleItemTypes TableName { get; set; }
        
        public string Customer { get; set; }
    }
}
