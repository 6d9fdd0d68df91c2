namespace Velvobex.Portal.ServiceModel.Domain.Survey.Models
{
    using System.Text.RegularExpressions;
    using Velvobex.Portal.ServiceModel.Attributes;
    using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
    using Velvobex.Portal.ServiceModel.Domain.DataGroup.Models;
    using Velvobex.Portal.ServiceModel.Domain.Resources.Models;
    using Velvobex.Portal.ServiceModel.Objects;
    using Velvobex.Portal.ServiceModel.Types.Surveys;
    using ServiceStack;

    /// <summary>
    /// SurveyTemplateModel
    /// </summary>
    public class SurveyTemplateModel : PortalModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SurveyTemplateModel"/> class.
        /// </summary>
        public SurveyTemplateModel()
        {
            // Created up front so TemplateConfig and its nested configs are never null on a new
            // template.
            TemplateConfig = new TemplateConfig();
        }

        /// <summary>
        /// Gets or sets the created.
        /// </summary>
        /// <value>
        /// The created.
        /// </value>
        public DateTimeOffset? Created { get; set; }

        /// <summary>
        /// Gets or sets the deleted.
        /// </summary>
        /// <value>
        /// The deleted.
        /// </value>
        public DateTimeOffset? Deleted { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the product.
        /// </summary>
        /// <value>
        /// The product.
        /// </value>
        [QueryDataField(Term = QueryTerm.Ensure)]
        public string Product { get; set; }

        /// <summary>
        /// Gets the product enum.
        /// </summary>
        /// <value>
        /// The product enum.
        /// </value>
        [QueryDataField(Term = QueryTerm.Ensure)]
        public SurveyTemplateProduct ProductEnum
        {
            // Enum.Parse throws when Product does not match a member name after '-' is replaced
            // with '_'. A null Product maps to None.
            get
            {
                // NOTE: Added a replacement due to enum format _ cannot contain -[minus] - see https://github.com/ServiceStack/ServiceStack/issues/450
                return this.Product != null ?
                    (SurveyTemplateProduct)Enum.Parse(typeof(SurveyTemplateProduct), this.Product.Replace('-', '_'))
                    :
                    SurveyTemplateProduct.None;
            }
        }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        /// <value>
        /// The status.
        /// </value>
        [QueryDataField(Term = QueryTerm.Ensure)]
        public SurveyTemplateStatus Status { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [scoring enabled].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [scoring enabled]; otherwise, <c>false</c>.
        /// </value>
        public bool ScoringEnabled { get; set; }

        /// <summary>
        /// Gets or sets the type of the survey.
        /// </summary>
        /// <value>
        /// The type of the survey.
        /// </value>
        public string SurveyType { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [autofill enabled].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [autofill enabled]; otherwise, <c>false</c>.
        /// </value>
        public bool AutofillEnabled { get; set; }

        /// <summary>
        /// Gets or sets the autofill expression.
        /// </summary>
        /// <value>
        /// The autofill expression.
        /// </value>
        public string AutofillExpression { get; set; }

        /// <summary>
        /// Gets the autofill question names [last updated: 040522].
        /// </summary>
        /// <value>
        /// The autofill question names.
        /// </value>
        public List<string> AutofillQuestionNames
        {
            get
            {
                var result = new List<string>();

                if (this.AutofillExpression != null)
                {
                    // Each match is a brace-wrapped run of word characters, digits, spaces,
                    // commas, dots and minus signs. "{Site-1} and {Area}" gives "Site-1" and
                    // "Area".
                    Regex pattern = new Regex(@"\{[\w, \d,.,-]+}");
                    var matchResults = pattern.Match(AutofillExpression);

                    while (matchResults.Success)
                    {
                        // Trim removes only the outer braces, so inner text stays unchanged.
                        result.Add(matchResults.Value.Trim(new char[] { '{', '}' }));
                        matchResults = matchResults.NextMatch();
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Gets or sets the template configuration.
        /// </summary>
        /// <value>
        /// The template configuration.
        /// </value>
        public TemplateConfig TemplateConfig { get; set; }

        /// <summary>
        /// Gets or sets the updated.
        /// </summary>
        /// <value>
        /// The updated.
        /// </value>
        public DateTimeOffset? Updated { get; set; }

        /// <summary>
        /// Gets or sets the key long.
        /// </summary>
        /// <value>
        /// The key long.
        /// </value>
        public long KeyLong { get; set; }

        /// <summary>
        /// Gets or sets the user identifier.
        /// </summary>
        /// <value>
        /// The user identifier.
        /// </value>
        public string UserId { get; set; }

        /// <summary>
        /// Gets or sets the user.
        /// </summary>
        /// <value>
        /// The user.
        /// </value>
        public UserModel User { get; set; }

        /// <summary>
        /// Gets or sets the name of the user.
        /// </summary>
        /// <value>
        /// The name of the user.
        /// </value>
        public string UserName { get; set; }

        /// <summary>
        /// Gets or sets the data group identifier.
        /// </summary>
        /// <value>
        /// The data group identifier.
        /// </value>
        public Guid? DataGroupId { get; set; }

        /// <summary>
        /// Gets or sets the data group.
        /// </summary>
        /// <value>
        /// The data group.
        /// </value>
        public DataGroupModel DataGroup { get; set; }

        /// <summary>
        /// Gets or sets the name of the data group.
        /// </summary>
        /// <value>
        /// The name of the data group.
        /// </value>
        public string DataGroupName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is new.
        /// Used for SurveyDesigner Status determination. [last updated: 041122].
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is new; otherwise, <c>false</c>.
        /// </value>
        [PropertyRender(RenderType.Bool)]
        public bool IsNew { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether Survey Designer is enabled. [last updated: 041122].
        /// </summary>
        /// <value>
        /// <c>true</c> if [is survey designer enabled]; otherwise, <c>false</c>.
        /// </value>
        public bool IsSurveyDesignerEnabled { get; set; }
    }

    /// <summary>
    /// SurveyTemplatesModel
    /// </summary>
    /// <seealso cref="SurveyTemplateModel" />
    public class SurveyTemplatesModel : SurveyTemplateModel
    {
        /// <summary>
        /// Adds the author's full name to the list shape of a template.
        /// </summary>
        public string UserFullName { get; set; }
    }

    /// <summary>
    /// TemplateConfig
    /// </summary>
    public class TemplateConfig
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TemplateConfig"/> class.
        /// </summary>
        public TemplateConfig()
        {
            // Both sub-configs are created so the object is usable as soon as it is built.
            SurveyConfig = new TemplateSurveyConfig();
            this.ApprovalConfig = new ApprovalConfig();
        }

        /// <summary>
        /// Gets or sets the location autofill.
        /// </summary>
        /// <value>
        /// The location autofill.
        /// </value>
        public string LocationAutofill { get; set; }

        /// <summary>
        /// Has no link to LocationAutofill in this code; it is set separately.
        /// </summary>
        public List<string> LocationAutofillNames { get; set; }

        /// <summary>
        /// Gets or sets the building question name.
        /// </summary>
        /// <value>
        /// The building question name.
        /// </value>
        public string BuildingQuestionName { get; set; }

        /// <summary>
        /// Gets or sets the coordinates question name.
        /// </summary>
        /// <value>
        /// The coordinates question name.
        /// </value>
        public string CoordinatesQuestionName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="TemplateConfig"/> is locked.
        /// </summary>
        /// <value>
        ///   <c>true</c> if locked; otherwise, <c>false</c>.
        /// </value>
        public bool Locked { get; set; }

        /// <summary>
        /// Gets or sets the survey config.
        /// </summary>
        /// <value>
        /// The survey config.
        /// </value>
        public TemplateSurveyConfig SurveyConfig { get; set; }

        /// <summary>
        /// Gets or sets the approval config.
        /// </summary>
        /// <value>
        /// The approval configuration.
        /// </value>
        public ApprovalConfig ApprovalConfig { get; set; }
    }

    /// <summary>
    /// TemplateSurveyConfig
    /// </summary>
    public class TemplateSurveyConfig
    {
        /// <summary>
        /// Gets or sets a value indicating whether [show survey details].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [show survey details]; otherwise, <c>false</c>.
        /// </value>
        public bool? ShowSurveyDetails { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [enable answer details].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [enable answer details]; otherwise, <c>false</c>.
        /// </value>
        public bool? EnableAnswerDetails { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [enable answer pictures].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [enable answer pictures]; otherwise, <c>false</c>.
        /// </value>
        public bool? EnableAnswerPictures { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [enable corrective actions].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [enable corrective actions]; otherwise, <c>false</c>.
        /// </value>
        public bool? EnableCorrectiveActions { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [enable delete].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [enable delete]; otherwise, <c>false</c>.
        /// </value>
        public bool? EnableDelete { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [enable send to server].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [enable send to server]; otherwise, <c>false</c>.
        /// </value>
        public bool? EnableSendToServer { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [enable survey pictures].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [enable survey pictures]; otherwise, <c>false</c>.
        /// </value>
        public bool EnableSurveyPictures { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to disable clone functionality.
        /// </summary>
        /// <value>
        ///   <c>true</c> to [disable cloning]; otherwise, <c>false</c>.
        /// </value>
        public bool DisableCloning { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [use big buttons].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [use big buttons]; otherwise, <c>false</c>.
        /// </value>
        public bool? UseBigButtons { get; set; }
    }

    /// <summary>
    /// Approval settings for a template; Levels starts as an empty list, never null.
    /// </summary>
    public class ApprovalConfig
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ApprovalConfig"/> class.
        /// </summary>
        public ApprovalConfig()
        {
            // An empty list means no approval levels are set up.
            this.Levels = new List<ApprovalLevelConfig>();
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is enabled; otherwise, <c>false</c>.
        /// </value>
        public bool Enabled { get; set; }

        /// <summary>
        /// Gets or sets the levels.
        /// </summary>
        /// <value>
        /// The levels.
        /// </value>
        public List<ApprovalLevelConfig> Levels { get; set; }
    }

    /// <summary>
    /// One approval step. Index holds the step's position and is set by the caller; this type does
    /// not sort levels.
    /// </summary>
    public class ApprovalLevelConfig
    {
        /// <summary>
        /// Gets or sets the role identifier.
        /// </summary>
        /// <value>
        /// The role identifier.
        /// </value>
        public string RoleId { get; set; }

        /// <summary>
        /// Gets or sets the index.
        /// </summary>
        /// <value>
        /// The index.
        /// </value>
        public int Index { get; set; }

        /// <summary>
        /// Gets or sets the notify emails.
        /// </summary>
        /// <value>
        /// The notify emails.
        /// </value>
        public string NotifyEmails { get; set; }

        /// <summary>
        /// Stored separately from NotifyEmails; this code does not keep the two in step.
        /// </summary>
        public List<string> NotifyEmailList { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [exclude survey author].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [exclude survey author]; otherwise, <c>false</c>.
        /// </value>
        public bool ExcludeSurveyAuthor { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [exclude previous approvers].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [exclude previous approvers]; otherwise, <c>false</c>.
        /// </value>
        public bool ExcludePreviousApprovers { get; set; }
    }

    /// <summary>
    /// SurveyTemplateReportModel
    /// </summary>
    public class SurveyTemplateReportModel : PortalModel
    {
        /// <summary>
        /// Gets or sets the survey template identifier.
        /// </summary>
        /// <value>
        /// The survey template identifier.
        /// </value>
        public Guid SurveyTemplateId { get; set; }

        /// <summary>
        /// Gets or sets the report resource identifier.
        /// </summary>
        /// <value>
        /// The report resource identifier.
        /// </value>
        public Guid ReportResourceId { get; set; }

        /// <summary>
        /// Gets or sets the report resource.
        /// </summary>
        /// <value>
        /// The report resource.
        /// </value>
        public ResourceModel ReportResource { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is default.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is default; otherwise, <c>false</c>.
        /// </value>
        public bool IsDefault { get; set; }
    }

    /// <summary>
    /// SurveyTemplateResourceModel
    /// </summary>
    public class SurveyTemplateResourceModel : PortalModel
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the survey template identifier.
        /// </summary>
        /// <value>
        /// The survey template identifier.
        /// </value>
        public string SurveyTemplateId { get; set; }

        /// <summary>
        /// Gets or sets the resource identifier.
        /// </summary>
        /// <value>
        /// The resource identifier.
        /// </value>
        public string ResourceId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is default.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is default; otherwise, <c>false</c>.
        /// </value>
        public bool? IsDefault { get;set; }
    }
}
