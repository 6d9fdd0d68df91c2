/*
 * Declares the POST request an authenticated user sends to remove a profile picture, carrying the
 * picture bytes. Its validator rejects a null or zero-length array.
 */
using FluentValidation;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.Authentication.Commands;

[Route("/Authentication/RemoveProfilePicture", "POST")]
[ServiceStack.Velvobex.Authenticate]
public class RemoveProfilePicture : UserBoundPortalCommand
{
    public byte[] ProfilePicture { get; set; }
}

public class RemoveProfilePictureValidator : AbstractValidator<RemoveProfilePicture>
{
    public RemoveProfilePictureValidator()
    {
        RuleFor(r => r.ProfilePicture).NotEmpty().WithName("Profile Picture");
    }
}
