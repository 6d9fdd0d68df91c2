/*
 * Command base that also carries the caller's context and customer.
 */
using System.Runtime.Serialization;
using Velvobex.Portal.ServiceModel.Messages;

namespace Velvobex.Portal.ServiceModel.Types
{
    /// <summary>A command handled for the signed-in user.</summary>
    public class UserBoundPortalCommand : PortalCommand, IUserBoundMessage
    {
        /// <summary>
        /// IgnoreDataMember keeps Context and CustomerId out of the JSON body and the query string.
        /// </summary>
        [IgnoreDataMember]
        public UserContext Context { get; set; }

        [IgnoreDataMember]
        public string CustomerId { get; set; }
    }
}
