/*
 * Declares the request types for the survey, home-item and corrective-action endpoints, along with
 * FluentValidation validators for several of them. Each request class is gated by `[Authenticate]`
 * and a role list, and most map to a path and verb through a Route attribute. Single-field limits
 * sit on the properties as `Validate*` attributes. The `AbstractValidator` classes add checks that
 * span several fields, check formats or reach into nested objects. A request has to satisfy both
 * kinds of check.
 */
using System.ComponentModel;
using FluentValidation;
using ServiceStack;
using ServiceStack.Velvobex;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Models;
using Velvobex.Portal.ServiceModel.Domain.Resources.Models;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;
using Velvobex.Portal.ServiceModel.Types;
using Velvobex.Portal.ServiceModel.Types.Surveys;

namespace Velvobex.Portal.ServiceModel.Domain.Survey.Commands
{
    /// <summary>
    /// Posts a single survey question tied to a template; no validator in this file checks its
    /// fields.
    /// </summary>
    [Authenticate]
    [RequiresAnyRole("GodMode", "KingMode", "Administrator", "Survey Designer")]
    [Route("/SurveyQuestion", "POST")]
    public class CreateUpdateSurveyQuestion : UserBoundPortalCommand
    {
        public string Name { get; set; }
        public string Template { get; set; }
        /// <summary>
        /// Non-nullable, so a request that omits the id binds `Guid.Empty` rather than null.
        /// </summary>
        public Guid SurveyTemplateId { get; set; }
    }

    [Authenticate]
    [RequiresAnyRole("GodMode", "KingMode", "Administrator", "Survey Designer")]
    [Route("/CreateAllSurveyQuestions", "POST")]
    public class CreateAllSurveyQuestions : UserBoundPortalCommand
    {
        /// <summary>
        /// Batch form of the question command; the list itself has no validation here.
        /// </summary>
        public List<SurveyQuestionModel> SurveyQuestions { get; set; }
    }

    [Authenticate]
    [RequiresAnyRole("GodMode", "KingMode", "Administrator", "Survey Designer")]
    [Route("/SurveyTemplate", "POST")]
    public class CreateUpdateSurveyTemplate : UserBoundPortalCommand
    {
        /// <summary>
        /// Creating `TemplateConfig` up front gives the validator's
        /// `TemplateConfig.LocationAutofill` and `ApprovalConfig` rules an object to read when the
        /// request leaves the config out.
        /// </summary>
        public CreateUpdateSurveyTemplate()
        {
            TemplateConfig = new TemplateConfig();
        }


        [ValidateNotEmpty]
        [ValidateMaximumLength(128)]
        public string Name { get; set; }
        [ValidateNotEmpty]
        [ValidateMaximumLength(256)]
        public string Description { get; set; }
        /// <summary>
        /// Plain int with no range rule, unlike `ChangeSurveyTemplateStatus`, which takes the
        /// `SurveyTemplateStatus` enum.
        /// </summary>
        public int Status { get; set; }
        [ValidateMaximumLength(256)]
        public string SurveyType { get; set; }
        [ValidateNotEmpty]
        public string Product { get; set; }
        public bool AutofillEnabled { get; set; }
        [ValidateMaximumLength(512)]
        public string AutofillExpression { get; set; }
        public List<string> AutofillNames { get; set; }
        public bool LocationAutofillEnabled { get; set; }
        public bool ScoringEnabled { get; set; }
        public DateTimeOffset? Created { get; set; }
        public Guid? DataGroupId { get; set; }
        public Guid? UserId { get; set; }
        public DataGroupModel DataGroup { get; set; }
        public bool IsNew { get; set; }
        public ResourceModel? DefaultReport { get; set; }
        public TemplateConfig TemplateConfig { get; set; }
        /// <summary>
        /// Both project lists are nullable and unvalidated; null means no change was requested for
        /// that direction.
        /// </summary>
        public List<Projects.Models.ProjectModel>? ProjectsToAssign { get; set; }
        public List<Projects.Models.ProjectModel>? ProjectsToUnassign { get; set; }
    }

