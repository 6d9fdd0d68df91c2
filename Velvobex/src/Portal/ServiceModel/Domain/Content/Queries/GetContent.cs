/*
 * Request for GET /Content that returns a list of ContentModel records. It requires authentication
 * and the GodMode role, and combines query terms with And by default. Context satisfies
 * IUserBoundMessage.
 */
using ServiceStack;
using ServiceStack.Velvobex;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Domain.Content.Models;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Content.Queries;

[Authenticate]
[Route("/Content", Verbs.GET)]
[QueryData(DefaultTerm = QueryTerm.And)]
[RequiresAnyRole("GodMode")]
public class GetContent : QueryData<ContentModel>, IQuery<QueryList<ContentModel>>, IUserBoundMessage
{
    public UserContext Context { get; set; }
}
