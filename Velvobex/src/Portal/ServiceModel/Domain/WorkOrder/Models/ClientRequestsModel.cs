/*
 * Holds active and historic request counts beside a MyRequests list of WorkOrderModel, which stays
 * null until something assigns it.
 */
using System.Collections.Generic;

namespace Velvobex.Portal.ServiceModel.Domain.WorkOrder.Models
{
    public class ClientRequestsModel
    {
        public int ActiveRequestCount { get; set; }
        public int HistoricRequestCount { get; set; }
        public List<WorkOrderModel> MyRequests { get; set; }
    }
}
