/*
 * Defines the POST request that creates or updates an area, callable only by authenticated users
 * holding one of four roles, together with a FluentValidation validator for it. The validator
 * checks the text fields and the id inherited from the base command. It leaves CountryId,
 * ProjectId and DataGroupId unchecked.
 */
using System;

using FluentValidation;
using ServiceStack;
using ServiceStack.Velvobex;

using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.Location.Commands
{
    [Route("/Location/CreateUpdateArea", "POST")]
    [Authenticate]
    [RequiresAnyRole("Administrator", "Data Administrator", "GodMode", "Location Editor")]
    public class CreateUpdateArea : UserBoundPortalCommand
    {
        public string Code { get; set; }
        public string Name { get; set; }

        public string Address { get; set; }

        public string Postcode { get; set; }

        public Guid? CountryId { get; set; }

        public Guid? ProjectId { get; set; }

        public Guid? DataGroupId { get; set; }
    }

    public class CreateUpdateAreaValidator : AbstractValidator<CreateUpdateArea>
    {
        public CreateUpdateAreaValidator()
        {
            // NotEmpty rejects null, empty and whitespace-only strings. MaximumLength counts
            // characters, so a 256-character code passes and a 257-character one fails.
            RuleFor(r => r.Code).NotEmpty().WithName("Code").MaximumLength(256).WithName("Code");
            RuleFor(r => r.Name).NotEmpty().WithName("Name").MaximumLength(256).WithName("Name");
            // Address and Postcode are optional: MaximumLength lets null through, so only
            // over-long values fail.
            RuleFor(r => r.Address).MaximumLength(512).WithName("Address");
            RuleFor(r => r.Postcode).MaximumLength(16).WithName("Postcode");
            // Id comes from the base command and must be non-empty on every request. Errors for it
            // are reported under the name AreaId.
            RuleFor(r => r.Id).NotEmpty().WithName("AreaId");
        }
    }
}
