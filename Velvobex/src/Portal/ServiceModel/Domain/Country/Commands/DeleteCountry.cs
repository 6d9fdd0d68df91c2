/*
 * POST /Country/DeleteCountry command whose only input is the inherited Id. Its validator rejects
 * an empty Id and reports it as CountryId.
 */
using FluentValidation;
using ServiceStack;
using ServiceStack.Velvobex;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.Country.Commands;

[Authenticate]
[Route("/Country/DeleteCountry", Verbs.POST)]
[RequiresAnyRole("Administrator", "Data Administrator", "GodMode", "KingMode")]
public class DeleteCountry : UserBoundPortalCommand
{
}

public class DeleteCountryValidator : AbstractValidator<DeleteCountry>
{
    public DeleteCountryValidator()
    {
        RuleFor(r => r.Id).NotEmpty().WithName("CountryId");
    }
}
