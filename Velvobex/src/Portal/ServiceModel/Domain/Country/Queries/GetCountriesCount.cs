/*
 * GET /Country/GetCountriesCount request with no fields, limited to administrator roles. Its
 * result is one integer wrapped in ScalarResponse.
 */
using ServiceStack;
using ServiceStack.Velvobex;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.Country.Queries;

[Authenticate]
[Route("/Country/GetCountriesCount", Verbs.GET)]
[RequiresAnyRole("Administrator", "Data Administrator", "GodMode", "KingMode")]
public class GetCountriesCount : UserBoundPortalQuery<ScalarResponse<int>>
{
}
