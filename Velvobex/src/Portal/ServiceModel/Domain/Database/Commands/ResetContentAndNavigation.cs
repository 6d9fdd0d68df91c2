/*
 * A GodMode-only POST command with no fields beyond those of UserBoundPortalCommand.
 */
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;
using ServiceStack.Velvobex;

namespace Velvobex.Portal.ServiceModel.Domain.Database.Commands;

[Authenticate]
[Route("/Database/ResetContentAndNavigation", "POST")]
[RequiresAnyRole("GodMode")]
public class ResetContentAndNavigation : UserBoundPortalCommand
{
}
