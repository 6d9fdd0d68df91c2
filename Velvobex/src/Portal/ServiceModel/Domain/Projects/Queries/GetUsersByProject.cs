/*
 * GET query listing users for a project as UserModel rows, limited to authenticated callers in one
 * of four roles.
 */
using ServiceStack;
using ServiceStack.DataAnnotations;
using ServiceStack.Velvobex;
using Velvobex.Portal.FrameworkModel;
using Velvobex.Portal.FrameworkModel.Messages;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Domain.Projects.Models;
using Velvobex.Portal.ServiceModel.Types;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Projects.Queries
{
    [Route("/Project/GetUsersByProject", "GET")]
    [RequiresAnyRole("Administrator", "Data Administrator", "GodMode", "Location Editor")]
    [Authenticate]
    public class GetUsersByProject : QueryList<UserModel>, IQuery<QueryList<UserModel>>, IMessage
    {       
        /// <summary>
        /// Boolean paired with ProjectId; false when the client omits it.
        /// </summary>
        public bool Assigned { get; set; }
        /// <summary>
        /// Project whose users are listed.
        /// </summary>
        public string ProjectId { get; set; }

        /// <summary>
        /// [Ignore] excludes it from data mapping.
        /// </summary>
        [Ignore]
        public string CustomerId { get; set; }
     }
}
