/*
 * Defines the authenticated GET request that lists countries as CountryModel results, allowed only
 * for callers holding at least one of four listed roles.
 */
using ServiceStack;
using ServiceStack.Velvobex;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Country.Models;
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Country.Queries;

[Authenticate]
[Route("/Country/GetCountries", Verbs.GET)]
[QueryData(DefaultTerm = QueryTerm.Or)]
[RequiresAnyRole("Administrator", "Data Administrator", "GodMode", "KingMode")]
public class GetCountries : QueryData<CountryModel>, IQuery<QueryList<CountryModel>>, IUserBoundMessage
{
    public UserContext Context { get; set; }
}
