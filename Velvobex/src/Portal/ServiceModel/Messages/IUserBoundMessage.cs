/*
 * Binds a message to a user context that is not serialized.
 */
using System.Runtime.Serialization;

namespace Velvobex.Portal.ServiceModel.Messages
{
    public interface IUserBoundMessage
    {
        [IgnoreDataMember]
        UserContext Context { get; set; }
    }
}
