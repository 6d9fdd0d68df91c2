/*
 * An authenticated POST command with no fields beyond UserBoundPortalCommand and no role
 * attribute.
 */
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;
using ServiceStack.Velvobex;

namespace Velvobex.Portal.ServiceModel.Domain.WorkOrder.Commands
{
    [Authenticate]
    [Route("/WorkOrder/AddUserToClientRequest", "POST")]
    public class AddUserToClientRequest : UserBoundPortalCommand
    {
    }
}
