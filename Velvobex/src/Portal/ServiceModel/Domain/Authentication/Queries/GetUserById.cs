/*
 * Request for one UserModel, wrapped in a QuerySingleton and selected by UserId. It implements
 * IQuery directly rather than the user-bound base, and it requires authentication plus any of
 * seven listed roles, DeviceManager among them.
 */
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.Authentication.Queries
{
    [Authenticate,
     Route("/Authentication/GetUserById", "GET"),
     RequiresAnyRole(
        Role.RoleNames.Administrator,
        Role.RoleNames.GodMode,
        Role.RoleNames.UserManager,
        Role.RoleNames.KingMode,
        Role.RoleNames.RoleManager,
        Role.RoleNames.DataGroupManager,
        Role.RoleNames.DeviceManager)]
    public class GetUserById : Velvobex.Portal.FrameworkModel.Queries.IQuery<QuerySingleton<UserModel>>
    {
        #region Declarations
        public string UserId { get; set; }
        /// <summary>
        /// Lets the caller ask for the ProfilePicture bytes in the returned UserModel.
        /// </summary>
        public bool IncludeProfilePicture { get; set; }
        #endregion
    }
}
