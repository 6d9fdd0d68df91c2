/*
 * Field-less request routed to POST /Application/Restart; callers must be authenticated and hold
 * any one of the listed roles.
 */
using ServiceStack;
using ServiceStack.Velvobex;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.Application.Commands;

[Route("/Application/Restart","POST")]
[Authenticate, RequiresAnyRole("GodMode", "KingMode", "Portal Designer")]
public class RestartApplicationRequest : PortalCommand {
}
