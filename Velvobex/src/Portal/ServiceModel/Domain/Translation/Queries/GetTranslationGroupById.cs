/*
 * Declares a GET request, limited to the KingMode or GodMode roles, that returns one translation
 * group as a QuerySingleton<TranslationGroupModel>, selected by TranslationGroupId.
 */
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Translation.Models;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;
using ServiceStack.Velvobex;

namespace Velvobex.Portal.ServiceModel.Domain.Translation.Queries;

[RequiresAnyRole(
    nameof(PortalRole.KingMode),
    nameof(PortalRole.GodMode))]
[Route("/TranslationGroupById", Verbs.GET)]
public class GetTranslationGroupById : QuerySingleton<TranslationGroupModel>, IQuery<QuerySingleton<TranslationGroupModel>>
{
    public string TranslationGroupId { get; set; }
}
