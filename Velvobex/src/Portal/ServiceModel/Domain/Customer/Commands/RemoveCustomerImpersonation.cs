/*
 * POST /Customer/RemoveCustomerImpersonation command with no fields, open only to the GodMode and
 * KingMode roles.
 */
using ServiceStack;
using ServiceStack.Velvobex;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.Customer.Commands;

[Authenticate]
[Route("/Customer/RemoveCustomerImpersonation", Verbs.POST)]
[RequiresAnyRole("GodMode", "KingMode")]
public class RemoveCustomerImpersonation : UserBoundPortalCommand
{
}
