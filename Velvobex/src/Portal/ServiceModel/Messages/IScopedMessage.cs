/*
 * Flags a message as scoped; IgnoreDataMember keeps Scoped out of serialization.
 */
using System.Runtime.Serialization;

namespace Velvobex.Portal.ServiceModel.Messages
{
    public interface IScopedMessage
    {
        [IgnoreDataMember]
        bool Scoped { get; set; }
    }
}
