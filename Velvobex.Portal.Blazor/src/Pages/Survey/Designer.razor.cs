/*
 * Renders the survey template designer: a sidebar of built-in question templates, the template's
 * questions inside a form, and, when a question is selected, a right-hand panel of editors for it.
 * Each time parameters are set, it loads the built-in templates, then the customer, the survey
 * template and its questions. Until the templates arrive, only the style, the outer container and
 * the Block render. Clicking a template appends a copy to the questions and renumbers them.
 * Selecting a question builds edit contexts whose field changes flag that question as changed, and
 * saving validates the collection and posts only its changes before committing them.
 */
using FluentValidation;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Velvobex.Portal.Blazor.Pages.Survey.Templates;
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Shared.Extensions;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Domain.Customer.Models;
using Velvobex.Portal.ServiceModel.Domain.Customer.Queries;
using Velvobex.Portal.ServiceModel.Domain.Survey.Commands;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models.Questions;
using Velvobex.Portal.ServiceModel.Domain.Survey.Queries;
using Velvobex.Portal.ServiceModel.Domain.Survey.Validators;
using Velvobex.Portal.ServiceModel.Infrastructure;
using Velvobex.Portal.ServiceModel.Objects;
using System.Collections.ObjectModel;
using static ServiceStack.LicenseUtils;

namespace Velvobex.Portal.Blazor.Pages.Survey;

/// <summary>
/// Only users in one of the listed roles may open the page; the {id} route segment binds to Id,
/// since Blazor matches route parameters to properties without regard to case.
/// </summary>
[Authorize(Roles = "KingMode,GodMode,Survey Designer,Administrator")]
[Route("/Survey/Designer/{id}")]
public class SurveyDesigner : VelvobexComponentBase
{
    /// <summary>
    /// Captured from the WebServiceValidator rendered in RenderQuestionList, so it stays null until
    /// the question list has rendered once; HandleValidSubmit uses it to clear and show errors.
    /// </summary>
    WebServiceValidator webServiceValidator;

    [Parameter]
    public string Id { get; set; }

    /// <summary>
    /// Serves as the model of the main EditForm and is cascaded to the question list;
    /// ReloadQuestions replaces this empty instance with the fetched collection.
    /// </summary>
    public SurveyQuestionModelCollection _questions = new SurveyQuestionModelCollection();
    /// <summary>
    /// Stays null until OnParametersSetAsync loads it, and BuildRenderTree renders the sidebars and
    /// form only once it is non-null.
    /// </summary>
    private ObservableCollection<SurveyQuestionModel> _templates;
    /// <summary>
    /// Edit context over SelectedQuestion, rebuilt by OnQuestionSelected; its field changes run
    /// OnFieldChanged.
    /// </summary>
    public EditContext _context;
    /// <summary>
    /// Edit context over the selected question's Configuration, built alongside _context.
    /// </summary>
    public EditContext _contextConfiguration;

    /// <summary>
    /// Filled by ReloadQuestions; being public, these are reachable by components that receive the
    /// designer as a cascading value.
    /// </summary>
    public CustomerModel Customer { get; set; }
    public SurveyTemplateModel SurveyTemplate { get; set; }

