/*
 * GET request for a single custom icon, identified by the id segment of the route and open only to
 * authenticated GodMode or Administrator users. The answer is wrapped in a QuerySingleton of
 * CustomIconModel.
 */
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Icon.Models;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;
using ServiceStack.Velvobex;

namespace Velvobex.Portal.ServiceModel.Domain.Icon.Queries
{
    [Authenticate]
    [RequiresAnyRole("GodMode", "Administrator")]
    [Route("/Icon/GetIcon/{id}", "GET")]
    public class GetCustomIcon : UserBoundPortalQuery<QuerySingleton<CustomIconModel>>
    {
        public string Id { get; set; }
    }
}
