/*
 * Requests the list of risk lookups. The class body is empty, so it adds no filter fields, and
 * everything comes from the user-bound base query and its IQuery response type, with Or as the
 * default term.
 */
using ServiceStack;
using ServiceStack.Velvobex;

using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.LookUps.Models;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.Location.Queries
{
    [Authenticate]
    [Route("/LookUp/GetRisk", "GET")]
    [QueryData(DefaultTerm = QueryTerm.Or)]
    [RequiresAnyRole("GodMode", "KingMode", "Administrator", "Data Administrator", "Location Editor")]
    public class GetRisk : UserBoundPortalQuery<QueryList<LookUpModel>>, IQuery<QueryList<LookUpModel>> { }
}
