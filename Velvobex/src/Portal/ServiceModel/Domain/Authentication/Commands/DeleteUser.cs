/*
 * Declares the POST request that deletes the user named in SelectedUserId, open to authenticated
 * callers holding any of four roles. Its validator rejects the request when SelectedUserId is null
 * or empty.
 */
using FluentValidation;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.Authentication.Commands;

[ServiceStack.Velvobex.Authenticate]
[Route("/Authentication/DeleteUser", "POST")]
[ServiceStack.Velvobex.RequiresAnyRole("Administrator", "GodMode", "User Manager", "KingMode")]
public class DeleteUser : UserBoundPortalCommand
{
    public string SelectedUserId { get; set; }
}

public class DeleteUserValidator : AbstractValidator<DeleteUser>
{
    public DeleteUserValidator()
    {
        RuleFor(r => r.SelectedUserId).NotEmpty().WithName("SelectedUserId");
    }
}
