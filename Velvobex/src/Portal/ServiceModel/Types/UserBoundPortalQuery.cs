/*
 * Query base, typed by its response, that carries the caller's context.
 */
using System.Runtime.Serialization;
using Velvobex.Portal.FrameworkModel.Messages;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Messages;

namespace Velvobex.Portal.ServiceModel.Types
{
    /// <summary>A query answered for the signed-in user.</summary>
    public class UserBoundPortalQuery<TResponse> : IUserBoundQuery<TResponse>, IMessage
    {
        /// <summary>
        /// IgnoreDataMember makes JsonHttpClient leave Context out of the query string, so the
        /// client never sends it.
        /// </summary>
        [IgnoreDataMember]
        public UserContext Context { get; set; }
    }
}
