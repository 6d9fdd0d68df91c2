/*
 * Handles an account activation link. It looks up the link by the id from the route, then either
 * activates the account at once or asks for a new password, and finally reloads the app at its
 * root. An unknown link only shows an error dialog and leaves the browser on this page.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Velvobex.Portal.Blazor.Modals.Security;
using Velvobex.Portal.Blazor.Shared;
using Velvobex.Portal.Blazor.Shared.Components.Modals;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Commands;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Queries;

namespace Velvobex.Portal.Blazor.Pages
{
    [Route("/Account/Activate/{ActivationId}")]
    public class Activate : VelvobexComponentBase
    {
        [CascadingParameter]
        public ModalLogin ModalLogin { get; set; }
        [Parameter]
        public string ActivationId { get; set; }

        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();
            // The lookup runs only while the base class's isFirstRender flag is set and the id is
            // not blank, so later parameter updates do nothing here.
            if (isFirstRender && !string.IsNullOrWhiteSpace(ActivationId))
            {
                var activationLink = await Client.GetAsync<ActivationLinkModel>(new GetActivationLink
                {
                    ActivationId = ActivationId
                });
                if (activationLink == null)
                {
                    string label = T["ActivationErrorLabel|Activation Error"];
                    // The error dialog is not awaited and the method returns, so no activation
                    // call and no navigation follow.
                    Modal.Show<ConfirmModal>(label, new { Title = label, Message = T["InvalidActivationLinkMessage|Activation Link is not valid. It may be already used or expired."].Value });
                    return;
                }
                // Only a password-reset link without SkipPasswordSet goes to the password dialog.
                // For example, IsPasswordReset false activates directly whatever SkipPasswordSet
                // holds.
                if (activationLink.SkipPasswordSet || !activationLink.IsPasswordReset)
                {
                    await ExecuteWithSpinner(async () =>
                    {
                        await Client.PostAsync(new ActivateUser
                        {
                            Id = ActivationId
                        });
                        string label = T["ActivationSuccessLabel|Account Activated"];
                        // Awaiting the dialog's Result holds the reload until the user closes the
                        // dialog, so the message is seen before the page is replaced.
                        await Modal.Show<ConfirmModal>(label, new { Title = label, Message = T["ActivationSuccessMessage|You account has been activated."].Value }).Result;
                        Navigation.NavigateTo(string.Empty, true);
                    });
                }
                else
                {
                    // Passes the activation id on to the password dialog, and navigates once the
                    // awaited ShowModal call returns.
                    await ShowModal<ChangePasswordModal>(new { ActivationId = ActivationId });
                    Navigation.NavigateTo(string.Empty, true);
                }
            }

        }
    }
}
