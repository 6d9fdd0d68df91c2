/*
 * POST command that creates or updates a project: scalar fields plus paired assign and unassign
 * lists for buildings, survey templates, users and pin templates. A FluentValidation validator
 * checks Id, Name, Code and Description. Only authenticated callers with one of four roles reach
 * it.
 */
using System;
using System.Collections.Generic;
using FluentValidation;
using ServiceStack;
using ServiceStack.Velvobex;
using Velvobex.Portal.FrameworkModel;
using Velvobex.Portal.ServiceModel.Domain.Location.Models;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Types;
using Velvobex.Portal.ServiceModel.Domain.Pinning.Models;

namespace Velvobex.Portal.ServiceModel.Domain.Projects.Commands
{
    [Route("/Project/CreateUpdateProject", "POST")]
    [Authenticate]
    [RequiresAnyRole("Administrator", "Data Administrator", "GodMode", "Location Editor")]
    public class CreateUpdateProject : UserBoundPortalCommand
    {
        public string Name { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public bool IsPinning { get; set; }
        /// <summary>
        /// Plain int here, while ProjectModel exposes Products as the Product type.
        /// </summary>
        public int Products { get; set; }

        /// <summary>
        /// Optional; null leaves the project without a data group value.
        /// </summary>
        public Guid? DataGroupId { get; set; }

        /// <summary>
        /// Both dates are optional offsets that keep their time zone.
        /// </summary>
        public DateTimeOffset? StartDate { get; set; }
        public DateTimeOffset? EndDate { get; set; }

        /// <summary>
        /// Each change comes as a pair of lists, one to add and one to remove. Any list may be null
        /// when the client omits it.
        /// </summary>
        public List<BuildingModel> BuildingsToAssign { get; set; }
        public List<BuildingModel> BuildingsToUnassign { get; set; }

        public List<SurveyTemplateModel> SurveyTemplatesToAssign { get; set; }
        public List<SurveyTemplateModel> SurveyTemplatesToUnassign { get; set; }

        public List<UserModel> UsersToAssign { get; set; }
        public List<UserModel> UsersToUnassign { get; set; }

        public List<PinTemplateModel> PinTemplatesToAssign { get; set; }
        public List<PinTemplateModel> PinTemplatesToUnassign { get; set; }
    }

    /// <summary>
    /// Rules run against the incoming command.
    /// </summary>
    public class CreateUpdateProjectValidator : AbstractValidator<CreateUpdateProject>
    {
        public CreateUpdateProjectValidator()
        {
            // Id comes from the base command and must be non-empty.
            RuleFor(r => r.Id).NotEmpty().WithName("Id");
            // An empty or null Name fails; a 256-character name passes and a 257-character name
            // fails. Code follows the same rule.
            RuleFor(r => r.Name).NotEmpty().MaximumLength(256).WithName("Name");
            RuleFor(r => r.Code).NotEmpty().MaximumLength(256).WithName("Code");
            // Description may be null or empty, because MaximumLength only checks a value that is
            // present; 257 characters fail.
            RuleFor(r => r.Description).MaximumLength(256).WithName("Description");
        }
    }
}
