using FluentValidation;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;
using ServiceStack.Velvobex;

namespace Velvobex.Portal.ServiceModel.Domain.Survey.Commands
{
    /// <summary>
    /// AddSurveyApprovalNote
    /// </summary>
    [Microsoft.AspNetCore.Components.Route("/Survey/AddSurveyApprovalNote")]
    [Authenticate]
    [RequiresAnyRole("GodMode", "KingMode", "Administrator", "Survey Designer", "Insight", "Insight Web Surveys")]
    public class AddSurveyApprovalNote : UserBoundPortalCommand
    {
        /// <summary>
        /// Gets or sets the survey answer identifier.
        /// </summary>
        /// <value>
        /// The survey answer identifier.
        /// </value>
        public string SurveyAnswerId { get; set; }

        /// <summary>
        /// Gets or sets the notes.
        /// </summary>
        /// <value>
        /// The notes.
        /// </value>
        public string Notes { get; set; }
    }

    /// <summary>
    /// Checks an approval note request before it is handled.
    /// </summary>
    public class AddSurveyApprovalNoteValidator : AbstractValidator<AddSurveyApprovalNote>
    {
        public AddSurveyApprovalNoteValidator()
        {
            // NotEmpty already rejects null, so NotNull changes nothing about which values pass.
            RuleFor(r => r.SurveyAnswerId).NotNull().NotEmpty();
            // The message is in place of the library's default text.
            RuleFor(r => r.Notes).NotEmpty().WithMessage("Cannot add comment with no content");

        }
    }
}
