/*
 * Code-behind for an administration modal that edits survey approval and rejection message
 * templates. Each time parameters are set, it fetches the approval templates, and LoadRejection
 * fetches the rejection set through the same query with ForApproval false. OnSave posts the
 * approval model, then the rejection model if one was loaded, then closes the modal. A
 * WebServiceException during saving is passed to the validator for display.
 */
using System.Threading.Tasks;
using Microsoft.Extensions.Localization;
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Shared.Components.Administration;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Command;
using Velvobex.Portal.ServiceModel.Domain.Survey.Commands;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;
using Velvobex.Portal.ServiceModel.Domain.Survey.Queries;
using ServiceStack;

namespace Velvobex.Portal.Blazor.Modals.Administration.Surveys;

[AdministrationModal("Survey Approval Templates", "Surveys", "envelope", roles: new[] { "GodMode", "KingMode", "Administrator", "Survey Designer" }, HasSaveButton = true)]
public partial class SurveyApprovalTemplatesModal : AdministrationComponent
{
    public SurveyApprovalTemplatesModel ApprovalTemplates { get; set; }
    public SurveyApprovalTemplatesModel RejectionTemplates { get; set; }
 

    // A null response or a null Item leaves the previous ApprovalTemplates value in place instead
    // of clearing it.
    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();

        var ApprovalTemplatesResponse = await Client.GetAsync(new GetSurveyApprovalTemplates()
        {
            ForApproval = true
        });

        if (ApprovalTemplatesResponse?.Item != null)
        {
            ApprovalTemplates = ApprovalTemplatesResponse.Item;
        }
    }

    // Until this runs successfully, RejectionTemplates stays null and OnSave does not post it.
    private async Task LoadRejection()
    {
        var RejectionTemplatesResponse = await Client.GetAsync(new GetSurveyApprovalTemplates()
        {
            ForApproval = false
        });
        if (RejectionTemplatesResponse?.Item != null)
        {
            RejectionTemplates = RejectionTemplatesResponse.Item;
        }
    }

    public override async Task OnSave()
    {
        // Removes errors left by an earlier failed save so only this attempt's errors are shown.
        WebServiceValidator.ClearErrors();

        try
        {

            await ExecuteWithSpinner(async () =>
            {
                await Client.PostAsync(new UpdateSurveyApprovalTemplates()
                {
                    Model = ApprovalTemplates
                });

                // This guard stops a null rejection model from being sent when the rejection
                // templates were never loaded.
                if (RejectionTemplates != null)
                {
                    await Client.PostAsync(new UpdateSurveyApprovalTemplates()
                    {
                        Model = RejectionTemplates
                    });
                }

            });
            // If a WebServiceException escapes the posts, this close is skipped and the catch
            // below shows the errors.
            await AdministrationModal.Close();
        }
        catch (WebServiceException Exception)
        {
            WebServiceValidator.DisplayErrors(Exception);
        }
    }
}
