/*
 * GET query listing projects for one user as ProjectModel rows. It needs authentication and one of
 * four roles.
 */
using ServiceStack;
using ServiceStack.DataAnnotations;
using ServiceStack.Velvobex;
using Velvobex.Portal.FrameworkModel;
using Velvobex.Portal.FrameworkModel.Messages;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Projects.Models;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Projects.Queries
{
    [Route("/Project/GetProjectsByUser", "GET")]
    [RequiresAnyRole("Administrator", "Data Administrator", "GodMode", "Location Editor")]
    [Authenticate]
    public class GetProjectsByUser : QueryList<ProjectModel>, IQuery<QueryList<ProjectModel>>, IMessage
    {       
        /// <summary>
        /// Boolean paired with UserId; false when omitted.
        /// </summary>
        public bool Assigned { get; set; }
        /// <summary>
        /// The user whose projects are listed, as a string.
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// [Ignore] keeps CustomerId out of data mapping.
        /// </summary>
        [Ignore]
        public string CustomerId { get; set; }    
    }
}
