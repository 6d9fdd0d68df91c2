/*
 * Declares the command posted to /Location/CreateUpdateLevel and its validator. Only authenticated
 * callers holding at least one of the listed roles can use it.
 */
using System;
using FluentValidation;
using ServiceStack;
using ServiceStack.Velvobex;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.Location.Commands
{
    [Route("/Location/CreateUpdateLevel", "POST")]
    [Authenticate]
    [RequiresAnyRole("Administrator", "Data Administrator", "GodMode", "Location Editor")]
    public class CreateUpdateLevel : UserBoundPortalCommand
    {
        public string Code { get; set; }
        public string Description { get; set; }
        public int SortOrder { get; set; }
        public Guid? DataGroupId { get; set; }
    }

    public class CreateUpdateLevelValidator : AbstractValidator<CreateUpdateLevel>
    {
        public CreateUpdateLevelValidator()
        {
            // Id is inherited from UserBoundPortalCommand and must be set. SortOrder and
            // DataGroupId have no rules, so zero and null are accepted.
            RuleFor(r => r.Id).NotEmpty().WithName("LevelId");
            RuleFor(r => r.Code).NotEmpty().MaximumLength(64).WithName("Code");
            RuleFor(r => r.Description).NotEmpty().MaximumLength(256).WithName("Description");
        }
    }
}
