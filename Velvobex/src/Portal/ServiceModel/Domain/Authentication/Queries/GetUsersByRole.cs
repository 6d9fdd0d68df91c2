using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.Authentication.Queries
{
    /// <summary>
    /// Same five roles as GetRolesByUser. DataGroupManager and DeviceManager, which may call
    /// GetUsers, are not accepted here.
    /// </summary>
    [Authenticate,
     RequiresAnyRole(
        Role.RoleNames.GodMode,
        Role.RoleNames.KingMode,
        Role.RoleNames.UserManager,
        Role.RoleNames.Administrator,
        Role.RoleNames.RoleManager),
     Route("/Authentication/GetUsersByRole", "GET")]
    public class GetUsersByRole : UserBoundPortalQuery<QueryList<UserModel>>
    {
        #region Declarations

        /// <summary>
        /// Gets or sets a value indicating whether [assigned to role].
        /// </summary>
        /// <value><c>true</c> if [assigned to role]; otherwise, <c>false</c>.</value>
        public bool Assigned { get; set; }

        /// <summary>
        /// Gets or sets the role identifier.
        /// </summary>
        /// <value>The role identifier.</value>
        public string RoleId { get; set; }

        #endregion Declarations
    }
}
