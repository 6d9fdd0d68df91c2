using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Domain.Database.Models;
using Velvobex.Portal.ServiceModel.Messages;
using ServiceStack;
using ServiceStack.Velvobex;

namespace Velvobex.Portal.ServiceModel.Domain.Database.Queries;

/// <summary>
/// A GodMode-only AutoQuery Data request that lists TableModel rows in a QueryList, combining
/// filter conditions with OR by default and carrying the caller's UserContext.
/// </summary>
[Authenticate]
[QueryData(DefaultTerm = QueryTerm.Or)]
[Route("/Table/GetTables", "GET")]
[RequiresAnyRole("GodMode")]
public class GetTables : QueryData<TableModel>, IQuery<Objects.QueryList<TableModel>>, IUserBoundMessage
{
    public UserContext Context { get; set; }
}
