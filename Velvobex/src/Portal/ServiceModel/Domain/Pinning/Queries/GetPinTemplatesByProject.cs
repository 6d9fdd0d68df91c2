/*
 * GET query listing pin templates for one project, built on UserBoundPortalQuery so the caller's
 * context comes from the base type. Access needs authentication and one of three roles.
 */
using ServiceStack;
using ServiceStack.DataAnnotations;
using ServiceStack.Velvobex;
using Velvobex.Portal.FrameworkModel;
using Velvobex.Portal.ServiceModel.Types;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Domain.Pinning.Models;

namespace Velvobex.Portal.ServiceModel.Domain.Pinning.Queries
{
    [Authenticate]
    [Route("/Pinning/GetPinTemplatesByProject", "GET")]
    [RequiresAnyRole("GodMode", "KingMode", "Administrator")]
    public class GetPinTemplatesByProject : UserBoundPortalQuery<QueryList<PinTemplateModel>>
    {
        /// <summary>
        /// Boolean filter sent with ProjectId; false when the client omits it.
        /// </summary>
        public bool Assigned { get; set; }
        /// <summary>
        /// Project whose templates are examined.
        /// </summary>
        public string ProjectId { get; set; }

        /// <summary>
        /// [Ignore] keeps it out of data mapping.
        /// </summary>
        [Ignore]
        public string CustomerId { get; set; }

    }

}
