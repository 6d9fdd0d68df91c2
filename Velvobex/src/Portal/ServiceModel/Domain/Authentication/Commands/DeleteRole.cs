/*
 * Declares the POST request that deletes the role identified by RoleId, allowed for authenticated
 * callers holding any of four listed roles.
 */
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.Authentication.Commands;

[ServiceStack.Velvobex.Authenticate]
[Route("/Authentication/DeleteRole", "POST")]
[ServiceStack.Velvobex.RequiresAnyRole("GodMode", "KingMode", "Administrator", "Role Manager")]
public class DeleteRole : UserBoundPortalCommand
{
    public string RoleId { get; set; }
}
