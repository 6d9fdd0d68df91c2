/*
 * Event entry for a work order: its event text and notes, who logged it and when, with DateLogged
 * allowed to be null. It links to its work order and customer by string ids, not nested objects.
 */
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack.DataAnnotations;
using System;

namespace Velvobex.Portal.ServiceModel.Domain.WorkOrder.Models
{
    public class EventModel : PortalModel
    {
        public DateTimeOffset? DateLogged { get; set; }
        public string Event { get; set; }
        public string Notes { get; set; }
        public string LoggedBy { get; set; }
        public string WorkOrderId { get; set; }
        public string CustomerId { get; set; }
    }
}
