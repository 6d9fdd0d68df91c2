using Velvobex.Portal.FrameworkModel.Messages;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Scheduling.Models;
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.Scheduling.Queries
{
    //ServiceStack Endpoint Definitions
    [ServiceStack.Velvobex.Authenticate]
    [Route("/Scheduling/GetScheduleItems")]
    [QueryData(DefaultTerm = QueryTerm.Or)]
    [ServiceStack.Velvobex.RequiresAnyRole("GodMode")]
    public class GetScheduleItems : QueryData<ScheduleItemDetailsModel>, IQuery<QueryList<ScheduleItemDetailsModel>>, IUserBoundMessage
    {
        /// <summary>
        /// Narrows the items to one schedule. The endpoint is limited to the Velvobex admin role
        /// only, unlike the other scheduling queries.
        /// </summary>
        public string ScheduleId { get; set; }

        public UserContext Context { get; set; }
    }
}
