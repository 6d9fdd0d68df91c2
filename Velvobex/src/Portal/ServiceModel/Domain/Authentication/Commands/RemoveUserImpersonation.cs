/*
 * Declares an authenticated POST request with no fields, routed under /Customer, for removing user
 * impersonation.
 */
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.Authentication.Commands;

[Route("/Customer/RemoveUserImpersonation", "POST")]
[ServiceStack.Velvobex.Authenticate]
public class RemoveUserImpersonation : UserBoundPortalCommand
{
}
