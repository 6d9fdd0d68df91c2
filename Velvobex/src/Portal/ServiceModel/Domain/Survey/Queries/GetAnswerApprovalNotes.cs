/*
 * Declares a GET request for the approval notes stored against a survey answer. Callers must be
 * authorised and hold at least one of the listed roles. The answer is a single string in a
 * ScalarResponse.
 */
using Microsoft.AspNetCore.Authorization;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;
using ServiceStack.Velvobex;

namespace Velvobex.Portal.ServiceModel.Domain.Survey.Queries;

[Authorize]
[RequiresAnyRole(
    nameof(PortalRole.GodMode),
    nameof(PortalRole.KingMode),
    nameof(PortalRole.Administrator),
    "Insight Web Surveys",
    "Insight",
    "Insight Read Only Overview")]
[Route("/Survey/ApprovalNotes/{Id}", Verbs.GET)]
public class GetAnswerApprovalNotes : ScalarResponse<string>, IQuery<ScalarResponse<string>>
{
    /// <summary>
    /// Taken from the {Id} segment of the route.
    /// </summary>
    public string Id { get; set; }
}
