/*
 * Request for GET /Content/GetContentById that returns a single ContentModel chosen by the
 * ContentId string. Callers must be authenticated and hold Portal Designer or GodMode.
 */
using ServiceStack;
using ServiceStack.Velvobex;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Types;
using Velvobex.Portal.ServiceModel.Domain.Content.Models;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Content.Queries;

[Authenticate]
[Route("/Content/GetContentById", Verbs.GET)]
[RequiresAnyRole("Portal Designer", "GodMode")]

public class GetContentById : UserBoundPortalQuery<QuerySingleton<ContentModel>>
{
	public string ContentId { get; set; }
}
