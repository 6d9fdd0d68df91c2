/*
 * Problem entry with a code, category, name and information text; GetProblems returns lists of it,
 * and WorkOrderModel can embed one as Problem.
 */
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.WorkOrder.Models
{
    public class WorkOrderProblemModel : PortalModel
    {
        public string Code { get; set; }
        public string Category { get; set; }
        public string Name { get; set; }
        public string Information { get; set; }
    }
}
