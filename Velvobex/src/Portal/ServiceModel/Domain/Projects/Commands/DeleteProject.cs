/*
 * POST command that deletes a project by id, with a validator that rejects a blank id. It needs
 * authentication and one of four roles.
 */
using FluentValidation;
using Velvobex.Portal.FrameworkModel;
using ServiceStack;
using ServiceStack.Velvobex;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.Projects.Commands
{
    [Authenticate]
    [Route("/Project/DeleteProject", "POST")]
    [RequiresAnyRole("Administrator", "Data Administrator", "GodMode", "Location Editor")]
    public class DeleteProject : UserBoundPortalCommand
    {
        /// <summary>
        /// Identifier of the project to remove.
        /// </summary>
        public string ProjectId { get; set; }
    }

    /// <summary>
    /// ProjectId is the only rule checked.
    /// </summary>
    public class DeleteProjectValidator : AbstractValidator<DeleteProject>
    {
        public DeleteProjectValidator()
        {
            // Null, empty or whitespace fails.
            RuleFor(r => r.ProjectId).NotEmpty().WithName("ProjectId");
        }
    }
}
