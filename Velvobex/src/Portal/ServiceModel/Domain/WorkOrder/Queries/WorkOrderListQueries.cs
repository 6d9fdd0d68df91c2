using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Models;
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.WorkOrder.Queries
{
    /// <summary>The work order categories offered when a work order is created.</summary>
    [Route("/WorkOrder/GetCategories", HttpMethods.Get)]
    [Authenticate]
    [RequiresAnyRole("Self Service Work Orders", "GodMode")]
    public class GetCategories : QueryData<CategoryModel>, IQuery<QueryList<CategoryModel>>, IUserBoundMessage
    {
        public UserContext Context { get; set; }
    }

    /// <summary>The contracts a new work order may be raised against.</summary>
    [Route("/WorkOrder/GetContracts", HttpMethods.Get)]
    [Authenticate]
    [RequiresAnyRole("Self Service Work Orders", "GodMode")]
    public class GetContracts : QueryData<ContractModel>, IQuery<QueryList<ContractModel>>, IUserBoundMessage
    {
        public UserContext Context { get; set; }
    }

    /// <summary>The events logged against one work order.</summary>
    [Route("/WorkOrder/GetEvents", HttpMethods.Get)]
    [Authenticate]
    [RequiresAnyRole("Self Service Work Orders", "GodMode")]
    public class GetEvents : QueryData<EventModel>, IQuery<QueryList<EventModel>>, IUserBoundMessage
    {
        public string WorkOrderId { get; set; }
        public UserContext Context { get; set; }
    }
}
