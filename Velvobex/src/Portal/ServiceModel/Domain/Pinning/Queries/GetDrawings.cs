/*
 * GET query that returns DrawingModel rows through QueryData filtering. It is limited to
 * authenticated callers in one of three roles and carries the caller's context.
 */
using ServiceStack;
using ServiceStack.Velvobex;
using Velvobex.Portal.FrameworkModel;
using Velvobex.Portal.FrameworkModel.Messages;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.DocumentStorage.Models;
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Pinning.Queries
{
    [Route("/Pinning/Drawings", "GET")]
    [RequiresAnyRole("GodMode", "KingMode", "Administrator")]
    [Authenticate]
    [QueryData(QueryTerm.Or)]
    public class GetDrawings : QueryData<DrawingModel>, IQuery<QueryList<DrawingModel>>, IMessage, IUserBoundMessage
    {
        /// <summary>
        /// Caller context required by IUserBoundMessage; it is not a filter field.
        /// </summary>
        public UserContext Context { get; set; }
    }
}
