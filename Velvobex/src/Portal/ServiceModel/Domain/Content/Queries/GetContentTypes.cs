/*
 * Parameterless GET /Content/Types request, limited to Portal Designer or GodMode, answered with
 * an EnumValuesResponse.
 */
using ServiceStack;
using ServiceStack.Velvobex;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Content.Queries;

[Authenticate]
[Route("/Content/Types", Verbs.GET)]
[RequiresAnyRole("Portal Designer", "GodMode")]
public class GetContentTypes : IQuery<EnumValuesResponse>
{
}
