/*
 * GET request listing department lookups as LookUpModel rows. It declares no fields of its own, so
 * every input comes from its user-bound base query, and it still sets OR as the default AutoQuery
 * term.
 */
using ServiceStack;
using ServiceStack.Velvobex;

using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.LookUps.Models;
using Velvobex.Portal.FrameworkModel.Messages;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.Location.Queries;

[Route("/Location/GetDepartments", "GET")]
[Authenticate]
[RequiresAnyRole(new string[] { "GodMode", "KingMode", "Administrator", "Data Administrator", "Location Editor" })]
[QueryData(DefaultTerm = QueryTerm.Or)]
public class GetDepartments : UserBoundPortalQuery<QueryList<LookUpModel>>, IQuery<QueryList<LookUpModel>>, IMessage
{
}
