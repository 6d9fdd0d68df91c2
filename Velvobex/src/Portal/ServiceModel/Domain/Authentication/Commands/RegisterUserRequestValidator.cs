/*
 * Validates a user registration request with FluentValidation. Email, both names, both phone
 * numbers, the activation link and the building, level, location and cost-centre ids are required,
 * while job title and desk number are only length-limited. Each property's checks are spread over
 * several RuleFor calls, so every rule that fails adds its own message.
 */
using FluentValidation;
using ServiceStack;
using ServiceStack.DataAnnotations;
using ServiceStack.Velvobex;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.FrameworkModel.Commands;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.Authentication.Commands
{
    public class RegisterUserRequestValidator : AbstractValidator<RegisterUserRequest>
    {
        public RegisterUserRequestValidator()
        {
            // WithName only renames the property in the default messages of the rules it is
            // chained to; rules ending in WithMessage replace the whole text.
            RuleFor(r => r.EmailAddress).NotEmpty().EmailAddress().WithName("Email Address");
            RuleFor(r => r.EmailAddress).MaximumLength(75).WithMessage("Email cannot be greater than 75 characters.");

            RuleFor(r => r.FirstName).NotEmpty().WithName("First Name");
            RuleFor(r => r.FirstName).MaximumLength(30).WithMessage("First name cannot be greater than 30 characters.");

            RuleFor(r => r.LastName).NotEmpty().WithName("Last Name");
            RuleFor(r => r.LastName).MaximumLength(30).WithMessage("Surname cannot be greater than 30 characters.");

            // There is no NotEmpty rule here, so a null or empty job title passes, because
            // FluentValidation length checks skip null values.
            RuleFor(r => r.JobTitle).MaximumLength(30).WithMessage("Job Title cannot be greater than 30 characters.");

            RuleFor(r => r.DeskPhoneNumber).NotEmpty().WithName("Desk Phone Number");
            // The pattern allows only digits and whitespace and also matches an empty string,
            // which the NotEmpty rule above rejects instead.
            RuleFor(r => r.DeskPhoneNumber).Matches(@"^[0-9\s]*$").WithMessage("Desk Phone Number must only contain numbers");
            RuleFor(r => r.DeskPhoneNumber).MaximumLength(30).WithMessage("Desk Phone Number cannot be greater than 30 characters.");
            // Lengths count spaces, so "12 34" has 5 characters and meets the minimum.
            RuleFor(r => r.DeskPhoneNumber).MinimumLength(5).WithMessage("Desk Phone Number must be 5 or more characters.");

            RuleFor(r => r.MobilePhoneNumber).NotEmpty().WithName("Mobile Phone Number");
            RuleFor(r => r.MobilePhoneNumber).Matches(@"^[0-9\s]*$").WithMessage("Mobile Phone Number must only contain numbers");
            RuleFor(r => r.MobilePhoneNumber).MaximumLength(30).WithMessage("Mobile Phone Number cannot be greater than 30 characters.");
            // Mobile numbers need at least 11 characters; for example, "12345 67890" is 11
            // including the space and passes.
            RuleFor(r => r.MobilePhoneNumber).MinimumLength(11).WithMessage("Mobile Phone Number must be 11 or more characters.");

            RuleFor(r => r.DeskNumber).MaximumLength(20).WithMessage("Desk Number cannot be greater than 30 characters."); ;

            RuleFor(r => r.ActivationUrl).NotEmpty().WithName("Activation Link");

            RuleFor(r => r.BuildingId).NotEmpty().WithName("Building");

            RuleFor(r => r.LevelId).NotEmpty().WithName("Level");

            RuleFor(r => r.LocationId).NotEmpty().WithName("Location");

            RuleFor(r => r.CostCentreId).NotEmpty().WithName("Cost Centre");
        }
    }
}
