/*
 * Shows the details of one survey answer in a modal and lets the user edit them, building its
 * markup in code with RenderTreeBuilder instead of Razor markup. Each time parameters are set it
 * loads the approval notes from the service, then asks the supplied ISurveyComponentFactory to
 * render the answer control. The body is an EditForm holding five tabs: answer notes, pictures,
 * approval comments, audit trail and corrective actions. Pictures and actions are fetched each
 * time their tab is selected, and the audit grid is built only after its tab has been selected.
 * Service failures of type WebServiceException go to the WebServiceValidator captured inside the
 * form, and editing is allowed only when the factory is an EditorSurveyFactory.
 */
using Microsoft.AspNetCore.Components;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;
using ServiceStack;
using FluentValidation;
using Velvobex.Portal.Blazor.Shared;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Extensions.Localization;
using Velvobex.Portal.Blazor.Shared.Components.Administration;
using Velvobex.Portal.ServiceModel.Domain.Survey.Queries;
using Velvobex.Portal.Blazor.Shared.Domain.Surveys.Factories;
using Microsoft.AspNetCore.Components.Forms;
using Velvobex.Portal.Blazor.Shared.Extensions;
using Velvobex.Portal.Blazor.Shared.Components.Grids.Columns;
using Velvobex.Portal.ServiceModel.Domain.Audit.Models;
using Velvobex.Portal.Blazor.Shared.Components.Grids;
using Velvobex.Portal.ServiceModel.Domain.Audit.Queries;
using Velvobex.Portal.ServiceModel.Domain.Survey.Commands;
using Velvobex.Portal.ServiceModel.Domain.Customer.Models;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Shared.Components.Displays;
using Velvobex.Portal.ServiceModel.Objects;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Linq.Expressions;

namespace Velvobex.Portal.Blazor.Shared.Domain.Surveys.Components.AdditionalComponents;

/// <summary>
/// Expects to be hosted in a modal that cascades a ModalInstance, which the footer Close button
/// uses to close the dialog.
/// </summary>
[Modal("Approvers Mark Up and Comments", ModalSize.Large)]
public class SurveyAnswerDetailsModal : VelvobexComponentBase
{
    /// <summary>
    /// Holds the audit grid once BuildAuditTab has rendered it, and stays null until then.
    /// </summary>
    private QueryGrid<AuditModel>? _queryGrid;
    /// <summary>
    /// Captured from inside the EditForm, so it is null until the form content first renders, which
    /// is why every use goes through the null-conditional operator.
    /// </summary>
    private WebServiceValidator? _webServiceValidator;

    [CascadingParameter]
    ModalInstance ModalInstance { get; set; } = null!;

    [Parameter]
    public SurveyHeaderModel SurveyHeader { get; set; } = null!;

    [Parameter]
    public SurveyAnswerModel Answer { get; set; } = null!;

    [Parameter]
    public SurveyQuestionModel Question { get; set; } = null!;

    /// <summary>
    /// Declared nullable, but OnParametersSetAsync dereferences it with the null-forgiving
    /// operator, so it must be supplied. Its runtime type also decides Editing.
    /// </summary>
    [Parameter]
    public ISurveyComponentFactory? ComponentFactory { get; set; }

    [Parameter]
    public CustomerModel Customer { get; set; } = null!;

    [Parameter]
    public TemplateSurveyConfig SurveyConfig { get; set; } = null!;

    /// <summary>
    /// Decides which Tab receives Active=true; the Notes value selects the tab titled "Answer".
    /// </summary>
    [Parameter]
    public AnswerDetailsDefaultTab DefaultTab { get; set; } = AnswerDetailsDefaultTab.Notes;

    /// <summary>
    /// Stays null until the Pictures tab is selected, and is fetched again on every later
    /// selection.
    /// </summary>
    private QueryList<SurveyAnswerPictureModel> _pictures;
    /// <summary>
    /// Stays null until the Actions tab is selected, and is fetched again after each selection,
    /// save, archive or delete.
    /// </summary>
    private QueryList<SurveyCorrectiveActionModel> _actions;

