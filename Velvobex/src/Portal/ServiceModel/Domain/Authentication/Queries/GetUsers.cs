/*
 * Query over UserModel that returns a QueryList. QueryData(QueryTerm.Or) joins the supplied filter
 * conditions with OR, not AND. The caller's UserContext travels on the request through
 * IUserBoundMessage. RoleFilter and DisabledFilter arrive as plain strings. Callers must be
 * authenticated and hold any of seven listed roles.
 */
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.Authentication.Queries;

[Authenticate, RequiresAnyRole(
    Role.RoleNames.GodMode,
    Role.RoleNames.KingMode,
    Role.RoleNames.Administrator,
    Role.RoleNames.DeviceManager,
    Role.RoleNames.UserManager,
   Role.RoleNames.RoleManager,
   Role.RoleNames.DataGroupManager),
     QueryData(QueryTerm.Or),
     Route("/Authentication/GetUsers", "GET")]
public class GetUsers : QueryData<UserModel>, IQuery<QueryList<UserModel>>, IUserBoundMessage
{
   #region Declarations

   /// <summary>
   /// Get or Set the Security Context
   /// </summary>
   /// <value>The context.</value>
   public UserContext Context { get; set; }

   public string RoleFilter { get; set; }

   public string DisabledFilter { get; set; }

   #endregion Declarations
}
