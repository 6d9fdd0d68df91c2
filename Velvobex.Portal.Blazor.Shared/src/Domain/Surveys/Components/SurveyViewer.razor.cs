/*
 * Shows one survey, chosen by header id, with its rows rendered read-only and buttons to approve,
 * reject or print it. Each time parameters are set it loads the header, the template and the rows
 * under a spinner, then the customer, and only then marks itself ready to show that data. Approve
 * and Reject ask for a comment in a modal, post the matching command and go back to the header
 * list. Print looks up the survey's default report and opens it in a report viewer modal. The
 * loaded values reach SurveyRenderer through nested cascading values, and service errors go to the
 * captured ErrorSummary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using ServiceStack;
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;
using Velvobex.Portal.Blazor.Shared.Domain.Surveys.Components.AdditionalComponents;
using Velvobex.Portal.Blazor.Shared.Domain.Surveys.Factories;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Domain.Customer.Models;
using Velvobex.Portal.ServiceModel.Domain.Customer.Queries;
using Velvobex.Portal.ServiceModel.Domain.Survey.Commands;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;
using Velvobex.Portal.ServiceModel.Domain.Survey.Queries;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.Blazor.Shared.Domain.Surveys.Components
{
    /// <summary>
    /// Only users in at least one of these roles can reach this component.
    /// </summary>
    [Authorize(Roles = "GodMode,KingMode,Insight,Insight Web Surveys")]
    public class SurveyViewer: VelvobexComponentBase
    {
        #region Parameters
        [Parameter] public string SurveyHeaderId { get; set; }
        [Inject] private ReadOnlySurveyFactory ReadOnlySurveyFactory { get; set; }
        /// <summary>
        /// Defaults to true. The Approve and Reject buttons also need the header's CanApprove, and
        /// this flag is cascaded to descendants as a plain bool.
        /// </summary>
        [Parameter] public bool ApprovalMode { get; set; } = true;

        #endregion

        #region Components
        private List<SurveyRow> _surveyRows;
        private SurveyHeaderModel _surveyHeader;
        private SurveyTemplateModel _surveyTemplate;
        private ErrorSummary _errorSummary;
        #endregion

        #region Private Variables

        /// <summary>
        /// Set only after every load has finished. Until then BuildRenderTree emits just the
        /// ErrorSummary and Block components.
        /// </summary>
        private bool _readyToRender;
        /// <summary>
        /// Set when any request in LoadHeader throws a WebServiceException, and it makes the
        /// not-found alert render.
        /// </summary>
        private bool _surveyNotFound;
        /// <summary>
        /// Copied from the loaded header, and it gates the Approve and Reject buttons together with
        /// ApprovalMode.
        /// </summary>
        private bool CanApprove { get; set; }
        private CustomerModel _customer;
        
        #endregion

        #region LifeCycle Methods

        /// <summary>
        /// Only the header, template and rows load under the spinner. The customer request comes
        /// afterwards, and the ready flag is set last so the data is all in place before it is
        /// first shown.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();
            await ExecuteWithSpinner(async () =>
            {
                await LoadHeader();
            });
            
            _customer = await Client.GetAsync(new GetCustomer());
            _readyToRender = true;
        }

        #endregion
        
        #region Private Methods

        /// <summary>
        /// Makes up to three requests in sequence: the header, then its template, then the survey
        /// rows. A WebServiceException from any of them marks the survey as not found, and anything
        /// loaded before the failure is kept.
        /// </summary>
        private async Task LoadHeader()
        {
            // Null on the first load: the summary is captured when the component first renders.
            _errorSummary?.ClearErrors();
            try
            {
                QuerySingleton<SurveyHeaderModel> headerResponse = await Client.GetAsync(new GetSurveyHeader() { Id = SurveyHeaderId });
                _surveyHeader = headerResponse.Item;
                CanApprove = _surveyHeader.CanApprove;
                // The template is requested only when the header's template id has non-blank text.
                if (!string.IsNullOrWhiteSpace(_surveyHeader.SurveyTemplateId.ToString()))
                {
                    QuerySingleton<SurveyTemplateModel> templateResponse = await Client.GetAsync(new GetSurveyTemplate() {SurveyTemplateId = _surveyHeader.SurveyTemplateId.ToString()});
                    _surveyTemplate = templateResponse.Item;
                }

                // The rows are loaded only for a non-blank id, which Guid.Parse also requires to
                // be in GUID form.
                if (!string.IsNullOrWhiteSpace(SurveyHeaderId))
                {
                    QuerySingleton<SurveyModel> response = await Client.GetAsync(new GetSurveyDetails() { SurveyHeaderId = Guid.Parse(SurveyHeaderId) });
                    _surveyRows = response.Item.Rows;
                }

                await Task.Delay(1);
            }
            catch (WebServiceException ex)
            {
                // If the header loaded before a later request failed, the page shows both the
                // not-found alert and the header card.
                _surveyNotFound = true;
            }
        }
        /// <summary>
        /// Runs as a click handler. The tuple (true, survey number) opens the modal for approval,
        /// and a cancelled modal returns without posting. The modal's Data is taken as the comment.
        /// On success the page goes to the header list, and on failure it stays and shows the
        /// errors.
        /// </summary>
        private async void ApproveSurvey()
        {
            ModalResult modalResult = await ShowModal<SurveyHeaderApprovalModal>((true, _surveyHeader.SurveyNumber), false);
            if (modalResult.Cancelled) return;

            var comment = (string)modalResult.Data;
            await ExecuteWithSpinner(async () =>
            {
                _errorSummary.ClearErrors();
                try
                {
                    await Client.PostAsync(new ApproveSurveyCommand() { Id = SurveyHeaderId, Comment = comment });
                    Navigation.NavigateTo("Survey/Headers");
                }
                catch (WebServiceException ex)
                {
                    _errorSummary.DisplayErrors(ex);
                }
            });
        }
        /// <summary>
        /// Works like ApproveSurvey, but passes false to the modal to mark a rejection and posts
        /// RejectSurveyCommand instead.
        /// </summary>
        private async void RejectSurvey()
        {
            ModalResult modalResult = await ShowModal<SurveyHeaderApprovalModal>((false, _surveyHeader.SurveyNumber), false);
            if (modalResult.Cancelled) return;

            var comment = (string)modalResult.Data;
            await ExecuteWithSpinner(async () =>
            {
                _errorSummary.ClearErrors();
                try
                {
                    await Client.PostAsync(new RejectSurveyCommand() { Id = SurveyHeaderId, Comment = comment});
                    Navigation.NavigateTo("Survey/Headers");
                }
                catch (WebServiceException ex)
                {
                    _errorSummary.DisplayErrors(ex);
                }
            });
        }
        /// <summary>
        /// Runs without the spinner. It asks the service for the header's default report id and
        /// opens the report viewer with that id and a parameter string naming the header.
        /// </summary>
        private async void PrintSurvey()
        {
            _errorSummary.ClearErrors();
            try
            {
                QuerySingleton<Guid> response = await Client.GetAsync(new GetDefaultSurveyHeaderReportId() { SurveyHeaderId = _surveyHeader.Id.AsGuid()});
                Guid reportId = response.Item;
                // For a header whose Id is X, the viewer receives the report id's text and
                // "SelectedSurveyHeaderId=X".
                await ShowModal<ReportViewerModal>((reportId.ToString(), "SelectedSurveyHeaderId=" + _surveyHeader.Id), false);
            }
            catch (WebServiceException ex)
            {
                _errorSummary.DisplayErrors(ex);
            }
        }

        #endregion

        #region Rendering

        /// <summary>
        /// ErrorSummary and Block are emitted on every render so their references are captured.
        /// LoadHeader checks for a null summary on the first load because the reference is not
        /// captured until the first render.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ErrorSummary>(0);
            builder.AddComponentReferenceCapture(1, value => _errorSummary = (ErrorSummary)value);
            builder.CloseComponent();

            builder.OpenComponent<Block>(3);
            builder.AddComponentReferenceCapture(4, value => Block = (Block)value);
            builder.CloseComponent();

            // Nothing beyond the two captured components renders until the loads finish.
            if (!_readyToRender) return;

            if (_surveyNotFound)
            {
                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", "content d-flex justify-content-center align-items-center");
                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "col-6");
                builder.OpenElement(9, "div");
                builder.AddAttribute(10, "class", "alert alert-danger");
                builder.AddAttribute(11, "role", "alert");
                builder.OpenElement(12, "p");
                builder.AddAttribute(13, "class", "text-center mb-0");
                builder.AddContent(14, T["SurveyNotFound|Survey Not Found"].Value);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            // The header card shows the survey name, its survey number and the action buttons, and
            // it renders whenever a header was loaded, even if a later request failed.
            if (_surveyHeader != null)
            {
                builder.OpenElement(15, "div");
                builder.AddAttribute(16, "class", "card mb-2");
                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "card-body");
                builder.OpenElement(19, "div");
                builder.AddAttribute(20, "class", "d-flex justify-content-between");

                builder.OpenElement(21, "div");
                builder.OpenElement(22, "h2");
                builder.AddAttribute(23, "class", "mb-0");
                builder.AddContent(24, _surveyHeader.Name);
                builder.CloseElement();
                builder.AddMarkupContent(25, " ");
                builder.OpenElement(26, "h4");
                builder.AddAttribute(27, "class", "mb-0 text-muted");
                builder.AddContent(28, _surveyHeader.SurveyNumber);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(29, " ");

                builder.OpenElement(30, "div");
                // Approve and Reject need both ApprovalMode and the header's CanApprove, while
                // Print is always offered.
                if (ApprovalMode && CanApprove)
                {
                    builder.OpenElement(31, "button");
                    builder.AddAttribute(32, "type", "button");
                    builder.AddAttribute(33, "class", "btn btn-success btn-float");
                    builder.AddAttribute(34, "style", "height:80px;width:80px;");
                    builder.AddAttribute(35, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ApproveSurvey));
                    builder.AddMarkupContent(36, "<i class=\"far fa-check mb-1\" style=\"font-size:25px\"></i> Approve ");
                    builder.CloseElement();
                    builder.AddMarkupContent(37, " ");
                    builder.OpenElement(38, "button");
                    builder.AddAttribute(39, "type", "button");
                    builder.AddAttribute(40, "class", "btn btn-danger btn-float ml-2");
                    builder.AddAttribute(41, "style", "height:80px;width:80px;");
                    builder.AddAttribute(42, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RejectSurvey));
                    builder.AddMarkupContent(43, "<i class=\"far fa-times mb-1\" style=\"font-size:25px\"></i> Reject ");
                    builder.CloseElement();
                }
                builder.OpenElement(44, "button");
                builder.AddAttribute(45, "type", "button");
                builder.AddAttribute(46, "class", "btn btn-primary btn-float ml-2");
                builder.AddAttribute(47, "style", "height:80px;width:80px;");
                builder.AddAttribute(48, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PrintSurvey));
                builder.AddMarkupContent(49, "<i class=\"far fa-print mb-1\" style=\"font-size:25px\"></i> Print ");
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            // The rows render only when the list is non-empty. Five nested cascading values wrap
            // SurveyRenderer: the factory, the approval flag, the customer, the template's survey
            // config and the header. Descendants pick each one by its type.
            if (_surveyRows != null && _surveyRows.Any())
            {
                builder.OpenComponent<CascadingValue<ReadOnlySurveyFactory>>(50);
                builder.AddAttribute(51, "Value", ReadOnlySurveyFactory);
                builder.AddAttribute(52, "ChildContent", (RenderFragment)(factoryBuilder =>
                {
                    factoryBuilder.OpenComponent<CascadingValue<bool>>(53);
                    factoryBuilder.AddAttribute(54, "Value", ApprovalMode);
                    factoryBuilder.AddAttribute(55, "ChildContent", (RenderFragment)(approvalBuilder =>
                    {
                        approvalBuilder.OpenComponent<CascadingValue<CustomerModel>>(56);
                        approvalBuilder.AddAttribute(57, "Value", _customer);
                        approvalBuilder.AddAttribute(58, "ChildContent", (RenderFragment)(customerBuilder =>
                        {
                            customerBuilder.OpenComponent<CascadingValue<TemplateSurveyConfig>>(59);
                            // Passes null when no template was loaded or it has no survey config.
                            customerBuilder.AddAttribute(60, "Value", _surveyTemplate?.TemplateConfig?.SurveyConfig);
                            customerBuilder.AddAttribute(61, "ChildContent", (RenderFragment)(configBuilder =>
                            {
                                configBuilder.OpenComponent<CascadingValue<SurveyHeaderModel>>(62);
                                configBuilder.AddAttribute(63, "Value", _surveyHeader);
                                configBuilder.AddAttribute(64, "ChildContent", (RenderFragment)(headerBuilder =>
                                {
                                    // The rows go to SurveyRenderer as a direct parameter, and
                                    // everything else comes from the cascading values above.
                                    headerBuilder.OpenComponent<SurveyRenderer>(65);
                                    headerBuilder.AddAttribute(66, "SurveyRows", _surveyRows);
                                    headerBuilder.CloseComponent();
                                }));
                                configBuilder.CloseComponent();
                            }));
                            customerBuilder.CloseComponent();
                        }));
                        approvalBuilder.CloseComponent();
                    }));
                    factoryBuilder.CloseComponent();
                }));
                builder.CloseComponent();
            }
        }

        #endregion
    }
}