    public class CreateUpdateSurveyTemplateValidator : AbstractValidator<CreateUpdateSurveyTemplate>
    {
        public CreateUpdateSurveyTemplateValidator()
        {
            // Only checks that at least one '{' and one '}' appear somewhere in the text, not that
            // they pair up or are in order. For example, "Site {Name}" passes, "Site Name" fails
            // and "}Name{" also passes. Null or empty expressions skip the check.
            RuleFor(r => r.AutofillExpression).Custom((ex, context) =>
            {
                if (!ex.IsNullOrEmpty())
                {
                    if (!ex.Contains('{') || !ex.Contains('}'))
                    {
                        context.AddFailure("The Autofill expression must contain '{' and '}' surrounding each question name");
                    }
                }
            });
            // Same presence-only brace check as `AutofillExpression`, applied to the location
            // expression inside `TemplateConfig`.
            RuleFor(r => r.TemplateConfig.LocationAutofill).Custom((ex, context) =>
            {
                if (!ex.IsNullOrEmpty())
                {
                    if (!ex.Contains('{') || !ex.Contains('}'))
                    {
                        context.AddFailure("The Location Autofill expression must contain '{' and '}' surrounding each question name");
                    }
                }
            });

            // Each approval level must name an approver role, and every address in its notify list
            // must be a valid email; an empty `Levels` list produces no failures.
            RuleForEach(r => r.TemplateConfig.ApprovalConfig.Levels).ChildRules(level =>
            {
                level.RuleFor(r => r.RoleId).NotEmpty().WithName("Approver Role");
                level.RuleForEach(r => r.NotifyEmailList).EmailAddress().WithName("Notify Email");
            });
        }
    }

    [Authenticate]
    [Route("/HomeItem", "POST")]
    [RequiresAnyRole("GodMode", "KingMode", "Administrator", "Portal Designer")]
    public class CreateUpdateHomeItem : UserBoundPortalCommand
    {
        /// <summary>
        /// The pattern allows only word characters and whitespace, so "Site Audit 2" passes while
        /// "Audit-2" or "Audit!" fails; emptiness is rejected separately by the not-empty and
        /// minimum-length rules.
        /// </summary>
        [ValidateNotEmpty, ValidateMinimumLength(1), ValidateMaximumLength(256), ValidateRegularExpression(@"^[\w\d\s]*$", Message = "'Title' contains invalid characters.")]
        public string Title { get; set; }

        /// <summary>
        /// Same character set as `Title`, but because the pattern uses * and there is no not-empty
        /// rule, blank help text is accepted.
        /// </summary>
        [DisplayName("Help Text"), ValidateMaximumLength(256), ValidateRegularExpression(@"^[\w\d\s]*$", Message = "'Help Text' contains invalid characters.")]
        public string HelpText { get; set; }

        public Guid? SurveyTemplateId { get; set; }

        /// <summary>
        /// Nullable ushort, so an icon value is limited to 0–65535 or absent.
        /// </summary>
        public ushort? Icon { get; set; }

        [ValidateMaximumLength(10)]
        public string Colour { get; set; }

        public string Product { get; set; }

        public Guid? DataGroupId { get; set; }

        public DataGroupModel DataGroup { get; set; }

        public bool Enabled { get; set; }

        #region Config

        [DisplayName("Confirmation Question")]
        [ValidateMaximumLength(256)]
        public string ConfigConfirmationQuestion { get; set; }

        [ValidateNotEmpty, DisplayName("Action Type"), ValidateMaximumLength(128)]
        public string ActionType { get; set; }

        [DisplayName("Use Same Survey")]
        public bool ConfigSingleInstanceEnabled { get; set; }

        [DisplayName("On 'Back' Click Action")]
        [ValidateMaximumLength(32)]
        public string ConfigSingleInstanceBackAction { get; set; }

        #endregion
    }

    public class CreateUpdateHomeItemValidator : AbstractValidator<CreateUpdateHomeItem>
    {
        /// <summary>
        /// `Product` must equal one of these codes exactly; the match is case-sensitive, and a null
        /// product fails.
        /// </summary>
        private static readonly string[] Products = new string[] { "I", "S" };
        /// <summary>
        /// Any action type other than "Survey" must match one of these strings character for
        /// character, including the trailing "();".
        /// </summary>
        private static readonly string[] Functions = new string[] { "Building.List();", "Project.List();", "SurveyService.ShowCorrectiveActions();" };

