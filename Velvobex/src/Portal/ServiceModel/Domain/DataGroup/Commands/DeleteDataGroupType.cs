/*
 * A POST command that deletes a data group type. It adds no fields, so the type is picked by the
 * inherited Id, and the validator below refuses an empty value, labelling it "DataGroupType Id".
 */
using FluentValidation;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Queries;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;
using ServiceStack.Velvobex;

namespace Velvobex.Portal.ServiceModel.Domain.DataGroup.Commands;

[Authenticate]
[Route("/DataGroup/DeleteDataGroupType", "POST")]
[RequiresAnyRole("GodMode", "KingMode", "Data Group Manager", "Administrator")]
public class DeleteDataGroupType : UserBoundPortalCommand
{
    public DeleteDataGroupType()
    {
    }
}

public class DeleteDataGroupTypeValidator : AbstractValidator<DeleteDataGroupType>
{
    public DeleteDataGroupTypeValidator()
    {
        RuleFor(r => r.Id).NotEmpty().WithName("DataGroupType Id");
    }
}
