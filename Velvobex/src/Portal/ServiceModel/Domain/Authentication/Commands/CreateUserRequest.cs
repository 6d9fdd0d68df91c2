/*
 * Defines the POST request for creating a user, open only to authenticated callers holding one of
 * four roles, together with its validator. The request carries identity fields, password-policy
 * flags, profile data, and lists of roles and data groups to assign or unassign. The validator
 * requires Id, EmailAddress, FullName and Password, caps several fields at 256 characters, and
 * checks that ConfirmPassword matches Password.
 */
using System;
using System.Collections.Generic;
using FluentValidation;
using Velvobex.Portal.ServiceModel.Domain.Authorisation.Models;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Models;
using Velvobex.Portal.ServiceModel.Types;
using Velvobex.Portal.ServiceModel.Utility;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.Authentication.Commands;

[Route("/Authentication/CreateUserRequest", "POST")]
[ServiceStack.Velvobex.Authenticate]
[ServiceStack.Velvobex.RequiresAnyRole("GodMode", "KingMode", "User Manager", "Administrator")]
public class CreateUserRequest : UserBoundPortalCommand, IUserCreateUpdateRequest
{
    public string Name { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string FullName { get; set; }
    public string ExternalId { get; set; }
    public string SsoIdentity { get; set; }
    public string EmailAddress { get; set; }
    public bool PasswordChangeRequired { get; set; }
    public DateTimeOffset? PasswordChangeDate { get; set; }
    public bool PasswordNeverExpires { get; set; }
    public DateTime? ExpirationDate { get; set; }
    public bool Disabled { get; set; }
    public string ActivationUrl { get; set; }
    public byte[] UserProfilePicture { get; set; }
    public string Password { get; set; }
    public string ConfirmPassword { get; set; }
    public List<RoleModel> RolesToAssign { get; set; }
    public List<RoleModel> RolesToUnassign { get; set; }
    public List<DataGroupModel> DataGroupsToAssign { get; set; }
    public List<DataGroupModel> DataGroupsToUnassign { get; set; }
}

public class CreateUserRequestValidator : AbstractValidator<CreateUserRequest>
{
    public CreateUserRequestValidator()
    {
        // Id is not declared on this class, so it comes from the base command or the interface; a
        // missing or empty Id fails validation.
        RuleFor(r => r.Id).NotEmpty().WithName("Id");
        RuleFor(r => r.ExternalId).MaximumLength(256).WithName("ExternalId");
        RuleFor(r => r.SsoIdentity).MaximumLength(256).WithName("SsoIdentity");
        RuleFor(r => r.EmailAddress).NotEmpty().MaximumLength(256).EmailAddress().WithName("EmailAddress");
        RuleFor(r => r.FullName).NotEmpty().MaximumLength(256).WithName("Full Name");
        RuleFor(r => r.Password).NotEmpty().WithName("Password");
        // The When condition covers both ConfirmPassword checks, so when Password is empty neither
        // runs and only Password's own failure is reported. WithMessage replaces only the message
        // of the Equal check. For example, Password "a" with ConfirmPassword "b" yields the
        // passwords-should-match message.
        RuleFor(r => r.ConfirmPassword).NotEmpty().Equal(r => r.Password).When(r => !string.IsNullOrEmpty(r.Password))
            .WithMessage(VelvobexStringValidator.Messages.PasswordsShouldMatch);
    }
}
