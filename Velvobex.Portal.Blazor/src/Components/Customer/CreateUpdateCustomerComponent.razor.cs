/*
 * Renders a form for creating or editing a customer inside a Bootstrap card, and posts a single
 * CreateUpdateCustomerRequest to the web service. OnInitializedAsync builds the request with a
 * fresh id and, unless the parent passes one, an EditContext over it. On the first pass in edit
 * mode, OnParametersSetAsync fills the request from the customer admin settings and switches it to
 * update. BuildRenderTree draws the card and an EditForm whose content comes from
 * BuildFormContent, where the RenderTextField, RenderCheckBox and RenderLegend helpers bind each
 * control straight to a request property. A valid submit runs HandleValidSubmit, which posts the
 * request and sends service errors to the WebServiceValidator captured during rendering.
 */
using System.Globalization;
using System.Linq.Expressions;
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Shared.Components.Notification.Interfaces;
using Velvobex.Portal.Blazor.Shared.Extensions;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Commands;
using Velvobex.Portal.ServiceModel.Domain.Customer.Models;
using Velvobex.Portal.ServiceModel.Domain.Customer.Queries;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using ServiceStack;

namespace Velvobex.Portal.Blazor.Components.Customer
{    
    /// <summary>
    /// The markup is built in code rather than in a template, so every element carries a hard-coded
    /// sequence number that must stay the same from one render to the next.
    /// </summary>
    public class CreateUpdateCustomerComponent : VelvobexComponentBase
    {                        
        /// <summary>
        /// Chooses between create and update: it switches the header text, whether a success
        /// notification is shown, whether the create-only sections render, and whether
        /// OnParametersSetAsync loads existing settings.
        /// </summary>
        [Parameter]
        public bool IsEditing { get; set; }

        [Inject]
        private IStringLocalizer<CreateUpdateCustomerComponent> T { get; set;  }

        [Inject]
        private  INotificationService NotificationService { get; set; }

        [Inject]
        private ClientInjectionService SpinnerService { get; set; }

        /// <summary>
        /// Assigned by a component reference capture in BuildFormContent, so it stays null until
        /// the form has rendered once; HandleValidSubmit is only reached through the form's
        /// OnValidSubmit, by which point it has been set.
        /// </summary>
        private WebServiceValidator _webServiceValidator;

        /// <summary>
        /// True when the user is in neither of the two roles checked in OnParametersSetAsync;
        /// combined with IsEditing it decides whether the name and host name inputs are disabled.
        /// </summary>
        private bool canEdit;

        [Inject]
        private Velvobex.Portal.ServiceModel.Infrastructure.JsonHttpClient Client { get; set;  }

        /// <summary>
        /// Appended after "col " on the inner wrapper div, so the default takes a smaller share of
        /// the row as the screen gets wider.
        /// </summary>
        [Parameter]
        public string WrapperCssClass { get; set; } = "col-sm-10 col-md-8 col-lg-6";

        /// <summary>
        /// The one model that every input binds to and that HandleValidSubmit posts;
        /// OnInitializedAsync replaces it, so this first instance only exists until initialization.
        /// </summary>
        private Velvobex.Portal.ServiceModel.Domain.Authentication.Commands.CreateUpdateCustomerRequest _request = new CreateUpdateCustomerRequest();

        /// <summary>
        /// Only CustomerId is read, and only in edit mode, to give the request its id.
        /// </summary>
        [Parameter]
        public CustomerModel Customer { get; set; }

        /// <summary>
        /// Bounds for the trial expiry date input; in edit mode OnParametersSetAsync sets them to
        /// the current time and DateTime.MaxValue.
        /// </summary>
        DateTime? _minDate = new(), _maxDate = new();

        [Inject]
        private IJSRuntime JSRuntime { get; set; }     

        [Inject]
        private NavigationManager NavigationManager { get; set; }

        /// <summary>
        /// Optional form context from the parent; when absent, OnInitializedAsync creates one over
        /// _request so validation runs against the request's data annotations.
        /// </summary>
        [Parameter]
        public EditContext EditContext { get; set; }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            // A new GUID string gives a create request its id up front; edit mode later overwrites
            // it with the customer's id.
            _request = new CreateUpdateCustomerRequest
            {
                Id = Guid.NewGuid().ToString(),
                CreateContentNavigation = true
            };

            // Only created when the parent supplied none, so a context passed in by the parent
            // keeps its own model.
            if(EditContext == null)
            {
                EditContext = new EditContext(_request);
            }

        }

        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();