    /// <summary>
    /// Produced by the factory in OnParametersSetAsync; the Answer tab renders it only when it is
    /// non-null.
    /// </summary>
    private RenderFragment? _renderFragment = null;
    /// <summary>
    /// When set, the Actions tab shows the edit form instead of the list. Add and Edit set it and
    /// Back clears it, so it is treated as nullable despite the null-forgiving initializer.
    /// </summary>
    private SurveyCorrectiveActionModel _selectedAction = null!;

    /// <summary>
    /// Read-only approval notes text as returned by the last GetAnswerApprovalNotes call.
    /// </summary>
    private string? _currentNotes;
    /// <summary>
    /// Comment typed but not yet submitted. It is emptied when submission starts and restored if
    /// the post fails.
    /// </summary>
    private string? _additionalNotes = null!;

    private bool Editing => ComponentFactory is EditorSurveyFactory;

    /// <summary>
    /// Only ever set to true in this class, so once the audit tab has been selected the grid keeps
    /// being built on later renders.
    /// </summary>
    private bool _loadAuditGrid = false;

    /// <summary>
    /// The header and body appear only when both Answer and Question are set, while the footer with
    /// Close is always rendered. The header text is a localized format string with Question.Name
    /// substituted at {0}.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "modal-content 100vh");
        if (Answer != null && Question != null)
        {
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "modal-header");
            builder.OpenElement(4, "h5");
            builder.AddAttribute(5, "class", "modal-title");
            builder.AddContent(6, string.Format(T["SurveyAnswerDetailsModalHeader|Answer Details {0}"], Question.Name));
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "modal-body");
            builder.OpenComponent<EditForm>(9);
            // The component itself is the form model, so the validators attach their state to this
            // component rather than to Answer.
            builder.AddAttribute(10, "Model", (object)this);
            // The EditContext argument is ignored; the lambda just returns BuildFormContent as the
            // form's child content.
            builder.AddAttribute(11, "ChildContent", (RenderFragment<EditContext>)(context => BuildFormContent));
            builder.CloseComponent();
            builder.CloseElement();
        }

        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "modal-footer");
        builder.OpenElement(14, "button");
        builder.AddAttribute(15, "type", "button");
        builder.AddAttribute(16, "class", "btn btn-danger border-transparent text-center");
        builder.AddAttribute(17, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ModalInstance.CloseAsync()));
        builder.AddContent(18, (string)T["CloseOption|Close"]);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    private void BuildFormContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DataAnnotationsValidator>(0);
        builder.CloseComponent();

        builder.OpenComponent<WebServiceValidator>(1);
        // The reference is assigned only after this component renders, so handlers that run before
        // the first render see null.
        builder.AddComponentReferenceCapture(2, value => _webServiceValidator = (WebServiceValidator)value);
        builder.CloseComponent();

        builder.OpenComponent<ValidationSummary>(3);
        builder.CloseComponent();

        builder.OpenComponent<TabContainer>(4);
        builder.AddAttribute(5, "Tabs", (RenderFragment)BuildTabs);
        builder.CloseComponent();
    }

    /// <summary>
    /// Tab titles are literal strings, not localized. The Pictures, Audit Trail and Actions tabs
    /// use OnTabSelected to load data on demand, while the Answer and Approval Comments tabs use
    /// data already loaded in OnParametersSetAsync.
    /// </summary>
    private void BuildTabs(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Tab>(0);
        builder.AddAttribute(1, "Title", "Answer");
        builder.AddAttribute(2, "Active", DefaultTab == AnswerDetailsDefaultTab.Notes);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)BuildAnswerTab);
        builder.CloseComponent();

        builder.OpenComponent<Tab>(4);
        builder.AddAttribute(5, "Title", "Pictures");
        builder.AddAttribute(6, "OnTabSelected", EventCallback.Factory.Create(this, OnPictureTabSelected));
        builder.AddAttribute(7, "Active", DefaultTab == AnswerDetailsDefaultTab.Picture);
        builder.AddAttribute(8, "ChildContent", (RenderFragment)BuildPicturesTab);
        builder.CloseComponent();

        builder.OpenComponent<Tab>(9);
        builder.AddAttribute(10, "Title", "Approval Comments");
        builder.AddAttribute(11, "Active", DefaultTab == AnswerDetailsDefaultTab.ApprovalNotes);
        builder.AddAttribute(12, "ChildContent", (RenderFragment)BuildApprovalTab);
        builder.CloseComponent();

        builder.OpenComponent<Tab>(13);
        builder.AddAttribute(14, "Title", "Audit Trail");
        builder.AddAttribute(15, "Active", DefaultTab == AnswerDetailsDefaultTab.Audit);
        // An EventCallback created with this component as receiver re-renders the component after
        // the handler runs, so BuildAuditTab runs again with the flag set and builds the grid.
        builder.AddAttribute(16, "OnTabSelected", EventCallback.Factory.Create(this, () => { _loadAuditGrid = true; }));
        builder.AddAttribute(17, "ChildContent", (RenderFragment)BuildAuditTab);
        builder.CloseComponent();

        builder.OpenComponent<Tab>(18);
        builder.AddAttribute(19, "Title", "Actions");
        builder.AddAttribute(20, "Active", DefaultTab == AnswerDetailsDefaultTab.Actions);
        builder.AddAttribute(21, "OnTabSelected", EventCallback.Factory.Create(this, OnActionTabSelected));
        builder.AddAttribute(22, "ChildContent", (RenderFragment)BuildActionsTab);
        builder.CloseComponent();
    }

    /// <summary>
    /// Wraps the factory fragment in two cascading values, Customer and SurveyConfig, so the answer
    /// control can take them as cascading parameters. Below it, the notes are editable in editing
    /// mode and read-only otherwise.
    /// </summary>
    private void BuildAnswerTab(RenderTreeBuilder builder)
    {
        if (_renderFragment != null)
        {
            builder.OpenComponent<CascadingValue<CustomerModel>>(0);
            builder.AddAttribute(1, "Value", Customer);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(customerBuilder =>
            {
                customerBuilder.OpenComponent<CascadingValue<TemplateSurveyConfig>>(0);
                customerBuilder.AddAttribute(1, "Value", SurveyConfig);
                customerBuilder.AddAttribute(2, "ChildContent", (RenderFragment)(configBuilder => configBuilder.AddContent(0, _renderFragment)));
                customerBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        if (Editing)
        {
            builder.OpenComponent<InputTextArea>(3);
            builder.AddAttribute(4, "class", "form-control");
            builder.AddAttribute(5, "placeholder", "Notes...");
            builder.AddAttribute(6, "Value", Answer.Notes);
            // InputTextArea needs ValueExpression to identify the bound field for validation
            // messages; it points at Answer.Notes.
            builder.AddAttribute(7, "ValueExpression", (Expression<Func<string>>)(() => Answer.Notes));
            // InputTextArea raises ValueChanged on the change event, so each committed edit posts
            // an AddSurveyNote at once through SaveNotes.
            builder.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create<string>(this, SaveNotes));
            builder.AddAttribute(9, "rows", "10");
            builder.AddAttribute(10, "cols", "3");
            builder.CloseComponent();
            // Returning here prevents the read-only copy of the notes from also being rendered in
            // editing mode.
            return;
        }

        builder.OpenElement(11, "textarea");
        builder.AddAttribute(12, "class", "form-control");
        builder.AddAttribute(13, "readonly");
        builder.AddAttribute(14, "rows", "10");
        builder.AddContent(15, Answer.Notes);
        builder.CloseElement();
    }

    /// <summary>
    /// Captures the Block instance into the inherited Block property; BuildAuditTab assigns the
    /// same property from its own Block.
    /// </summary>
    private void BuildPicturesTab(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Block>(0);
        builder.AddAttribute(1, "ShowOnLoad", false);
        builder.AddComponentReferenceCapture(2, value => Block = (Block)value);
        builder.CloseComponent();

        // The cards appear only when a result has been loaded and Total is above zero. Before the
        // tab is first selected _pictures is null, so the "no pictures" message shows then as
        // well.
        if (_pictures != null && _pictures.Total > 0)
        {
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "row");
            foreach (var picture in _pictures.Results)
            {
                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", "col-sm-6 col-lg-3");
                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "card");
                // The foreach variable is a new variable on each iteration, so each card's handler
                // opens its own picture.
                builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => PictureClicked(picture)));

                builder.OpenElement(10, "div");
                builder.AddAttribute(11, "class", "card-img-actions");
                builder.OpenElement(12, "img");
                builder.AddAttribute(13, "class", "card-img-top img-fluid");
                // The thumbnail bytes are inlined as a base64 data URI, so no separate image
                // request is made. Convert.ToBase64String throws on null, so each Thumbnail must
                // be non-null.
                builder.AddAttribute(14, "src", "data:image/jpeg;base64," + Convert.ToBase64String(picture.Thumbnail));
                builder.AddAttribute(15, "alt");
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(16, "div");
                builder.AddAttribute(17, "class", "card-body text-left border-top");
                builder.OpenElement(18, "div");
                builder.AddAttribute(19, "class", "d-flex justify-content-between");
                builder.OpenElement(20, "span");
                builder.AddAttribute(21, "class", "ms-auto text-truncate");
                builder.AddContent(22, picture.PictureType);
                builder.CloseElement();
                builder.OpenElement(23, "span");
                builder.AddAttribute(24, "class", "ms-auto text-primary");
                // Uses a fixed day.month.year pattern rather than the localizer.
                builder.AddContent(25, picture.Created.ToString("dd.MM.yyyy"));
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            return;
        }

        builder.AddMarkupContent(26, "<div class=\"row justify-content-center\"><span class=\"h1 text-muted\">There are no pictures attached to this audit.</span></div>");
    }

    /// <summary>
    /// The notes box is always read-only. The comment input and Add button appear only when the
    /// header allows approval or the modal is in editing mode, so SurveyHeader must be non-null
    /// here.
    /// </summary>
    private void BuildApprovalTab(RenderTreeBuilder builder)
    {
        if (Answer != null)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-md-12");
            builder.AddMarkupContent(4, "<label>Approvers Notes/Responses:</label>");
            builder.OpenElement(5, "textarea");
            builder.AddAttribute(6, "rows", "12");
            builder.AddAttribute(7, "cols", "6");
            builder.AddAttribute(8, "class", "form-control");
            builder.AddAttribute(9, "value", _currentNotes);
            builder.AddAttribute(10, "readonly", "readonly");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            if (SurveyHeader.CanApprove || Editing)
            {
                builder.OpenElement(11, "div");
                builder.AddAttribute(12, "class", "row mt-1");

                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "class", "col-md-10");
                builder.OpenComponent<InputText>(15);
                builder.AddAttribute(16, "placeholder", "Add Comment...");
                builder.AddAttribute(17, "class", "form-control");
                builder.AddAttribute(18, "Value", _additionalNotes);
                // Only stores the text; nothing is posted until the Add Comment button runs
                // SaveApprovalNotes.
                builder.AddAttribute(19, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _additionalNotes = value; }));
                builder.AddAttribute(20, "ValueExpression", (Expression<Func<string>>)(() => _additionalNotes));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(21, "div");
                builder.AddAttribute(22, "class", "col-md-2");
                builder.OpenElement(23, "button");
                builder.AddAttribute(24, "type", "button");
                builder.AddAttribute(25, "class", "btn btn-primary border-transparent text-center");
                builder.AddAttribute(26, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveApprovalNotes));
                builder.AddContent(27, (string)T["AddOption|Add Comment"]);
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
            }
        }
    }

    /// <summary>
    /// Returns nothing until the tab has been selected, so the audit query is not issued for users
    /// who never open this tab.
    /// </summary>
    private void BuildAuditTab(RenderTreeBuilder builder)
    {
        if (!_loadAuditGrid)
            return;

        builder.OpenComponent<Block>(0);
        builder.AddAttribute(1, "ShowOnLoad", false);
        builder.AddComponentReferenceCapture(2, value => Block = (Block)value);
        builder.CloseComponent();

        builder.OpenComponent<QueryGrid<AuditModel>>(3);
        // Audits are filtered by the answer's Id as ObjectId and shown ten per page.
        builder.AddAttribute(4, "Query", new GetSurveyAnswerAudits { ObjectId = Answer.Id });
        builder.AddAttribute(5, "PageSize", 10);
        builder.AddAttribute(6, "DefaultPageSize", 10);
        builder.AddAttribute(7, "DefaultSort", "-AuditDate");
        builder.AddAttribute(8, "DefaultGridView", true);
        builder.AddAttribute(9, "Columns", (RenderFragment)BuildAuditColumns);
        builder.AddComponentReferenceCapture(10, value => _queryGrid = (QueryGrid<AuditModel>)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// The column sizes are 3, 2, 2, 2 and 2, which add up to 11, with the date column widest.
    /// </summary>
    private void BuildAuditColumns(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PropertyColumn<AuditModel, DateTime>>(0);
        builder.AddAttribute(1, "Property", (Expression<Func<AuditModel, DateTime>>)(item => item.AuditDateUtc));
        builder.AddAttribute(2, "Size", 3);
        builder.CloseComponent();

        builder.OpenComponent<PropertyColumn<AuditModel, string>>(3);
        builder.AddAttribute(4, "Property", (Expression<Func<AuditModel, string>>)(item => item.User.FullName));
        builder.AddAttribute(5, "Size", 2);
        builder.CloseComponent();

        builder.OpenComponent<PropertyColumn<AuditModel, string>>(6);
        builder.AddAttribute(7, "Property", (Expression<Func<AuditModel, string>>)(item => item.ColumnName));
        builder.AddAttribute(8, "Size", 2);
        builder.CloseComponent();

        builder.OpenComponent<PropertyColumn<AuditModel, string>>(9);
        builder.AddAttribute(10, "Property", (Expression<Func<AuditModel, string>>)(item => item.OldValue));
        builder.AddAttribute(11, "Size", 2);
        builder.CloseComponent();

        builder.OpenComponent<PropertyColumn<AuditModel, string>>(12);
        builder.AddAttribute(13, "Property", (Expression<Func<AuditModel, string>>)(item => item.NewValue));
        builder.AddAttribute(14, "Size", 2);
        builder.CloseComponent();
    }

    /// <summary>
    /// Works in two modes: with an action selected it shows a Back button and the action form;
    /// otherwise it shows Add Action and one card per loaded action.
    /// </summary>
    private void BuildActionsTab(RenderTreeBuilder builder)
    {
        if (_selectedAction != null)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "form-group");
            builder.OpenElement(2, "button");
            builder.AddAttribute(3, "type", "button");
            builder.AddAttribute(4, "class", "btn btn-success form-control mb-2");
            builder.AddAttribute(5, "title", "Back");
            // Back discards the selection without saving, and the list redraws from the last
            // loaded _actions.
            builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _selectedAction = null!; }));
            builder.AddMarkupContent(7, "<i class=\"far fa-arrow-left mr-1\"></i>Back");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenComponent<SurveyCorrectiveActionForm>(8);
            builder.AddAttribute(9, "Model", _selectedAction);
            // OnSaveAction reloads the list but does not clear _selectedAction, so the form stays
            // open until Back is pressed.
            builder.AddAttribute(10, "OnSave", EventCallback.Factory.Create<SurveyCorrectiveActionModel>(this, OnSaveAction));
            builder.CloseComponent();
            return;
        }

        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "form-group");
        builder.OpenElement(13, "button");
        builder.AddAttribute(14, "type", "button");
        builder.AddAttribute(15, "class", "btn btn-primary form-control mb-2");
        builder.AddAttribute(16, "title", "Add Action");
        builder.AddAttribute(17, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnAddAction));
        builder.AddMarkupContent(18, "<i class=\"far fa-plus mr-1\"></i>Add Action");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "row");
        // Before the tab has been selected _actions is null, so only the Add button and an empty
        // row render.
        if (_actions != null)
        {
            foreach (var action in _actions.Results)
            {
                builder.OpenElement(21, "div");
                builder.AddAttribute(22, "class", "col-md-4");
                builder.OpenElement(23, "div");
                builder.AddAttribute(24, "class", "card");
                builder.OpenElement(25, "div");
                builder.AddAttribute(26, "class", "card-body");

                builder.OpenElement(27, "h5");
                builder.AddAttribute(28, "class", "card-title");
                builder.AddContent(29, action.Number);
                builder.CloseElement();

                builder.OpenElement(30, "h6");
                builder.AddAttribute(31, "class", "card-subtitle mb-2 text-muted");
                builder.OpenComponent<StatusBadge>(32);
                builder.AddAttribute(33, "Colour", "primary");
                builder.AddAttribute(34, "ChildContent", (RenderFragment)(badgeBuilder => badgeBuilder.AddContent(0, action.Status)));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(35, "span");

                builder.OpenElement(36, "button");
                builder.AddAttribute(37, "type", "button");
                builder.AddAttribute(38, "class", "btn btn-warning btn-icon");
                builder.AddAttribute(39, "title", "Edit");
                // Editing hands the form the action object from the loaded list.
                builder.AddAttribute(40, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _selectedAction = action; }));
                builder.AddMarkupContent(41, "<i class=\"far fa-edit\"></i>");
                builder.CloseElement();

                builder.OpenElement(42, "button");
                builder.AddAttribute(43, "type", "button");
                builder.AddAttribute(44, "class", "btn btn-info btn-icon");
                builder.AddAttribute(45, "title", "Archive");
                // Archive and Delete both post the action Id and then reload the list. A
                // WebServiceException leaves the list unchanged and shows the errors.
                builder.AddAttribute(46, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnArchiveAction(action.Id)));
                builder.AddMarkupContent(47, "<i class=\"far fa-archive\"></i>");
                builder.CloseElement();

                builder.OpenElement(48, "button");
                builder.AddAttribute(49, "type", "button");
                builder.AddAttribute(50, "class", "btn btn-danger btn-icon");
                builder.AddAttribute(51, "title", "Delete");
                builder.AddAttribute(52, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnDeleteAction(action.Id)));
                builder.AddMarkupContent(53, "<i class=\"far fa-trash-alt\"></i>");
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
        }
        builder.CloseElement();
    }

    /// <summary>
    /// Runs on every parameter update, so the approval notes are fetched again each time. Answer
    /// must be non-null here because GetApprovalNotes reads Answer.Id. GetApprovalNotes calls
    /// StateHasChanged before _renderFragment is assigned, so that intermediate render uses the
    /// answer control from any earlier pass, or none on the first.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();

        await GetApprovalNotes();

        _renderFragment = ComponentFactory!.Render(
            new SurveyRow
            {
                Question = Question,
                Answer = Answer
            }
        );
    }

    /// <summary>
    /// Fetches the pictures again on each selection rather than caching the first result.
    /// </summary>
    private async Task OnPictureTabSelected() => await ExecuteWithSpinner(async () =>
    {
        _pictures = await Client.GetAsync(
            new GetSurveyAttachedImages
            {
                SurveyAnswerId = Answer.Id
            }
        );
    });

    private async Task OnActionTabSelected() => await ExecuteWithSpinner(async () =>
    {
        _actions = await Client.GetAsync(
            new GetSurveyCorrectiveActions
            {
                SurveyAnswerId = Answer.Id
            }
        );
    });

    /// <summary>
    /// Opens SurveyPhotoViewer as a further modal, passing the clicked picture as its Picture
    /// parameter through an anonymous object.
    /// </summary>
    private async Task PictureClicked(SurveyAnswerPictureModel picture)
    {
        await ExecuteWithSpinner(async () =>
        {
            await this.ShowModal<SurveyPhotoViewer>(
                 parameters: new
                 {
                     Picture = picture
                 });
        });
    }

    /// <summary>
    /// Stores the service value both in _currentNotes for display and on Answer.ApprovalNotes, then
    /// requests a re-render so the read-only box shows the new text.
    /// </summary>
    private async Task GetApprovalNotes() 
    {
        var response = await Client.GetAsync(new GetAnswerApprovalNotes { Id = Answer.Id});
        _currentNotes = response.Value;
        Answer.ApprovalNotes = response.Value;
        StateHasChanged();
    }

    /// <summary>
    /// Null or empty input is ignored. The box is emptied before the post so it clears at once; on
    /// success the notes are reloaded from the service, and on a WebServiceException the errors are
    /// shown and the text is restored from the command so the user can retry. Other exception types
    /// are not caught.
    /// </summary>
    private async Task SaveApprovalNotes()
    {
        if (string.IsNullOrEmpty(_additionalNotes))
            return;

        var command = new AddSurveyApprovalNote
        {
            SurveyAnswerId = Answer.Id,
            Notes = _additionalNotes
        };
        _additionalNotes = string.Empty;
        _webServiceValidator?.ClearErrors();
        try
        {
            await Client.PostAsync(command);
            await GetApprovalNotes();
        }
        catch (WebServiceException ex)
        {
            _webServiceValidator?.DisplayErrors(ex);
            _additionalNotes = command.Notes;
        }
    }

    /// <summary>
    /// Answer.Notes is assigned before the post, so after a WebServiceException the local value
    /// keeps the new text even though the service rejected it.
    /// </summary>
    private async Task SaveNotes(string notes)
    {
        try
        {
            Answer.Notes = notes;
            await Client.PostAsync(
            new AddSurveyNote
            {
                Notes = Answer.Notes,
                SurveyAnswerId = Answer.Id
            });
        }
        catch (WebServiceException ex)
        {
            _webServiceValidator?.DisplayErrors(ex);
        }
    }

    /// <summary>
    /// Counts the corrective actions for the whole survey header, not just this answer, and nothing
    /// is posted here; setting _selectedAction only opens the form with a prefilled model. No
    /// exception is caught, so a failed count request propagates.
    /// </summary>
    private async Task OnAddAction()
    {
        var getActionsCount = await Client.GetAsync(new GetCorrectiveActionsCountForHeader { SurveyHeaderId = SurveyHeader.Id });
        var answerNumber = Answer.QuestionNumber?.ToString();
        if(answerNumber != null && answerNumber != "*")
            answerNumber = answerNumber.TrimEnd('.') + "-";
        // The number is SurveyNumber, a hyphen, Answer.Number, then count+1 padded to at least
        // three digits. For example, SurveyNumber S1, Answer.Number 7 and a count of 4 give
        // S1-7005, and a count of 999 gives the four digits 1000. DateReported is the local
        // current time.
        _selectedAction = new SurveyCorrectiveActionModel
        {
            Number = $"{SurveyHeader.SurveyNumber}-{Answer.Number}{getActionsCount.Value + 1:000}",
            TemplateName = Question.TemplateName,
            SurveyAnswerId = Answer.Id,
            SurveyHeaderId = Answer.SurveyHeaderId,
            DateReported = DateTimeOffset.Now
        };
    }

    /// <summary>
    /// The saved model is not used; the handler only reloads the action list.
    /// </summary>
    private async Task OnSaveAction(SurveyCorrectiveActionModel model)
    {
        await OnActionTabSelected();
    }

    /// <summary>
    /// The list is reloaded only after a successful archive post.
    /// </summary>
    private async Task OnArchiveAction(string Id)
    {
        try
        {
            await Client.PostAsync(new ArchiveCorrectiveAction { CorrectiveActionId = Id});
            await OnActionTabSelected();
        }
        catch (WebServiceException ex)
        {
            _webServiceValidator?.DisplayErrors(ex);
        }
    }

    /// <summary>
    /// Same flow as archiving but posts DeleteCorrectiveAction, again with no confirmation step in
    /// this component.
    /// </summary>
    private async Task OnDeleteAction(string Id)
    {
        try
        {
            await Client.PostAsync(new DeleteCorrectiveAction { CorrectiveActionId = Id });
            await OnActionTabSelected();
        }
        catch (WebServiceException ex)
        {
            _webServiceValidator?.DisplayErrors(ex);
        }
    }
}
