/*
 * Loads a survey header, the current customer, the survey's editable rows and its template when
 * parameters change, then lets the user approve or reject the survey. Loading sets readyToRender
 * only after every request has succeeded, so a service error leaves it unset and shows the errors
 * instead. Approve and reject each post a command keyed by SurveyHeaderId, then return to the
 * headers list on success.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Velvobex.Portal.Blazor.Shared;
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Shared.Domain.Surveys.Factories;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Domain.Customer.Commands;
using Velvobex.Portal.ServiceModel.Domain.Customer.Models;
using Velvobex.Portal.ServiceModel.Domain.Customer.Queries;
using Velvobex.Portal.ServiceModel.Domain.Survey.Commands;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;
using Velvobex.Portal.ServiceModel.Domain.Survey.Queries;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;

namespace Velvobex.Portal.Blazor.Shared.Domain.Surveys.Components;

public partial class SurveyEditor : VelvobexComponentBase
{
    /// <summary>
    /// Used as the key for every request here; when it is non-blank it must also parse as a Guid
    /// for the details query.
    /// </summary>
    [Parameter] public string SurveyHeaderId  { get; set; }
    [Parameter] public List<SurveyRow> SurveyRows { get; set; }
    [Parameter] public bool ApprovalMode { get; set; } = true;

    [Inject] private EditorSurveyFactory EditorSurveyFactory { get; set; }
    
    private SurveyHeaderModel surveyHeader;
    private ErrorSummary errorSummary;
    private bool readyToRender;
    private CustomerModel _customer;
    private SurveyTemplateModel _surveyTemplate;
    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
        System.Console.WriteLine(EditorSurveyFactory.GetHashCode());
        // Null on the first load: the summary is captured when the component first renders.
        errorSummary?.ClearErrors();
        try
        {
            // The header is fetched before the blank check below, so this request is sent even
            // when SurveyHeaderId is empty.
            var response = await Client.GetAsync<QuerySingleton<SurveyHeaderModel>>(new GetSurveyHeader {Id = SurveyHeaderId});
            surveyHeader = response.Item;

            _customer = await Client.GetAsync<CustomerModel>(new GetCustomer());
            
            if (!string.IsNullOrWhiteSpace(SurveyHeaderId))
            {
                var surveyResponse = await Client.GetAsync<QuerySingleton<SurveyModel>>(new GetSurveyDetails
                {
                    SurveyHeaderId = System.Guid.Parse(SurveyHeaderId),
                    Editing = true
                });

                // Replaces whatever rows the parent passed in with the rows loaded for editing.
                SurveyRows = surveyResponse.Item.Rows;
            }

            if (!string.IsNullOrWhiteSpace(surveyHeader.SurveyTemplateId.ToString()))
            {
                var templateRequest = await Client.GetAsync<QuerySingleton<SurveyTemplateModel>>(new GetSurveyTemplate
                {
                    SurveyTemplateId = surveyHeader.SurveyTemplateId.ToString()
                });
                
                _surveyTemplate = templateRequest.Item;
            }
            
            // Set only after all the requests above have finished, and never reset to false in
            // this method.
            readyToRender = true;
           
        }
        catch (ServiceStack.WebServiceException e)
        {
            errorSummary.DisplayErrors(e);
        }
    }
    /// <summary>
    /// Runs under the spinner and navigates only after the post succeeds; a service error keeps the
    /// user on the page with the errors shown.
    /// </summary>
    private async void ApproveSurvey()
    {
        await this.ExecuteWithSpinner(async () =>
        {
            errorSummary.ClearErrors();
            try
            {
                await Client.PostAsync(new ApproveSurveyCommand()
                {
                    Id = SurveyHeaderId
                });
                
                // Passes forceLoad false and replace false, so the router navigates within the app
                // and adds a history entry.
                Navigation.NavigateTo($"Survey/Headers",false, false);

            }
            catch (ServiceStack.WebServiceException e)
            {
                errorSummary.DisplayErrors(e);
            }
        });
    }
    /// <summary>
    /// Follows the same flow as ApproveSurvey but posts RejectSurveyCommand.
    /// </summary>
    private async void RejectSurvey()
    {
        await this.ExecuteWithSpinner(async () =>
        {
            errorSummary.ClearErrors();
            try
            {
                await Client.PostAsync(new RejectSurveyCommand()
                {
                    Id = SurveyHeaderId
                });
                
                Navigation.NavigateTo($"Survey/Headers",false, false);

            }
            catch (ServiceStack.WebServiceException e)
            {
                errorSummary.DisplayErrors(e);
            }
        });
    }
}
