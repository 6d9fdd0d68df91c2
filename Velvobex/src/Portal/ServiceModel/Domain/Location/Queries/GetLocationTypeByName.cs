/*
 * Looks up one location type by name, returning a single lookup model. The route names no HTTP
 * verb, so any verb matches. CustomerId here is an ordinary field without Ignore.
 */
using ServiceStack;
using ServiceStack.Velvobex;

using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.LookUps.Models;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Location.Queries
{
    [Authenticate]
    [Route("/LookUp/GetLocationTypeByName")]
    [RequiresAnyRole("Administrator", "Data Administrator", "GodMode", "Location Editor")]
    public class GetLocationTypeByName : IQuery<QuerySingleton<LookUpModel>>
    {
        public string LocationTypeName { get; set; }

        public string CustomerId { get; set; }
    }
}
