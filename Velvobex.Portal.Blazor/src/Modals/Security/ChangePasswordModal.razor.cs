/*
 * Renders a modal where the user sets a new password, either as a plain change or, when an
 * ActivationId is supplied, as a reset, and posts the values to the service. BuildRenderTree
 * builds header, body and footer fragments by hand and passes them to ModalComponent. The body
 * wraps an EditForm bound to one shared ChangePasswordRequest that both password inputs write
 * into. The footer button calls HandlePasswordResetValidSubmit, which copies ActivationId into
 * that request, posts it, sometimes refreshes authentication state, then notifies and closes.
 * Service errors go to the WebServiceValidator captured during rendering, and the modal stays open
 * for another try.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Shared.Components.Administration;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Notification.Interfaces;
using Velvobex.Portal.Blazor.Shared.Extensions;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Commands;

namespace Velvobex.Portal.Blazor.Modals.Security;

[Modal("Change Password", ModalSize.Default)]
public class ChangePasswordModal: VelvobexComponentBase
{
    /// <summary>
    /// Supplied by the surrounding modal host; the submit handler closes the modal through it after
    /// a successful post.
    /// </summary>
    [CascadingParameter] private ModalInstance ModalInstance { get; set; }
    /// <summary>
    /// Null or whitespace selects the change-password title; the value is also copied into the
    /// request when submitting.
    /// </summary>
    [Parameter] public string ActivationId { get; set; }
    [Parameter] public bool PasswordExpired { get; set; }
    
    /// <summary>
    /// Single request object shared by the EditForm model, both input bindings and the post, so
    /// typed values survive re-renders.
    /// </summary>
    private readonly ChangePasswordRequest _changePasswordRequest = new();
    
    private Block _block;
    /// <summary>
    /// Assigned by the reference capture during rendering, so it is null until the form content has
    /// rendered once; the submit handler uses it unchecked.
    /// </summary>
    private WebServiceValidator _passwordResetWebServiceValidator;

    /// <summary>
    /// Sequence numbers are unique across all fragments (outer 0, 1, 7, 62; header 2–6; EditForm
    /// 8–11; form content 12–54; footer 55–61) and must stay fixed literals so Blazor's diffing can
    /// match elements between renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        RenderFragment header = headerBuilder =>
        {
            headerBuilder.OpenElement(2, "div");
            headerBuilder.AddAttribute(3, "class", "modal-header header-elements-inline");
            headerBuilder.OpenElement(4, "h5");
            headerBuilder.AddAttribute(5, "class", "modal-title");
            // Example: an ActivationId of null, empty or spaces gives the change title; "abc"
            // gives the reset title.
            headerBuilder.AddContent(6, string.IsNullOrWhiteSpace(ActivationId)
                ? T["ChangePasswordTitle|Change Password"].Value
                : T["PasswordResetTitle|Password Reset"].Value);
            headerBuilder.CloseElement();
            headerBuilder.CloseElement();
        };

        RenderFragment<EditContext> formContent = context => formBuilder =>
        {
            // InputText needs these expressions to identify the model field it edits, so
            // validation messages attach to the right property.
            Expression<Func<string>> passwordExpression = () => _changePasswordRequest.Password;
            Expression<Func<string>> confirmPasswordExpression = () => _changePasswordRequest.ConfirmPassword;

            formBuilder.OpenElement(12, "div");
            formBuilder.AddAttribute(13, "class", "modal-content");

            formBuilder.OpenComponent<Block>(14);
            formBuilder.AddAttribute(15, "ShowOnLoad", false);
            formBuilder.AddComponentReferenceCapture(16, value => _block = (Block)value);
            formBuilder.CloseComponent();

            formBuilder.OpenElement(17, "div");
            formBuilder.AddAttribute(18, "class", "modal-body");

            formBuilder.OpenElement(19, "div");
            formBuilder.AddAttribute(20, "class", "text-center mb-3");
            formBuilder.AddMarkupContent(21, "<i class=\"fas fa-key fa-2x text-primary-300 border-primary-300 border-3 rounded-round p-3 mb-3 mt-1\"></i>\r\n<h5 class=\"mb-0\"></h5>");
            if (PasswordExpired)
            {
                formBuilder.AddMarkupContent(22, "<br>");
                formBuilder.OpenElement(23, "p");
                formBuilder.AddContent(24, T["PasswordExpiryNotice|Your password has expired and requires changing"].Value);
                formBuilder.CloseElement();
            }
            formBuilder.CloseElement();

            formBuilder.OpenComponent<WebServiceValidator>(25);
            formBuilder.AddComponentReferenceCapture(26, value => _passwordResetWebServiceValidator = (WebServiceValidator)value);
            formBuilder.CloseComponent();

            formBuilder.OpenComponent<ValidationSummary>(27);
            formBuilder.CloseComponent();

            formBuilder.OpenElement(28, "div");
            formBuilder.AddAttribute(29, "class", "row");
            formBuilder.OpenElement(30, "div");
            formBuilder.AddAttribute(31, "class", "col-12");

            formBuilder.OpenElement(32, "div");
            formBuilder.AddAttribute(33, "class", "form-group form-group-feedback form-group-feedback-left");
            formBuilder.OpenComponent<InputText>(34);
            formBuilder.AddAttribute(35, "type", "password");
            formBuilder.AddAttribute(36, "class", "form-control");
            formBuilder.AddAttribute(37, "placeholder", T["Password|Password"].Value);
            formBuilder.AddAttribute(38, "autofocus", true);
            formBuilder.AddAttribute(39, "autocomplete", "off");
            // Value, ValueChanged and ValueExpression together form the two-way binding that
            // @bind-Value would otherwise generate.
            formBuilder.AddAttribute(40, "Value", _changePasswordRequest.Password);
            formBuilder.AddAttribute(41, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _changePasswordRequest.Password = value));
            formBuilder.AddAttribute(42, "ValueExpression", passwordExpression);
            formBuilder.CloseComponent();
            formBuilder.AddMarkupContent(43, "<div class=\"form-control-feedback form-control-feedback-lg\"><i class=\"far fa-key\"></i></div>");
            formBuilder.CloseElement();

            formBuilder.OpenElement(44, "div");
            formBuilder.AddAttribute(45, "class", "form-group form-group-feedback form-group-feedback-left");
            formBuilder.OpenComponent<InputText>(46);
            formBuilder.AddAttribute(47, "type", "password");
            formBuilder.AddAttribute(48, "class", "form-control");
            formBuilder.AddAttribute(49, "placeholder", T["ConfirmPassword|Confirm Password"].Value);
            formBuilder.AddAttribute(50, "autocomplete", "off");
            formBuilder.AddAttribute(51, "Value", _changePasswordRequest.ConfirmPassword);
            formBuilder.AddAttribute(52, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _changePasswordRequest.ConfirmPassword = value));
            formBuilder.AddAttribute(53, "ValueExpression", confirmPasswordExpression);
            formBuilder.CloseComponent();
            formBuilder.AddMarkupContent(54, "<div class=\"form-control-feedback form-control-feedback-lg\"><i class=\"far fa-key\"></i></div>");
            formBuilder.CloseElement();

            formBuilder.CloseElement();
            formBuilder.CloseElement();
            formBuilder.CloseElement();
            formBuilder.CloseElement();
        };

        RenderFragment body = bodyBuilder =>
        {
            bodyBuilder.OpenComponent<EditForm>(8);
            bodyBuilder.AddAttribute(9, "Model", _changePasswordRequest);
            bodyBuilder.AddAttribute(10, "class", "modal-body");
            bodyBuilder.AddAttribute(11, "ChildContent", formContent);
            bodyBuilder.CloseComponent();
        };

        RenderFragment footer = footerBuilder =>
        {
            footerBuilder.OpenElement(55, "div");
            footerBuilder.AddAttribute(56, "class", "modal-footer pt-0");
            footerBuilder.OpenElement(57, "button");
            footerBuilder.AddAttribute(58, "type", "submit");
            footerBuilder.AddAttribute(59, "class", "btn btn-success");
            // Clicking invokes the handler directly through this callback rather than through an
            // EditForm submit event.
            footerBuilder.AddAttribute(60, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandlePasswordResetValidSubmit));
            footerBuilder.AddContent(61, T["ChangePassword|Change Password"].Value);
            footerBuilder.CloseElement();
            footerBuilder.CloseElement();
        };

        builder.OpenComponent<ModalComponent>(0);
        builder.AddAttribute(1, "Header", header);
        builder.AddAttribute(7, "Body", body);
        builder.AddAttribute(62, "Footer", footer);
        builder.CloseComponent();
    }

    /// <summary>
    /// Errors from a previous attempt are cleared first so only this response's errors show.
    /// </summary>
    private async Task HandlePasswordResetValidSubmit()
    {
        _passwordResetWebServiceValidator.ClearErrors();

        try
        {
            // Copied at submit time, so the current parameter value is what gets posted.
            _changePasswordRequest.ActivationId = ActivationId;
            await Client.PostAsync(_changePasswordRequest);

            // The test is for null only: an empty ActivationId shows the change title, yet skips
            // this refresh when the user is authenticated.
            if (ActivationId == null || !IsAuthenticated)
            {
                // The cast assumes the registered provider is a HostAuthenticationStateProvider;
                // any other type throws InvalidCastException, which the catch below does not
                // handle.
                var authenticationState = (HostAuthenticationStateProvider)AuthenticationStateProvider;
                await authenticationState.Reset(render: false);
                await authenticationState.GetAuthenticationStateAsync();
            }

            // Reached only when the post and any authentication refresh complete without throwing.
            NotificationService.ShowNotification(NotificationType.Success, T["PasswordResetCompleteMessage|Your password reset has been completed. Please use the new password to login."], 5000);
            await ModalInstance.CloseAsync();
        }
        catch (ServiceStack.WebServiceException ex)
        {
            // Only WebServiceException is caught: its errors appear in the validator and the modal
            // stays open; other exceptions propagate.
            _passwordResetWebServiceValidator.DisplayErrors(ex);
        }
    }
}
