/*
 * Shows a QR image for registering an authenticator app for UserId and confirms registration once
 * a six-character code is typed. OnParametersSetAsync fetches the secret model, and the body shows
 * the image only after that model is set. Each keystroke runs VerifyCode, which posts the code
 * when its length reaches six. Success closes the modal with an Ok(true) result; service errors go
 * to the ErrorSummary captured during rendering.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Shared.Components.Administration;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Commands;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Queries;

namespace Velvobex.Portal.Blazor.Modals.Security;

[Modal("Register 2FA", ModalSize.Small)]
[StringLocalizerKey(nameof(RegisterTwoFactor))]
public class RegisterTwoFactorModal : VelvobexComponentBase
{
    private Block block;
    /// <summary>
    /// Null until the fetch in OnParametersSetAsync completes; while null the QR row is left out.
    /// </summary>
    private TwoFactorSecretModel twoFactorSecret;
    private ErrorSummary errorSummary;

    [CascadingParameter] private ModalInstance ModalInstance { get; set; }
    [Parameter] public string UserId { get; set; }

    [Inject] private IStringLocalizer<RegisterTwoFactorModal> T { get; set; }
    /// <summary>
    /// Starts empty so the input binds to a non-null value before the first keystroke.
    /// </summary>
    private string twoFactorCode = string.Empty;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        RenderFragment header = headerBuilder =>
        {
            headerBuilder.OpenElement(2, "div");
            headerBuilder.AddAttribute(3, "class", "modal-header header-elements-inline");
            headerBuilder.OpenElement(4, "h5");
            headerBuilder.AddAttribute(5, "class", "modal-title");
            headerBuilder.AddContent(6, T["Register2FA|Register 2FA"].Value);
            headerBuilder.CloseElement();
            headerBuilder.CloseElement();
        };

        RenderFragment<EditContext> formContent = context => formBuilder =>
        {
            // Names the edited field for InputText; the field is this component's own
            // twoFactorCode, matching the EditForm Model of this.
            Expression<Func<string>> codeExpression = () => twoFactorCode;

            formBuilder.OpenElement(27, "div");
            formBuilder.OpenElement(28, "label");
            formBuilder.AddContent(29, T["Enter2FA|Enter code from your mobile authenticator app:"].Value);
            formBuilder.CloseElement();
            formBuilder.OpenComponent<InputText>(30);
            formBuilder.AddAttribute(31, "class", "form-control");
            // Caps input at 6 characters, the exact length VerifyCode waits for.
            formBuilder.AddAttribute(32, "maxLength", "6");
            // oninput fires on every keystroke, while ValueChanged only updates twoFactorCode on
            // change, so verification does not wait for the field to lose focus.
            formBuilder.AddAttribute(33, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, VerifyCode));
            formBuilder.AddAttribute(34, "Value", twoFactorCode);
            formBuilder.AddAttribute(35, "ValueChanged", EventCallback.Factory.Create<string>(this, value => twoFactorCode = value));
            formBuilder.AddAttribute(36, "ValueExpression", codeExpression);
            formBuilder.CloseComponent();
            formBuilder.CloseElement();
        };

        RenderFragment body = bodyBuilder =>
        {
            bodyBuilder.OpenComponent<ErrorSummary>(8);
            bodyBuilder.AddComponentReferenceCapture(9, value => errorSummary = (ErrorSummary)value);
            bodyBuilder.CloseComponent();

            bodyBuilder.OpenComponent<Block>(11);
            bodyBuilder.AddComponentReferenceCapture(12, value => block = (Block)value);
            bodyBuilder.CloseComponent();

            if (twoFactorSecret != null)
            {
                bodyBuilder.OpenElement(13, "div");
                bodyBuilder.AddAttribute(14, "class", "row mb-2");
                bodyBuilder.OpenElement(15, "div");
                bodyBuilder.AddAttribute(16, "class", "col-md-12 text-center");
                bodyBuilder.OpenElement(17, "img");
                bodyBuilder.AddAttribute(18, "src", twoFactorSecret.QrSecret);
                bodyBuilder.AddAttribute(19, "height", "250");
                bodyBuilder.AddAttribute(20, "width", "250");
                bodyBuilder.AddAttribute(21, "alt");
                bodyBuilder.CloseElement();
                bodyBuilder.CloseElement();
                bodyBuilder.CloseElement();
            }

            bodyBuilder.OpenElement(22, "div");
            bodyBuilder.AddAttribute(23, "class", "row justify-content-center");
            bodyBuilder.OpenComponent<EditForm>(24);
            // No validator is added, so the EditForm only supplies the EditContext that InputText
            // requires.
            bodyBuilder.AddAttribute(25, "Model", this);
            bodyBuilder.AddAttribute(26, "ChildContent", formContent);
            bodyBuilder.CloseComponent();
            bodyBuilder.CloseElement();
        };

        // Empty footer: submission is triggered from VerifyCode, not by a button.
        RenderFragment footer = footerBuilder => { };

        builder.OpenComponent<ModalComponent>(0);
        builder.AddAttribute(1, "Header", header);
        builder.AddAttribute(7, "Body", body);
        builder.AddAttribute(37, "Footer", footer);
        builder.CloseComponent();
    }

    /// <summary>
    /// Runs on every parameter update, not only the first, so a new UserId fetches fresh
    /// registration details.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();

        await ExecuteWithSpinner(async () => 
        {
            var reg = await Client.GetAsync<TwoFactorSecretModel>(new GetTwoFactorRegistrationDetails { UserId = UserId });
            twoFactorSecret = reg;
        });        
    }

    /// <summary>
    /// Example: typing "12345" stores the text but posts nothing; the sixth digit makes the length
    /// 6 and sends RegisterTwoFactor.
    /// </summary>
    private async Task VerifyCode(ChangeEventArgs e)
    {
        // Clearing first removes an earlier wrong-code error as soon as the field is edited.
        errorSummary.ClearErrors();
        twoFactorCode = e.Value.ToString();

        if (twoFactorCode.Length == 6)
        {
            await ExecuteWithSpinner(async () => 
            {
                try
                {
                    await Client.PostAsync(new RegisterTwoFactor { Code = twoFactorCode, UserId = UserId });
                    NotificationService.ShowNotification(Shared.Components.Notification.Interfaces.NotificationType.Success, T["TwoFactorAuthRegistration|Code verified successfully! Registration complete."], 2500);
                    await ModalInstance.CloseAsync(Shared.Components.Modal.Services.ModalResult.Ok(true));
                }
                catch (ServiceStack.WebServiceException ex)
                {
                    // A rejected code is shown in the summary and the modal stays open for another
                    // attempt; other exception types are not caught here.
                    errorSummary.DisplayErrors(ex);
                }
            });
        }
    }
}
