/*
 * POST /Customer/DeleteCustomerSetting command with no fields of its own, limited to GodMode,
 * KingMode or Administrator.
 */
using ServiceStack;
using ServiceStack.Velvobex;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.Customer.Commands;

[Authenticate]
[Route("/Customer/DeleteCustomerSetting", Verbs.POST)]
[RequiresAnyRole("GodMode", "KingMode", "Administrator")]
public class DeleteCustomerSetting : UserBoundPortalCommand
{
}
