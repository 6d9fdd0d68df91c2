/*
 * GET request returning one CountryModel. The route fills Id from the path, so
 * /Country/GetCountryById/abc sets Id to "abc".
 */
using ServiceStack;
using ServiceStack.Velvobex;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Domain.Country.Models;

namespace Velvobex.Portal.ServiceModel.Domain.Country.Queries;

[Authenticate]
[Route("/Country/GetCountryById/{Id}", Verbs.GET)]
[RequiresAnyRole("Administrator", "Data Administrator", "GodMode", "KingMode")]
public class GetCountryById : IQuery<QuerySingleton<CountryModel>>
{
    public string Id { get; set; }
}
