using FluentValidation;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;
using ServiceStack.Velvobex;

namespace Velvobex.Portal.ServiceModel.Domain.Survey.Commands
{
    /// <summary>
    /// AddSurveyNote
    /// </summary>
    [Microsoft.AspNetCore.Components.Route("/Survey/AddSurveyNote")]
    [Authenticate]
    [RequiresAnyRole("GodMode", "KingMode", "Administrator", "Survey Designer", "Insight", "Insight Web Surveys")]
    public class AddSurveyNote : UserBoundPortalCommand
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
    /// Holds the same rules as the approval note validator; change both together.
    /// </summary>
    public class AddSurveyNoteValidator : AbstractValidator<AddSurveyNote>
    {
        public AddSurveyNoteValidator()
        {
            // NotEmpty already rejects null, so NotNull changes nothing about which values pass.
            RuleFor(r => r.SurveyAnswerId).NotNull().NotEmpty();
            // A whitespace-only note passes, because NotEmpty does not trim strings.
            RuleFor(r => r.Notes).NotEmpty().WithMessage("Cannot add comment with no content");

        }
    }
}