            // Worked case: a user in neither role gets canEdit true, so with IsEditing true the
            // name and host name inputs render disabled; a user in either role gets false and can
            // change them.
            canEdit = !AuthenticationState.User.IsInRole("GodMode") && !AuthenticationState.User.IsInRole("KingMode");

            // Guards the load so the settings are fetched once rather than on every parameter
            // change, which would overwrite what the user has already typed.
            if (isFirstRender)
            {
                if (IsEditing && Customer != null)
                {
                    // Fetches the customer admin settings from the service; a failure here is not
                    // caught and propagates out of the lifecycle method.
                    var customersAdmin = await Client.GetAsync<CustomerAdminModel>(new GetCustomerAdminSettings());

                    // PopulateWith copies matching property values from the settings onto the
                    // request, so the assignments below must come after it or the copied values
                    // would replace them.
                    _request.PopulateWith(customersAdmin);

                    _request.Id = Customer.CustomerId;
                    // Update mode starts the trial expiry at the current local time and flags the
                    // request as not new.
                    _request.TrialExpiry = DateTime.Now;
                    _request.IsNew = false;

                    _minDate = DateTime.Now;
                    _maxDate = DateTime.MaxValue;


                }
                else
                {
                    // Create mode keeps the generated id and marks the request as new.
                    _request.IsNew = true;
                }
            }
        }

        /// <summary>
        /// Here we validate the server response not the submission itself.
        /// </summary>

        public async Task<bool> HandleValidSubmit()
        {
            // Earlier server errors are cleared first, so only errors from this attempt stay
            // visible.
            _webServiceValidator.ClearErrors();

            // Stays false unless the post completes; it is set inside the delegate and returned
            // after ExecuteWithSpinner is awaited.
            var result = false;

            await this.ExecuteWithSpinner(async () =>
            {
                try
                {
                    // Both branches post the same request; only the create branch shows a success
                    // notification naming the customer, with 2500 passed as its duration argument.
                    if (!IsEditing)
                    {
                        await Client.PostAsync(_request);

                        NotificationService.ShowNotification(NotificationType.Success,
                                T[$"CustomerCreatedAlert|Customer {_request.Name} created"],
                                2500);
                    }
                    else
                    {
                        await Client.PostAsync(_request);
                    }

                    // Re-renders after a successful post so that any state the post changed is
                    // shown.
                    StateHasChanged();
                    result = true;
                }
                catch (WebServiceException e)
                {
                    // Only WebServiceException is handled: its errors go to the form through the
                    // validator and the method returns false, while any other exception is not
                    // caught here.
                    _webServiceValidator.DisplayErrors(e);
                    result = false;
                }
            });

            return result;
        }

        /// <summary>
        /// Stores the picked date as the trial expiry, or null when the value is cleared.
        /// </summary>
        private void DateChanged(DateTime? dateTime)
        {
            _request.TrialExpiry = dateTime;
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Fixed sequence numbers let the renderer's diff match elements between renders, so a
            // newly inserted element needs its own new number rather than shifting the existing
            // ones.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row justify-content-md-center");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col " + WrapperCssClass);

            if (_request is not null)
            {
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "card");

                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "card-header bg-primary");
                builder.OpenElement(8, "h4");
                builder.AddAttribute(9, "class", "mb-0");
                // The localizer key carries the mode: IsEditing true gives
                // "CustomerEditHeader|Edit Customer" and false gives "CustomerCreateHeader|Create
                // Customer".
                builder.AddContent(10, T[$"Customer{(IsEditing ? "Edit" : "Create")}Header|{(IsEditing ? "Edit" : "Create")} Customer"]);
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(11, "div");
                builder.AddAttribute(12, "class", "card-body");

                builder.OpenComponent<Block>(13);
                builder.AddAttribute(14, "ShowOnLoad", false);
                // Stores the rendered Block instance in the inherited Block property.
                builder.AddComponentReferenceCapture(15, value => Block = (Velvobex.Portal.Blazor.Shared.Components.Block)value);
                builder.CloseComponent();

                builder.OpenComponent<EditForm>(16);
                builder.AddAttribute(17, "EditContext", EditContext);
                // The handler takes no arguments, so the EditContext that OnValidSubmit passes is
                // dropped; the form raises this event only after its validators pass.
                builder.AddAttribute(18, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, new Func<Task>(HandleValidSubmit)));
                // Every render draws the same BuildFormContent fragment and ignores the context
                // argument, because the fields bind to _request directly.
                builder.AddAttribute(19, "ChildContent", (RenderFragment<EditContext>)(context => BuildFormContent));
                builder.CloseComponent();

                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        private void BuildFormContent(RenderTreeBuilder builder)
        {
            // Runs the request's data annotation rules on the EditContext; it must sit inside the
            // EditForm to receive the cascaded context.
            builder.OpenComponent<DataAnnotationsValidator>(0);
            builder.CloseComponent();

            builder.OpenComponent<WebServiceValidator>(1);
            // The captured instance is the one HandleValidSubmit clears and then fills with server
            // errors.
            builder.AddComponentReferenceCapture(2, value => _webServiceValidator = (WebServiceValidator)value);
            builder.CloseComponent();

            // Lists every validation message held by the form's EditContext in one place above the
            // fields.
            builder.OpenComponent<ValidationSummary>(3);
            builder.CloseComponent();

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "row");
            // Passing IsEditing && canEdit as disabled locks the name in edit mode for users in
            // neither role; fields given null get no disabled attribute at all.
            RenderTextField<InputText>(builder, 6, "col-md-8", "NameLabel|Name", "text", false, IsEditing && canEdit,
                _request.Name, value => _request.Name = value, () => _request.Name);
            RenderTextField<InputText>(builder, 7, "col-md-3", "TelephoneLabel|Telephone", "tel", false, null,
                _request.Telephone, value => _request.Telephone = value, () => _request.Telephone);
            builder.CloseElement();

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "row");
            RenderTextField<InputText>(builder, 10, "col-md-6", "DomainNameLabel|Host Name", "text", false, IsEditing && canEdit,
                _request.DomainName, value => _request.DomainName = value, () => _request.DomainName);
            builder.CloseElement();

            RenderLegend(builder, 11, "LocationLabel|Location");

            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "row");
            // A null input type leaves the type attribute off, and passing true for required adds
            // the HTML required attribute, so the browser itself also refuses an empty first
            // address line.
            RenderTextField<InputText>(builder, 14, "col-md-4", "Address1Label|Address 1", null, true, null,
                _request.Address1, value => _request.Address1 = value, () => _request.Address1);
            RenderTextField<InputText>(builder, 15, "col-md-4", "Address2Label|Address 2", "text", false, null,
                _request.Address2, value => _request.Address2 = value, () => _request.Address2);
            RenderTextField<InputText>(builder, 16, "col-md-4", "Address3Label|Address 3", "text", false, null,
                _request.Address3, value => _request.Address3 = value, () => _request.Address3);
            builder.CloseElement();

            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "row");
            RenderTextField<InputText>(builder, 19, "col-md-3", "TownLabel|Town", "text", false, null,
                _request.Town, value => _request.Town = value, () => _request.Town);
            RenderTextField<InputText>(builder, 20, "col-md-3", "CountyLabel|County", "text", true, null,
                _request.County, value => _request.County = value, () => _request.County);
            RenderTextField<InputText>(builder, 21, "col-md-3", "PostcodeLabel|Postcode", "text", true, null,
                _request.PostCode, value => _request.PostCode = value, () => _request.PostCode);
            RenderTextField<InputText>(builder, 22, "col-md-3", "CountryLabel|Country", "text", true, null,
                _request.Country, value => _request.Country = value, () => _request.Country);
            builder.CloseElement();

            // Every section from here down to the submit button renders only when creating; in
            // edit mode the form ends after the location fields.
            if (!IsEditing)
            {
                RenderLegend(builder, 23, "TrialLabel|Trial");

                builder.OpenElement(24, "div");
                builder.AddAttribute(25, "class", "row");
                RenderCheckBox(builder, 26, "col-md-6", "intrialCheckBox", "TrialLabel|Trial",
                    _request.InTrial, value => _request.InTrial = value, () => _request.InTrial);

                builder.OpenElement(27, "div");
                builder.AddAttribute(28, "class", "col-md-6");
                builder.OpenElement(29, "div");
                builder.AddAttribute(30, "class", "form-group");
                builder.OpenElement(31, "label");
                builder.AddContent(32, T["TrialExpiryLabel|Trial Expiry"]);
                builder.AddContent(33, ":");
                builder.CloseElement();
                builder.OpenElement(34, "input");
                builder.AddAttribute(35, "class", "form-control");
                builder.AddAttribute(36, "type", "date");
                builder.AddAttribute(37, "id", "start");
                builder.AddAttribute(38, "name", "trip-start");
                builder.AddAttribute(39, "min", _minDate);
                builder.AddAttribute(40, "max", _maxDate);
                // The value is written as year-month-day in the invariant culture, the format a
                // date input reads; a null expiry gives an empty value.
                builder.AddAttribute(41, "value", BindConverter.FormatValue(_request.TrialExpiry, "yyyy-MM-dd", CultureInfo.InvariantCulture));
                // The binder parses changes back with the same format and culture, so the value
                // the input shows and the value stored on the request agree to the day.
                builder.AddAttribute(42, "onchange", EventCallback.Factory.CreateBinder(this, (DateTime? value) => _request.TrialExpiry = value,
                    _request.TrialExpiry, "yyyy-MM-dd", CultureInfo.InvariantCulture));
                // Tells the renderer that this binder updates the value attribute, so the diff
                // handles edits the browser has already applied.
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();
                // Ties the message to TrialExpiry, the same property the date input writes.
                RenderValidationMessage(builder, 43, () => _request.TrialExpiry);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                RenderLegend(builder, 44, "UsersLabel|Users");

                builder.OpenElement(45, "div");
                builder.AddAttribute(46, "class", "row");
                RenderCheckBox(builder, 47, "col-md-3", "AutoUserCreationCheckBox", "AutoUserCreationLabel|Auto User Creation",
                    _request.AutoUserCreation, value => _request.AutoUserCreation = value, () => _request.AutoUserCreation);
                RenderCheckBox(builder, 48, "col-md-3", "UserSelfRegistrationCheckBox", "UserSelfRegistrationLabel|User Self Registration",
                    _request.UserSelfRegistration, value => _request.UserSelfRegistration = value, () => _request.UserSelfRegistration);
                RenderTextField<InputText>(builder, 49, "col-md-6", "UserSelfRegistrationPinLabel|User Self Registration Pin", "text", false, null,
                    _request.UserSelfRegistrationPin, value => _request.UserSelfRegistrationPin = value, () => _request.UserSelfRegistrationPin);
                builder.CloseElement();

                RenderLegend(builder, 50, "RolesAndFeaturesLabel|Roles & Features");

                builder.OpenElement(51, "div");
                builder.AddAttribute(52, "class", "row");
                // InputTextArea takes the multi-line values; the "text" type passed here ends up
                // as a plain attribute on the textarea.
                RenderTextField<InputTextArea>(builder, 53, "col-md-6", "DefaultUserRolesLabel|Default User Roles", "text", false, null,
                    _request.DefaultUserRoles, value => _request.DefaultUserRoles = value, () => _request.DefaultUserRoles);
                RenderTextField<InputTextArea>(builder, 54, "col-md-6", "FeaturesLabel|Features", null, false, null,
                    _request.Features, value => _request.Features = value, () => _request.Features);
                builder.CloseElement();

                RenderLegend(builder, 55, "AppAndDevices|App & Devices");

                builder.OpenElement(56, "div");
                builder.AddAttribute(57, "class", "row");
                RenderCheckBox(builder, 58, "col-md-6", "AutoDeviceAuthorisationCheckBox", "AutoDeviceAuthorisationLabel|Auto Device Authorisation",
                    _request.AutoDeviceAuthorisation, value => _request.AutoDeviceAuthorisation = value, () => _request.AutoDeviceAuthorisation);
                RenderCheckBox(builder, 59, "col-md-6", "OneUserPerDeviceCheckBox", "OneUserPerDeviceLabel|One User Per Device",
                    _request.OneUserPerDevice, value => _request.OneUserPerDevice = value, () => _request.OneUserPerDevice);
                builder.CloseElement();

                builder.OpenElement(60, "div");
                builder.AddAttribute(61, "class", "row");
                RenderTextField<InputTextArea>(builder, 62, "col-md-6", "DefaultDeviceConfigLabel|Default Device Config", null, false, null,
                    _request.DefaultDeviceConfig, value => _request.DefaultDeviceConfig = value, () => _request.DefaultDeviceConfig);
                RenderTextField<InputTextArea>(builder, 63, "col-md-6", "AppConfigLabel|App Config", null, false, null,
                    _request.AppConfig, value => _request.AppConfig = value, () => _request.AppConfig);
                builder.CloseElement();

                builder.OpenElement(64, "div");
                builder.AddAttribute(65, "class", "d-flex flex-column text-center mt-3");
                builder.OpenElement(66, "div");
                builder.AddAttribute(67, "class", "align-self-center");
                builder.OpenElement(68, "button");
                builder.AddAttribute(69, "type", "submit");
                builder.AddAttribute(70, "class", "btn btn-success");
                builder.AddAttribute(71, "name", "button");
                builder.AddAttribute(72, "value", "login");
                builder.AddMarkupContent(73, "<i class=\"far fa-check mr-2\"></i>");
                builder.AddContent(74, T["Global_SubmitButtonLabel|Submit"]);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
        }

        /// <summary>
        /// Sequence numbers restart at zero inside a region, so the helper's own numbers cannot
        /// collide with the caller's, and the sequence the caller passes keeps each call distinct.
        /// </summary>
        private void RenderLegend(RenderTreeBuilder builder, int sequence, string labelKey)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "legend");
            builder.AddAttribute(1, "class", "fs-base fw-bold border-bottom pb-2 mb-3");
            builder.AddContent(2, T[labelKey]);
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Generic over the input component, so one layout serves both InputText and InputTextArea;
        /// the InputBase&lt;string&gt; constraint guarantees the Value, ValueChanged and
        /// ValueExpression parameters used below.
        /// </summary>
        private void RenderTextField<TInput>(RenderTreeBuilder builder, int sequence, string columnCssClass, string labelKey,
            string inputType, bool required, bool? disabled, string value, Action<string> setValue, Expression<Func<string>> valueExpression)
            where TInput : InputBase<string>
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", columnCssClass);
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "form-group");
            builder.OpenElement(4, "label");
            builder.AddContent(5, T[labelKey]);
            builder.AddContent(6, ":");
            builder.CloseElement();
            builder.OpenComponent<TInput>(7);
            if (inputType != null)
            {
                builder.AddAttribute(8, "type", inputType);
            }
            builder.AddAttribute(9, "class", "form-control");
            // A null disabled leaves the attribute off entirely, which differs from rendering
            // disabled as false.
            if (disabled.HasValue)
            {
                builder.AddAttribute(10, "disabled", disabled.Value);
            }
            if (required)
            {
                builder.AddAttribute(11, "required", true);
            }
            // Value, ValueChanged and ValueExpression together form the two-way binding;
            // ValueExpression names the field for validation, and InputBase throws if it is
            // missing inside an EditForm.
            builder.AddAttribute(12, "Value", value);
            builder.AddAttribute(13, "ValueChanged", EventCallback.Factory.Create(this, setValue));
            builder.AddAttribute(14, "ValueExpression", valueExpression);
            builder.CloseComponent();
            // Shows the message for the same field expression directly under the input.
            RenderValidationMessage(builder, 15, valueExpression);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void RenderCheckBox(RenderTreeBuilder builder, int sequence, string columnCssClass, string id, string labelKey,
            bool value, Action<bool> setValue, Expression<Func<bool>> valueExpression)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", columnCssClass);
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "form-group");
            // The empty label fills the caption line above the checkbox, where the labels of text
            // fields would sit.
            builder.AddMarkupContent(4, "<label></label>");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "custom-control custom-checkbox");
            builder.OpenComponent<InputCheckbox>(7);
            builder.AddAttribute(8, "class", "custom-control-input");
            // The id links the checkbox to the label below through its for attribute, so clicking
            // the caption toggles the box; each id passed in must be unique on the page.
            builder.AddAttribute(9, "id", id);
            builder.AddAttribute(10, "Value", value);
            builder.AddAttribute(11, "ValueChanged", EventCallback.Factory.Create(this, setValue));
            builder.AddAttribute(12, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.OpenElement(13, "label");
            builder.AddAttribute(14, "class", "custom-control-label");
            builder.AddAttribute(15, "for", id);
            builder.AddContent(16, T[labelKey]);
            builder.CloseElement();
            RenderValidationMessage(builder, 17, valueExpression);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Static and generic, so it serves both string and bool fields; the For expression must
        /// point at the same property the input binds, or no message appears.
        /// </summary>
        private static void RenderValidationMessage<TValue>(RenderTreeBuilder builder, int sequence, Expression<Func<TValue>> forExpression)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<ValidationMessage<TValue>>(0);
            builder.AddAttribute(1, "For", forExpression);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        public CreateUpdateCustomerComponent()
        {
        }
    }
}
