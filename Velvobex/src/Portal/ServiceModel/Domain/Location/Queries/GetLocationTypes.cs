/*
 * Requests the list of location types as lookup models. It is built on the user-bound base query,
 * with Or as the default filter term.
 */
using ServiceStack;
using ServiceStack.DataAnnotations;
using ServiceStack.Velvobex;

using Velvobex.Portal.ServiceModel.Domain.LookUps.Models;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.Location.Queries
{
    [Authenticate]
    [Route("/LookUp/GetLocationTypes", "GET")]
    [QueryData(DefaultTerm = QueryTerm.Or)]
    [RequiresAnyRole("Administrator", "Data Administrator", "GodMode", "Location Editor")]
    public class GetLocationTypes : UserBoundPortalQuery<QueryList<LookUpModel>>
    {
        /// <summary>
        /// Ignore is the data annotation OrmLite uses to exclude a property from its column
        /// mapping.
        /// </summary>
        [Ignore]
        public string CustomerId { get; set; }
    }
}
