using Velvobex.Portal.FrameworkModel.Commands;
using Velvobex.Portal.FrameworkModel.Messages;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Types
{
    /// <summary>Base of the portal's commands.</summary>
    public class PortalCommand : IdSource<string>, ICommand, IMessage
    {
    }
}