        public CreateUpdateHomeItemValidator()
        {
            // Runs against the whole request so that `ActionType` can decide whether
            // `SurveyTemplateId` is required; each failure is reported under the named property.
            RuleFor(request => request).Custom((request, context) =>
            {
                // A "Survey" action needs a real template id. A null id gives "must not be empty"
                // and `Guid.Empty` gives "invalid"; for other action types the id is not checked.
                if (request.ActionType == "Survey")
                {
                    if (request.SurveyTemplateId is null)
                    {
                        context.AddFailure("SurveyTemplateId", "Survey Template must not be empty.");
                    }
                    else if (request.SurveyTemplateId.Value == Guid.Empty)
                    {
                        context.AddFailure("SurveyTemplateId", "Survey Template is invalid.");
                    }
                }
                else if (!Functions.Contains(request.ActionType))
                {
                    context.AddFailure("ActionType", "Action Type is invalid.");
                }

                // The product check runs whatever the action type, so one request can collect both
                // an `ActionType` failure and a `Product` failure.
                if (!Products.Contains(request.Product))
                {
                    context.AddFailure("Product", "Product name is invalid.");
                }
            });

            // Repeats the 256-character limits from the attributes, so an over-long title or help
            // text is checked by both.
            RuleFor(r => r.Title).MaximumLength(256).WithName("Title");
            RuleFor(r => r.HelpText).MaximumLength(256).WithName("Help Text");
        }
    }

    /// <summary>
    /// Carries no fields of its own; it adds only the DELETE route and the role gate to the base
    /// command.
    /// </summary>
    [Authenticate]
    [RequiresAnyRole("GodMode", "KingMode", "Administrator", "Portal Designer")]
    [Route("/HomeItem", "DELETE")]
    public class DeleteHomeItem : UserBoundPortalCommand
    {
    }

    /// <summary>
    /// Allows a wider set of roles than the template commands, including the Insight roles.
    /// </summary>
    [Authenticate]
    [RequiresAnyRole("GodMode", "KingMode", "Administrator", "Survey Designer", "Insight", "Insight Web Surveys")]
    [Microsoft.AspNetCore.Components.Route("/Survey/CreateUpdateSurveyAnswerPicture")]
    public class CreateUpdateSurveyAnswerPicture : UserBoundPortalCommand
    {
        public string SurveyAnswerId { get; set; }
        public string SurveyHeaderId { get; set; }
        /// <summary>
        /// Raw image bytes; the validator only requires them to be present, with no size or format
        /// check.
        /// </summary>
        public byte[] Picture { get; set; }
    }

    public class CreateUpdateSurveyAnswerPictureValidator : AbstractValidator<CreateUpdateSurveyAnswerPicture>
    {
        public CreateUpdateSurveyAnswerPictureValidator()
        {
            // `NotEmpty` also rejects null, empty and whitespace-only strings, so the preceding
            // `NotNull` adds no extra case.
            RuleFor(r => r.SurveyAnswerId).NotNull().NotEmpty();
            RuleFor(r => r.SurveyHeaderId).NotNull().NotEmpty();
            // Rejects both a null array and a zero-length array.
            RuleFor(r => r.Picture).NotEmpty().WithMessage("Picture Must Not Be Empty");
        }
    }


    /// <summary>
    /// Role set differs from the designer commands: "Administrator" is absent and "Insight
    /// Supervisor" is allowed.
    /// </summary>
    [Authenticate]
    [Route("/Survey/AssignSurvey", "POST")]
    [RequiresAnyRole("KingMode", "GodMode", "Insight Supervisor")]
    public class AssignSurveyCommand : UserBoundPortalCommand
    {
        /// <summary>
        /// Non-nullable `Guid` with no validator, so an omitted user arrives as `Guid.Empty`.
        /// </summary>
        public Guid UserId { get; set; }
        public bool SendToDevice { get; set; }
        public bool SetIncomplete { get; set; }
    }

    [Authenticate]
    [Route("/Survey/DeleteSurveyHeader", "POST")]
    [RequiresAnyRole("GodMode", "KingMode", "Administrator", "Survey Designer")]
    public class DeleteSurveyHeader : UserBoundPortalCommand
    {
        [ValidateNotEmpty]
        public string SurveyHeaderId { get; set; }
    }

    [Authenticate]
    [Route("/Survey/DeleteSurveyTemplate", "POST")]
    [RequiresAnyRole("GodMode", "KingMode", "Administrator", "Survey Designer")]
    public class DeleteSurveyTemplate : UserBoundPortalCommand
    {
        [ValidateNotEmpty]
        public string TemplateId { get; set; }
    }