    /// <summary>
    /// Sequence numbers are fixed literals that continue through the helper methods, so the
    /// renderer's diff can match frames between renders; keep each one constant and unique within
    /// its parent.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<style>\r\n\t.survey-templates .nav-link {\r\n\t\tpadding: .25rem 1.25rem;\r\n\t}\r\n</style>\r\n\r\n");
        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "content full-height");
        builder.AddAttribute(3, "style", "overflow: hidden");

        builder.OpenComponent<Block>(4);
        builder.AddAttribute(5, "ShowOnLoad", true);
        // Each render stores the rendered Block instance in the inherited Block property.
        builder.AddComponentReferenceCapture(6, reference => Block = (Block)reference);
        builder.CloseComponent();

        if (_templates != null)
        {
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "d-flex align-items-start flex-column flex-md-row");

            RenderTemplateSidebar(builder);

            builder.AddMarkupContent(29, "\r\n\t\t\t");
            builder.OpenComponent<EditForm>(30);
            builder.AddAttribute(31, "Model", _questions);
            builder.AddAttribute(32, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, HandleValidSubmit));
            builder.AddAttribute(33, "class", "w-100 overflow-auto order-2 order-md-2");
            builder.AddAttribute(34, "style", "height: calc(100vh - var(--navitem-height) - var(--navitem-top-padding) - var(--navitem-bottom-padding)) !important");
            // The form passes its own EditContext, built from _questions, to the child content;
            // that context is ignored here, and RenderQuestionList renders the body.
            builder.AddAttribute(35, "ChildContent", (RenderFragment<EditContext>)(context => RenderQuestionList));
            builder.CloseComponent();

            // Both values are set together by OnQuestionSelected, but clearing the selection
            // leaves _context in place, so SelectedQuestion alone decides whether the panel shows.
            if (_context != null && SelectedQuestion != null)
            {
                RenderQuestionSidebar(builder);
            }

            builder.CloseElement();
        }

        builder.CloseElement();
    }

    private void RenderTemplateSidebar(RenderTreeBuilder builder)
    {
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "sticky-top sidebar sidebar-light bg-transparent sidebar-component sidebar-component-left border-0 shadow-0 order-1 order-md-1 sidebar-expand-md");
        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "sidebar-content");
        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "card");
        builder.AddMarkupContent(15, "<div class=\"card-header bg-transparent header-elements-inline\"><span class=\"text-uppercase font-size-sm font-weight-semibold\">Built-in Templates</span></div>\r\n\r\n\t\t\t\t\t\t");
        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "card-body p-0 survey-templates");
        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "nav nav-sidebar mb-2 mt-1");

        // Sequence numbers 20 to 28 repeat on every iteration, which is how a loop gives its
        // sibling items matching frames.
        foreach (var question in _templates)
        {
            builder.OpenElement(20, "li");
            builder.AddAttribute(21, "class", "nav-item");
            builder.OpenElement(22, "a");
            // The lambda captures this iteration's template, so each link copies its own template
            // into the question list.
            builder.AddAttribute(23, "onclick", (Func<Task>)(() => onDropTemplate(question)));
            builder.AddAttribute(24, "class", "nav-link");
            builder.OpenElement(25, "span");
            builder.AddAttribute(26, "class", "dd-icon " + question.Icon);
            builder.CloseElement();
            builder.AddMarkupContent(27, "\r\n\t\t\t\t\t\t\t\t\t\t\t");
            // Shows the label, or the template's Name when Label is null.
            builder.AddContent(28, question.Label ?? question.Name);
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderQuestionList(RenderTreeBuilder builder)
    {
        builder.OpenElement(36, "div");
        builder.AddAttribute(37, "class", "card p-0 m-0");
        builder.OpenElement(38, "div");
        builder.AddAttribute(39, "class", "card-header bg-transparent header-elements-inline");
        builder.OpenElement(40, "ul");
        builder.AddAttribute(41, "class", "navbar-nav w-100");
        builder.AddAttribute(42, "style", "flex-direction: row;");
        builder.OpenElement(43, "li");
        builder.AddAttribute(44, "class", "nav-item w-auto");
        builder.OpenElement(45, "span");
        builder.AddAttribute(46, "class", "text-uppercase font-size-sm font-weight-semibold");
        builder.AddContent(47, (string)T["SurveyQuestions|Questions"]);
        builder.CloseElement();
        builder.CloseElement();

        if (_questions != null)
        {
            builder.OpenElement(48, "li");
            builder.AddAttribute(49, "class", "nav-item w-auto ml-auto");
            builder.OpenElement(50, "button");
            builder.AddAttribute(51, "type", "submit");
            // "disabled" is only a CSS class, so the button still submits; HandleValidSubmit then
            // returns at once when nothing has changed.
            builder.AddAttribute(52, "class", "btn btn-danger d-none d-md-inline  " + (_questions.HasChanges ? "" : "disabled"));
            builder.AddMarkupContent(53, "<i class=\"fas fa-save mr-2\"></i>");
            builder.AddContent(54, (string)T["SaveSurveyTemplate|Save"]);
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();

        if (_questions != null)
        {
            builder.OpenElement(55, "div");
            builder.AddAttribute(56, "class", "card-body p-0 survey-questions");
            builder.OpenElement(57, "div");
            builder.AddAttribute(58, "class", "nav nav-sidebar mb-2 mt-1 velvobex-sortable");
            builder.AddAttribute(59, "style", "min-height: calc(100vh - 10.8rem);margin-top: 10px !important;");

            // DataAnnotationsValidator checks attributes before OnValidSubmit fires,
            // WebServiceValidator shows FluentValidation and server errors added later, and
            // ValidationSummary lists both.
            builder.OpenComponent<DataAnnotationsValidator>(60);
            builder.CloseComponent();
            builder.AddMarkupContent(61, "\r\n\t\t\t\t\t\t\t\t");
            builder.OpenComponent<WebServiceValidator>(62);
            builder.AddComponentReferenceCapture(63, reference => webServiceValidator = (WebServiceValidator)reference);
            builder.CloseComponent();
            builder.AddMarkupContent(64, "\r\n\t\t\t\t\t\t\t\t");
            builder.OpenComponent<ValidationSummary>(65);
            builder.CloseComponent();
            builder.AddMarkupContent(66, "\r\n\r\n\t\t\t\t\t\t\t\t");

            // Cascading the designer and the collection lets any component below reach public
            // members such as OnQuestionSelected, ReNumber and Refresh without having them passed
            // as parameters.
            builder.OpenComponent<CascadingValue<SurveyDesigner>>(67);
            builder.AddAttribute(68, "Value", this);
            builder.AddAttribute(69, "ChildContent", (RenderFragment)(designerContent =>
            {
                designerContent.OpenComponent<CascadingValue<SurveyQuestionModelCollection>>(70);
                designerContent.AddAttribute(71, "Value", _questions);
                designerContent.AddAttribute(72, "ChildContent", (RenderFragment)(questionsContent =>
                {
                    questionsContent.OpenComponent<SurveyQuestions>(73);
                    questionsContent.AddAttribute(74, "Questions", _questions);
                    // When the list reports a change, the whole designer re-renders, including the
                    // Save button's state.
                    questionsContent.AddAttribute(75, "OnChange", EventCallback.Factory.Create(this, StateHasChanged));
                    questionsContent.CloseComponent();
                }));
                designerContent.CloseComponent();
            }));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    private void RenderQuestionSidebar(RenderTreeBuilder builder)
    {
        builder.OpenElement(76, "div");
        builder.AddAttribute(77, "style", "width: 40rem;");
        builder.AddAttribute(78, "class", "sticky-top sidebar sidebar-light bg-transparent sidebar-component sidebar-component-right border-0 shadow-0 order-2 order-md-2 sidebar-expand-md");
        builder.OpenElement(79, "div");
        builder.AddAttribute(80, "class", "sidebar-content");

        builder.OpenComponent<CascadingValue<SurveyDesigner>>(81);
        builder.AddAttribute(82, "Value", this);
        builder.AddAttribute(83, "ChildContent", (RenderFragment)(designerContent =>
        {
            // The panels below take no parameters, so they reach the designer and the selected
            // question only through these cascading values.
            designerContent.OpenComponent<CascadingValue<SurveyQuestionModel>>(84);
            designerContent.AddAttribute(85, "Value", SelectedQuestion);
            designerContent.AddAttribute(86, "ChildContent", (RenderFragment)(questionContent =>
            {
                questionContent.OpenComponent<EditForm>(87);
                // Passing EditContext rather than Model makes edits in the panels raise
                // _context.OnFieldChanged, which runs OnFieldChanged.
                questionContent.AddAttribute(88, "EditContext", _context);
                questionContent.AddAttribute(89, "style", "height: calc(100vh - var(--navitem-height) - var(--navitem-top-padding) - var(--navitem-bottom-padding) ) !important; overflow-y:scroll");
                questionContent.AddAttribute(90, "ChildContent", (RenderFragment<EditContext>)(context => RenderQuestionPanels));
                questionContent.CloseComponent();
            }));
            designerContent.CloseComponent();
        }));
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderQuestionPanels(RenderTreeBuilder builder)
    {
        const string separator = "\r\n\t\t\t\t\t\t\t\t";

        // Panels render in this fixed order, each reading the cascaded question.
        builder.OpenComponent<QuestionDetail>(91);
        builder.CloseComponent();
        builder.AddMarkupContent(92, separator);
        builder.OpenComponent<QuestionOptions>(93);
        builder.CloseComponent();
        builder.AddMarkupContent(94, separator);
        builder.OpenComponent<QuestionScoring>(95);
        builder.CloseComponent();
        builder.AddMarkupContent(96, separator);
        builder.OpenComponent<QuestionPictures>(97);
        builder.CloseComponent();
        builder.AddMarkupContent(98, separator);
        builder.OpenComponent<QuestionNotes>(99);
        builder.CloseComponent();
        builder.AddMarkupContent(100, separator);
        builder.OpenComponent<QuestionCorrectiveActions>(101);
        builder.CloseComponent();
        builder.AddMarkupContent(102, separator);
        builder.OpenComponent<QuestionBehaviour>(103);
        builder.CloseComponent();
        builder.AddMarkupContent(104, separator);
        builder.OpenComponent<QuestionEvents>(105);
        builder.CloseComponent();
        builder.AddMarkupContent(106, separator);
        builder.OpenComponent<QuestionLayout>(107);
        builder.CloseComponent();
    }

    /// <summary>
    /// Runs on first load and again whenever parameters are set, including when the parent
    /// re-renders, and each run refetches everything, so unsaved edits in _questions are replaced.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        await base.ExecuteWithSpinner(async () =>
        {
            var result = await base.Client.GetAsync(new GetSurveyQuestionTemplates { BuiltIn = true });
            _templates = result;
            // Questions load only after the templates response has been assigned, inside the same
            // spinner call.
            await ReloadQuestions();
        });

        await base.OnParametersSetAsync();
    }

    private async Task ReloadQuestions()
    {
        await base.ExecuteWithSpinner(async () =>
        {
            Customer = (await base.Client.GetAsync(new GetCustomer()));
            var surveyTemplate = (await base.Client.GetAsync(new GetSurveyTemplate { SurveyTemplateId = Id }));
            this.SurveyTemplate = surveyTemplate.Item;

            // The response is used directly as the collection, and FixRelationships runs on it
            // before any render reads it.
            var questions = (await base.Client.GetAsync(new GetSurveyQuestionTemplates { SurveyTemplateId = Id }));
            this._questions = questions;
            _questions.FixRelationships();
        });
    }

    public SurveyQuestionModel SelectedQuestion { get; set; }

    /// <summary>
    /// Passing null clears the selection and hides the question panel, while _context keeps the
    /// previous context.
    /// </summary>
    public void OnQuestionSelected(SurveyQuestionModel questionModel)
    {
        if (_context != null)
        {
            // Detaching the handler stops the previous question's form from running
            // OnFieldChanged, which would otherwise mark the newly selected question as changed.
            _context.OnFieldChanged -= OnFieldChanged;
            _contextConfiguration.OnFieldChanged -= OnFieldChanged;
        }

        SelectedQuestion = questionModel;

        if (SelectedQuestion != null)
        {
            _context = new EditContext(questionModel);
            // EditContext throws ArgumentNullException on a null model, so a selected question
            // must have a non-null Configuration.
            _contextConfiguration = new EditContext(questionModel.Configuration);
            _context.OnFieldChanged += OnFieldChanged;
        }

        StateHasChanged();
    }

    private void OnFieldChanged(object sender, FieldChangedEventArgs e)
    {
        // Only these three fields affect numbering, so toggling DisableAutoNumber, for example,
        // renumbers the whole collection, while a label edit does not.
        if (e.FieldIdentifier.FieldName == "PassThroughNumber" || e.FieldIdentifier.FieldName == "DisableAutoNumber" || e.FieldIdentifier.FieldName == "ManualNumber")
        {
            ReNumber();
        }

        // Any field edit, numbering or not, marks the question changed, so it is included in the
        // next save.
        SelectedQuestion.HasChanges = true;
        StateHasChanged();
    }

    private async Task onDropTemplate(SurveyQuestionModel question)
    {
        // The copy is appended at the end, and ReNumber then assigns numbers and re-renders.
        _questions.Add(CopyTemplate(question));
        ReNumber();
    }

    public void Refresh()
    {
        StateHasChanged();
    }

    public void ReNumber()
    {
        _questions.ReNumber();
        Refresh();
    }

    /// <summary>
    /// EditForm calls this only after the data-annotation checks on _questions pass;
    /// FluentValidation then runs as a second check over the whole collection.
    /// </summary>
    private async Task HandleValidSubmit()
    {
        if (!_questions.HasChanges)
            return;

        // Old messages are cleared first so that each attempt shows only its own errors.
        webServiceValidator.ClearErrors();

        try
        {
            var validator = new SurveyQuestionModelCollectionValidator();
            var results = await validator.ValidateAsync(_questions);
            // Results are shown even when valid, which replaces any earlier messages.
            webServiceValidator.DisplayValidationResults(results);

            if (!results.IsValid)
                return;

            await base.ExecuteWithSpinner(async () =>
            {
                var changes = _questions.GetChanges(true);

                await base.Client.PostAsync(new UpdateSurveyTemplateQuestions
                {
                    Id = Id,
                    Changes = changes.ToList()
                });

                // CommitChanges is reached only when PostAsync returns without throwing, so a
                // failed post leaves the changes pending and the next save sends them again.
                _questions.CommitChanges();
                base.StateHasChanged();
            });
        }
        catch (ServiceStack.WebServiceException x)
        {
            // A service error that reaches this point is shown through the validator, and the
            // collection keeps its changes; other exception types are not caught here.
            webServiceValidator.DisplayErrors(x);
        }
    }

    /// <summary>
    /// Copies the template, then gives the copy a new GUID Id and a name unused in _questions based
    /// on the template's Name, or its Label when Name is null. The label is made to match that
    /// name, and the copy is tied to this template. It also gets an empty child collection owned by
    /// the copy and a fresh Configuration, so it shares neither with the template.
    /// </summary>
    public SurveyQuestionModel CopyTemplate(SurveyQuestionModel source)
    {
        var item = ServiceStack.AutoMappingUtils.CreateCopy(source);
        item.Id = Guid.NewGuid().ToString();
        item.Name = _questions.GetUniqueName(item.Name ?? item.Label);
        item.Label = item.Name;
        item.SurveyTemplateId = Id;
        item.Children = new SurveyQuestionModelCollection(item);
        item.Configuration = new SurveyQuestionConfiguration("");

        // Picture questions take their new unique name as PictureType.
        if (item is SurveyPictureQuestionModel picture)
        {
            item.Configuration.PictureType = item.Name;
        }

        // Marking the copy changed enables Save and includes the new question in GetChanges.
        item.HasChanges = true;
        return item;
    }
}
