/*
 * Describes the POST /Authentication/UpdateUserRequest command, which carries a user's full
 * profile, password settings and role or data-group changes, together with the FluentValidation
 * rules for it. The email and name rules run on every request. The contact and location rules run
 * only when AdminUpdate is false. ConfirmPassword must equal Password only when a real password is
 * supplied.
 */
using System;
using System.Collections.Generic;
using FluentValidation;
using ServiceStack;
using Velvobex.Portal.ServiceModel.Interfaces;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;
using Velvobex.Portal.ServiceModel.Utility;
using Velvobex.Portal.ServiceModel.Domain.Authorisation.Models;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Models;

namespace Velvobex.Portal.ServiceModel.Domain.Authentication.Commands
{
    [ServiceStack.Velvobex.Authenticate]
    [Route("/Authentication/UpdateUserRequest", "POST")]
    [ServiceStack.Velvobex.RequiresAnyRole("GodMode", "KingMode", "User Manager", "Administrator", "Data Group Manager", "Role Manager")]
    public class UpdateUserRequest 
        : UserBoundPortalCommand, IUserSettingsRequest, IUserCreateUpdateRequest
    {
        public string UserId { get; set; }
        public string EmailAddress { get; set; }

        public string Name { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string FullName { get; set; }

        public string JobTitle { get; set; }
        public string Postcode { get; set; }
        public string DeskNumber { get; set; }
        public string DeskPhoneNumber { get; set; }
        public string MobilePhoneNumber { get; set; }

        public string BuildingId { get; set; }
        public string LevelId { get; set; }
        public string LocationId { get; set; }
        public string CostCentreId { get; set; }

        public string BuildingPassNumber { get; set; }
        public string ExternalId { get; set; }
        public string SsoIdentity { get; set; }

        public bool PasswordChangeRequired { get; set; }
        public DateTimeOffset? PasswordChangeDate { get; set; }
        public bool PasswordNeverExpires { get; set; }
        public DateTime? ExpirationDate { get; set; }

        /// <summary>
        /// Only compared against ConfirmPassword; the validator below sets no length or strength
        /// rule for it.
        /// </summary>
        public string Password { get; set; }
        public string ConfirmPassword { get; set; }

        public bool Disabled { get; set; }
        /// <summary>
        /// When true, the validator skips the whole block of job title, phone, desk and location
        /// rules, so those fields may then be empty or exceed the limits set there.
        /// </summary>
        public bool AdminUpdate { get; set; }
        public byte[] UserProfilePicture { get; set; }

        public string ActivationUrl { get; set; }

        /// <summary>
        /// Role and data-group changes arrive as separate add and remove lists rather than as a
        /// complete set. No validator rule checks these four lists.
        /// </summary>
        public List<RoleModel> RolesToAssign { get; set; }

        public List<RoleModel> RolesToUnassign { get; set; }

        public List<DataGroupModel> DataGroupsToAssign { get; set; }

        public List<DataGroupModel> DataGroupsToUnassign { get; set; }
    }
    
    public class UpdateUserRequestValidator : AbstractValidator<UpdateUserRequest>
    {
        public UpdateUserRequestValidator()
        {
            // Runs on every request: EmailAddress must be present, at most 256 characters and
            // shaped like an email address, and FullName is required as well. Name, ExternalId and
            // SsoIdentity are only capped in length, so they may be empty.
            RuleFor(r => r.EmailAddress).NotEmpty().MaximumLength(256).EmailAddress().WithName("Email Address");
            RuleFor(r => r.FullName).NotEmpty().MaximumLength(256).WithName("Full Name");
            RuleFor(r => r.Name).MaximumLength(256).WithName("Name");
            RuleFor(r => r.ExternalId).MaximumLength(256).WithName("ExternalId");
            RuleFor(r => r.SsoIdentity).MaximumLength(256).WithName("SsoIdentity");

            When(r => !r.AdminUpdate, () =>
            {
                RuleFor(r => r.JobTitle).MaximumLength(30).WithMessage("Job Title cannot be greater than 30 characters.");

                RuleFor(r => r.DeskPhoneNumber).NotEmpty().WithName("Desk Phone Number");
                // The pattern allows only digits and whitespace, so "0123 456" passes while "+44
                // 123" or "0123-456" fails. An empty string also matches the pattern, which is why
                // NotEmpty is a separate rule.
                RuleFor(r => r.DeskPhoneNumber).Matches("^[0-9\\s]*$").WithMessage("Desk Phone Number must only contain numbers");
                RuleFor(r => r.DeskPhoneNumber).MaximumLength(30).WithMessage("Desk Phone Number cannot be greater than 30 characters.");
                // Spaces count toward the length, so "12 34" meets the 5-character minimum with
                // only four digits.
                RuleFor(r => r.DeskPhoneNumber).MinimumLength(5).WithMessage("Desk Phone Number must be 5 or more characters.");

                RuleFor(r => r.MobilePhoneNumber).NotEmpty().WithName("Mobile Phone Number");
                RuleFor(r => r.MobilePhoneNumber).Matches("^[0-9\\s]*$").WithMessage("Mobile Phone Number must only contain numbers");
                RuleFor(r => r.MobilePhoneNumber).MaximumLength(30).WithMessage("Mobile Phone Number cannot be greater than 30 characters.");
                // Mobile numbers need at least 11 characters, against 5 for desk numbers; both
                // share the 30-character cap.
                RuleFor(r => r.MobilePhoneNumber).MinimumLength(11).WithMessage("Mobile Phone Number must be 11 or more characters.");

                RuleFor(r => r.DeskNumber).MaximumLength(20).WithMessage("Desk Number cannot be greater than 20 characters.");

                // Inside this block the building, level, location and cost centre identifiers are
                // required; outside it they may be left empty.
                RuleFor(r => r.BuildingId).NotEmpty().WithName("Building");
                RuleFor(r => r.LevelId).NotEmpty().WithName("Level");
                RuleFor(r => r.LocationId).NotEmpty().WithName("Location");
                RuleFor(r => r.CostCentreId).NotEmpty().WithName("Cost Centre");
            });

            // When applies to both NotEmpty and Equal, so neither runs unless Password is set. The
            // custom message is attached only to the Equal check, so a missing ConfirmPassword
            // reports the default message.
            RuleFor(r => r.ConfirmPassword)
                .NotEmpty()
                .Equal(r => r.Password)
                .When(r => !r.Password.IsNullOrEmpty() && r.Password != "''")
                .WithMessage(VelvobexStringValidator.Messages.PasswordsShouldMatch);
        }
    }
}
