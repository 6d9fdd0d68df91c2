/*
 * Anonymous GET query for a user's navigation, answered with UserNavigationModel. The caller
 * context comes from UserBoundPortalQuery.
 */
using Velvobex.Portal.FrameworkModel.Messages;
using Velvobex.Portal.FrameworkModel.Queries;
using ServiceStack;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Types;
using Velvobex.Portal.ServiceModel.Domain.Portal.Models;

namespace Velvobex.Portal.ServiceModel.Domain.Portal.Queries
{
    [Route("/Portal/GetNavigation", "GET")]
    [NoAuthenticate]
    public class GetUserNavigation : UserBoundPortalQuery<UserNavigationModel>
    {
        /// <summary>
        /// Unlike the other CustomerId fields in this document, this one has no [Ignore] and is a
        /// normal request field.
        /// </summary>
        public string CustomerId { get; set; }
    }
}
