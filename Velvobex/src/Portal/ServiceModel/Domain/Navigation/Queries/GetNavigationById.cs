/*
 * Request for a single menu entry by its id, answered with a single-item wrapper.
 */
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Navigation.Models;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Navigation.Queries
{
    /// <summary>One menu entry by its id.</summary>
    [Route("/Navigation/GetNavigationById", "GET")]
    [Authenticate]
    public class GetNavigationById : IQuery<QuerySingleton<NavigationModel>>
    {
        /// <summary>
        /// Unlike the tree queries, this one is not user-bound and requires only authentication,
        /// with no role.
        /// </summary>
        public string Id { get; set; }
    }
}