    [Authenticate]
    [Microsoft.AspNetCore.Components.Route("/SurveyTemplate/ChangeSurveyTemplateStatus")]
    [RequiresAnyRole("GodMode", "KingMode", "Administrator", "Survey Designer")]
    public class ChangeSurveyTemplateStatus : UserBoundPortalCommand
    {
        public string SurveyTemplateId { get; set; }
        /// <summary>
        /// Typed enum, so a status outside `SurveyTemplateStatus` would have to be rejected at
        /// binding rather than here.
        /// </summary>
        public SurveyTemplateStatus Status { get; set; }
    }

    [Authenticate]
    [Route("/Survey/CloneSurveyTemplate", "POST")]
    [RequiresAnyRole("GodMode", "KingMode", "Administrator", "Survey Designer")]
    public class CloneSurveyTemplate : UserBoundPortalCommand
    {
        /// <summary>
        /// Carries the full source template along with the id and name the copy should take; none
        /// of the three is validated in this file.
        /// </summary>
        public SurveyTemplateModel Model { get; set; }
        public string NewId { get; set; }
        public string NewName { get; set; }
    }

    [Authenticate]
    [Route("/CreateUpdateCorrectiveAction", "POST")]
    [RequiresAnyRole("GodMode", "KingMode", "Administrator", "Survey Designer")]
    public class CreateUpdateCorrectiveAction : UserBoundPortalCommand
    {
        public string Description { get; set; }
        public string Number { get; set; }
        public string Impact { get; set; }
        public string Location { get; set; }
        public string Probability { get; set; }
        public string RequiredAction { get; set; }
        public string Status { get; set; }
        public string SurveyHeaderId { get; set; }
        public string SurveyAnswerId { get; set; }
        /// <summary>
        /// All corrective-action fields are strings or nullable dates, so scores and the priority
        /// travel as text.
        /// </summary>
        public string TemplateName { get; set; }        
        public DateTimeOffset? DateReported { get; set; }
        public DateTimeOffset? DueDate { get; set; }
        public string Category { get; set; }
        public DateTimeOffset? Completed { get; set; }
        public DateTimeOffset? Archived { get; set; }
        public string ContractualScore { get; set; }
        public string EnvironmentalScore { get; set; }
        public string HealthAndSafetyScore { get; set; }
        public string ReputationalScore { get; set; }
        public string PriorityId { get; set; }
    }

    public class CreateUpdateCorrectiveActionValidator : AbstractValidator<CreateUpdateCorrectiveAction>
    {
        public CreateUpdateCorrectiveActionValidator()
        {
            // `Description`, `Number`, `RequiredAction`, `Category` and `PriorityId` have no
            // length limit here, and a null value passes every `MaximumLength` rule.
            RuleFor(x => x.Impact).MaximumLength(64);
            RuleFor(x => x.Location).MaximumLength(512);
            RuleFor(x => x.Probability).MaximumLength(64);
            RuleFor(x => x.Status).MaximumLength(50);
            RuleFor(x => x.TemplateName).MaximumLength(256);
            RuleFor(x => x.ContractualScore).MaximumLength(255);
            RuleFor(x => x.EnvironmentalScore).MaximumLength(255);
            RuleFor(x => x.HealthAndSafetyScore).MaximumLength(255);
            RuleFor(x => x.ReputationalScore).MaximumLength(255);
        }
    }

    [Authenticate]
    [Route("/DeleteCorrectiveAction", "POST")]
    [RequiresAnyRole("GodMode", "KingMode", "Administrator", "Survey Designer")]
    public class DeleteCorrectiveAction : UserBoundPortalCommand
    {
        public string CorrectiveActionId { get; set; }
    }

    public class DeleteCorrectiveActionValidator : AbstractValidator<DeleteCorrectiveAction>
    {
        public DeleteCorrectiveActionValidator()
        {
            // Only null is rejected; an empty id string passes this rule.
            RuleFor(x => x.CorrectiveActionId).NotNull();
        }
    }

    [Authenticate]
    [Route("/ArchiveCorrectiveAction", "POST")]
    [RequiresAnyRole("GodMode", "KingMode", "Administrator", "Survey Designer")]
    public class ArchiveCorrectiveAction : UserBoundPortalCommand
    {
        public string CorrectiveActionId { get; set; }
    }

    public class ArchiveCorrectiveActionValidator : AbstractValidator<ArchiveCorrectiveAction>
    {
        public ArchiveCorrectiveActionValidator()
        {
            // Same null-only check as delete: an empty id passes.
            RuleFor(x => x.CorrectiveActionId).NotNull();
        }
    }
}
