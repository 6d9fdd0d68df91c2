/*
 * Declares an AutoQuery Data request over TranslationGroupModel at GET /TranslationGroups, limited
 * to the KingMode or GodMode roles. Results come back as a QueryList. It also carries a
 * UserContext as an IUserBoundMessage.
 */
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Translation.Models;
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;
using ServiceStack.Velvobex;

namespace Velvobex.Portal.ServiceModel.Domain.Translation.Queries;

[RequiresAnyRole(
    nameof(PortalRole.KingMode),
    nameof(PortalRole.GodMode))]
[Route("/TranslationGroups", Verbs.GET)]
public class GetTranslationGroups : QueryData<TranslationGroupModel>, IQuery<QueryList<TranslationGroupModel>>, IUserBoundMessage
{
    public UserContext Context { get; set; }
}
