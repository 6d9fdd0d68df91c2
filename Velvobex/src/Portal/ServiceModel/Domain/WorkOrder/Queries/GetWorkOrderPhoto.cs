using System;
using Velvobex.Portal.FrameworkModel.Queries;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.WorkOrder.Queries
{
    /// <summary>
    /// The Id comes from the path. The response is always declared as image/jpeg, whatever bytes
    /// are stored.
    /// </summary>
    [Route("/WorkOrder/WorkOrderPhoto/{Id}", HttpMethods.Get)]
    [Authenticate]
    [AddHeader(ContentType = "image/jpeg")]
    [RequiresAnyRole("Self Service Work Orders", "GodMode")]
    public class GetWorkOrderPhoto :
        IQuery<byte[]>
    {
        /// <summary>
        /// Each new instance gets a fresh tick count in C. For example, two requests built 1 ms
        /// apart differ by 10,000 ticks, so they produce different URLs.
        /// </summary>
        public GetWorkOrderPhoto()
        {
            C = DateTime.UtcNow.Ticks;
        }

        public string Id { get; set; } 

        // to create a unique URL on each Get - because the URL is the cache key
        public long C { get; set; } 
    }
}
