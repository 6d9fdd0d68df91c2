using Velvobex.Portal.ServiceModel.Types.Surveys;
using System;
using System.Runtime.Serialization;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Survey.Models
{
    /// <summary>
    /// Base for survey question types. Subclasses override the Supports* flags to state which
    /// settings apply to them.
    /// </summary>
    public abstract class SurveyQuestionModel : PortalModel
    {
        public abstract string AnswerViewName { get; }

        // the control name used by models
        public virtual string TemplateName => Template.ToString();

        // Does this question type have callback user control
        public virtual bool SupportsCallback => false;

        // Does this question type require scoring properties
        public virtual bool SupportsScoring => false;

        // Does this question type have AutoFill options
        public virtual bool SupportsAutoFill => false;

        // Does this question type have options and options orientation
        public virtual bool SupportsOptions => false;

        // Does this question type support relationships
        public virtual bool SupportsRelations => false;

        // Does this question type support a score in the summary
        public virtual bool SupportsScoringSummary => false;

        // Is there an expression we need to evaluate
        public virtual bool HasExpression => false;

        public virtual bool ShowEmptyMessage => false;

        // Is this question marked as read only in the configuration
        public virtual bool IsReadOnly => false;

        // The default options orientation for this question type
        public virtual string OptionsOrientation => "Auto";

        // The default text to use for 'placer-holder' text if supported
        public virtual string Placeholder => "";

        public bool Expanded { get; set; }

        public bool IsTemplate { get; set; }

        [IgnoreDataMember]
        public string Icon
        {
            get
            {
                // Signature and Sketch are Picture questions told apart only by Name, and they get
                // their own icons. Every other case uses the template name.
                if (Template == SurveyQuestionTemplate.Picture && Name == "Signature")
                {
                    return "dd-icon-Signature";
                }
                else if (Template == SurveyQuestionTemplate.Picture && Name == "Sketch")
                {
                    return "dd-icon-Sketch";
                }

                return $"dd-icon-{Template}";
            }
        }

        // the auto generated number that is the index (e.g. 1.1.1.1).
        public string AutoNumber { get; set; }

        // code of the evidence file if the question type is evidence
        public string Code { get; set; }
        
        // is this question compulsory
        public bool Compulsory { get; set; }

        // the configuration of the question
        public SurveyQuestionConfiguration Configuration { get; set; }

        // Flag that represents if the auto number has been manually applied
        public bool DisableAutoNumber { get; set; }

        // importance of the question
        public string ImportanceLabel { get; set; }

        // the label of the question
        public string Label { get; set; }

        // the number that has been manually applied
        public string ManualNumber { get; set; }

        // the name of the question
        public string Name { get; set; }

        // the reference to the parent instance question (if applicable) - This is required only by Repeat questions.
        public string ParentSurveyQuestionId { get; set; }

        // a boolean that represents whether or not progress will count this question type
        public bool ProgressCount { get; set; }

        // the sort order of the question
        public decimal? SortOrder { get; set; }

        // the id that represents the question (not the instance of it)
        public string SurveyQuestionTemplateId { get; set; }

        // the  id of the survey (not the instance of it)
        public string SurveyTemplateId { get; set; }

        // the type of template
        public SurveyQuestionTemplate Template { get; set; }

        public string Key { get; set; }

        public string Processed { get; set; }

        public DateTime? ProcessedDate { get; set; }

        public string Export { get; set; }

        public DateTime? ExportDate { get; set; }

        public string User { get; set; }

        public string Group { get; set; }
        public DateTimeOffset? Created { get; set; }
        public DateTimeOffset? Updated { get; set; }

        // Should the machine score this question
        public bool ScoringEnabled { get; set; }

        // value to be ignored by the scoring 
        // (hides the question from the score calculations when the question has been answered with this specific value)
        // Responses NA, N/A, etc.
        public float ScoringIgnoreValue { get; set; }

        // Weighted score
        // value if all questions does not have this value. 
        // e.g. MaxValue = 10, 
        // child question A is answered 10
        // this will evaluate to a score of 100%
        // e.g. child question B is answered 7
        // this will evaluate the score to be 70% for that question
        public float ScoringMaxValue { get; set; }

        public float ScoringValue { get; set; }

        // when calculating the scoring for the whole survey, use what weight to ensure heavier questions 
        // has a larger effect on the score
        public float ScoringWeight { get; set; }

        public string HelpText { get; set; }

        public float SortOrderGlobal { get; set; }

        public bool AutoFillEnabled { get; set; }

        public string KeyGuid { get; set; }
        public int KeyInt { get; set; }

        public long KeyLong { get; set; }

        [IgnoreDataMember]
        public SurveyQuestionModel Parent { get; set; }

        public SurveyQuestionModelCollection Children { get; set; }

        /// <summary>
        /// DependancyValid reads Configuration without a null check, so callers should test this
        /// first.
        /// </summary>
        public bool HasConfiguration() => Configuration != null;
    

        /// <summary>
        /// Fails when a positive DependencyValue is set and the value differs from it, or when
        /// DependencyValueNeg is set and the value equals it. When both are blank, every value
        /// passes. Comparison is exact and case-sensitive.
        /// </summary>
        public bool DependancyValid(string value)
        {
            if (!string.IsNullOrWhiteSpace(Configuration.DependencyValue) && Configuration.DependencyValue != value)
            {
                return false;
            }
            if (!string.IsNullOrWhiteSpace(Configuration.DependencyValueNeg) && Configuration.DependencyValueNeg == value)
            {
                return false;
            }
            

            return true;
        }

        public bool CanHaveChildren => Template == SurveyQuestionTemplate.Tabbed || Template == SurveyQuestionTemplate.Repeat;

        /// <summary>
        /// A manual number takes priority over the auto number, and disabling auto numbering hides
        /// only the auto number. For example, ManualNumber null and AutoNumber "1.2" gives "1.2".
        /// </summary>
        public string QuestionNumber => ManualNumber ?? (DisableAutoNumber ? null : AutoNumber);

        public bool ShowHorizontalAlignment => Template != SurveyQuestionTemplate.Repeat &&
                                         Template != SurveyQuestionTemplate.Label && Template != SurveyQuestionTemplate.Tabbed;

        [IgnoreDataMember]
        public bool HasChanges { get; set; }

        public bool Deleted { get; set; }
    }
}
