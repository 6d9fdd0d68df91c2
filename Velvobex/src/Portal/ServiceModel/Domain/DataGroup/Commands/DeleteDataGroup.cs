/*
 * A POST command that deletes a data group. It carries no fields of its own, so the group is
 * identified by the Id inherited from UserBoundPortalCommand, and its validator rejects an empty
 * Id.
 */
using FluentValidation;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Queries;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;
using ServiceStack.Velvobex;

namespace Velvobex.Portal.ServiceModel.Domain.DataGroup.Commands;

[Authenticate]
[Route("/DataGroup/DeleteDataGroup", "POST")]
[RequiresAnyRole("GodMode", "KingMode", "Data Group Manager", "Administrator")]
public class DeleteDataGroup : UserBoundPortalCommand
{
    public DeleteDataGroup()
    {
    }
}

public class DeleteDataGroupValidator : AbstractValidator<DeleteDataGroup>
{
    public DeleteDataGroupValidator()
    {
        // The error names the field "DataGroup Id" instead of the property name.
        RuleFor(r => r.Id).NotEmpty().WithName("DataGroup Id");
    }
}
