/*
 * POST /Settings/CreateAllCountries command with no fields of its own, restricted to
 * Administrator, GodMode or KingMode.
 */
using ServiceStack;
using ServiceStack.Velvobex;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.Country.Commands;

[Authenticate]
[Route("/Settings/CreateAllCountries", Verbs.POST)]
[RequiresAnyRole("Administrator", "GodMode", "KingMode")]
public class CreateAllCountries : UserBoundPortalCommand
{
}
