using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Translation.Models;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.Navigation.Queries;

/// <summary>
/// Every translation, fetched once at start-up before anyone signs in, so it needs no login.
/// </summary>
[NoAuthenticate]
[Route("/Translation/GetTranslations", Verbs.GET)]
public class GetTranslations : IQuery<QueryList<TranslationModel>>
{
}
