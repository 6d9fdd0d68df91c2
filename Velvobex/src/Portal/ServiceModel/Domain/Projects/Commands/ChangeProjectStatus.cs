/*
 * POST command that sets the status of one project. It needs authentication and one of four roles.
 */
using Velvobex.Portal.FrameworkModel;
using ServiceStack;
using ServiceStack.Velvobex;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.Projects.Commands
{
    [Authenticate]
    [Route("/Project/ChangeProjectStatus", "POST")]
    [RequiresAnyRole("Administrator", "Data Administrator", "GodMode", "Location Editor")]
    public class ChangeProjectStatus : UserBoundPortalCommand
    {
        public string ProjectId { get; set; }

        /// <summary>
        /// Nullable, so an omitted status arrives as null instead of the enum's default value.
        /// </summary>
        public ProjectStatus? Status { get; set; }

    }
}
