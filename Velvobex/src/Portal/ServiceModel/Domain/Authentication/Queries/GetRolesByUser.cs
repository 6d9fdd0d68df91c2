/*
 * User-bound request listing RoleModel entries for SelectedUserId, with an Assigned flag. Callers
 * must be authenticated and hold any of the five listed roles: Administrator, GodMode,
 * UserManager, KingMode or RoleManager.
 */
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Domain.Authorisation.Models;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.Authentication.Queries;

[Authenticate]
[RequiresAnyRole(
    Role.RoleNames.Administrator,
    Role.RoleNames.GodMode,
    Role.RoleNames.UserManager,
    Role.RoleNames.KingMode,
    Role.RoleNames.RoleManager)]
[Route("/Authentication/GetRolesByUser", "GET")]
public class GetRolesByUser : UserBoundPortalQuery<QueryList<RoleModel>>
{
   #region Declarations

   public bool Assigned { get; set; }
   public string SelectedUserId { get; set; }

   #endregion Declarations
}
