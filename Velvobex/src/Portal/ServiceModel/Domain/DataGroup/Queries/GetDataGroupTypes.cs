/*
 * An AutoQuery Data request, served under /Authentication/ despite its namespace, that lists data
 * group types. DefaultTerm Or joins filter conditions with OR unless a field overrides it. The
 * caller's UserContext travels in Context.
 */
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Models;
using Velvobex.Portal.ServiceModel.Messages;
using ServiceStack;
using ServiceStack.Velvobex;

namespace Velvobex.Portal.ServiceModel.Domain.DataGroup.Queries;

[Authenticate]
[QueryData(DefaultTerm = QueryTerm.Or)]
[Route("/Authentication/GetDataGroupTypes", "GET")]
[RequiresAnyRole("GodMode", "KingMode", "Data Group Manager", "Administrator")]
public class GetDataGroupTypes : QueryData<DataGroupTypeModel>, IQuery<Objects.QueryList<DataGroupTypeModel>>, IUserBoundMessage
{
    public UserContext Context { get; set; }
}
