using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.Authentication.Queries
{
    /// <summary>
    /// Any one of these four roles is enough. UserManager and RoleManager, accepted by GetUsers,
    /// are not accepted here.
    /// </summary>
    [Authenticate,
     RequiresAnyRole(
         Role.RoleNames.GodMode,
        Role.RoleNames.KingMode,
        Role.RoleNames.DataGroupManager,
        Role.RoleNames.Administrator),
     Route("/Authentication/GetUsersByDataGroup", "GET")]
    public class GetUsersByDataGroup : UserBoundPortalQuery<QueryList<UserModel>>
    {
        #region Declarations

        /// <summary>
        /// Gets or sets a value indicating whether [assigned to data group].
        /// </summary>
        /// <value><c>true</c> if [assigned to data group]; otherwise, <c>false</c>.</value>
        public bool Assigned { get; set; }

        /// <summary>
        /// Gets or sets the data group identifier.
        /// </summary>
        /// <value>The data group identifier.</value>
        public string DataGroupId { get; set; }

        #endregion Declarations
    }
}
