/*
 * Defines the GET request /Resources/ReportsAndDashboardsView, a QueryData search over
 * ResourceModel that any authenticated user may send, since it has no role restriction and no OR
 * default like the admin query.
 */
using Velvobex.Portal.FrameworkModel.Messages;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Resources.Models;
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.Resources.Queries
{
    //ServiceStack Endpoint Definitions
    [ServiceStack.Velvobex.Authenticate]
    [Route("/Resources/ReportsAndDashboardsView", "GET")]
    public class GetReportsAndDashboardsView : QueryData<ResourceModel>, IQuery<QueryList<ResourceModel>>, IUserBoundMessage
    {
        public UserContext Context { get; set; }

        public string SystemResourceFilter { get; set; }
    }
}
