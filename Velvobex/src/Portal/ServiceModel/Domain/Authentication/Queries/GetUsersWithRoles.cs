/*
 * User-bound request listing UserModel entries filtered by role names, an active-devices flag and
 * an optional user id to leave out. Its role list adds InsightSupervisor to the usual managers.
 */
using System;
using System.Collections.Generic;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.Authentication.Queries;

[Authenticate,
     RequiresAnyRole(
         Role.RoleNames.GodMode,
         Role.RoleNames.KingMode,
         Role.RoleNames.UserManager,
         Role.RoleNames.Administrator,
         Role.RoleNames.RoleManager,
         Role.RoleNames.InsightSupervisor),
     Route("/Authentication/GetUsersWithRoles", "GET")]
public class GetUsersWithRoles : UserBoundPortalQuery<QueryList<UserModel>>
{
   #region Declarations

   public List<string> RoleNames { get; set; }
   public bool OnlyWithActiveDevices { get; set; }
   /// <summary>
   /// Nullable, so it stays null when the caller does not send it.
   /// </summary>
   public Guid? ExcludeUserId { get; set; }
   #endregion Declarations
}
