/*
 * Request for one user's picture as an ImagesStoreModel, identified by UserId and sent with a
 * UrlReferrer string. It is marked Authenticate and requires any one of six listed roles,
 * including DataGroupManager.
 */
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.Authentication.Queries
{
    [Authenticate,
     RequiresAnyRole(
        Role.RoleNames.Administrator,
         Role.RoleNames.GodMode,
         Role.RoleNames.UserManager,
         Role.RoleNames.KingMode,
         Role.RoleNames.RoleManager,
         Role.RoleNames.DataGroupManager),
     Route("/Authentication/GetProfilePictureForUser", "GET")]
    public class GetProfilePictureForUser : IQuery<ImagesStoreModel>
    {
        #region Declarations
        public string UrlReferrer { get; set; }
        public string UserId { get; set; }
        #endregion
    }
}
