/*
 * Renders and drives the portal's account dialogs: sign-in with optional single sign-on and a
 * two-factor code, password reset, registration with terms acceptance, and editing the signed-in
 * user's details. BuildRenderTree emits the dialogs, each inside its own region, and captures
 * references to them so the public entry points (Login, Register, Settings, ResetPassword, LogOut)
 * and the submit handlers can open and close them. Sign-in and two-factor share the authenticate
 * object, which HandleValidSubmit posts to the credentials endpoint; a two-factor challenge moves
 * to the code dialog, which resubmits the same object with the code added. Registration and
 * settings share updateUserRequest, whose runtime type selects the mode, and the settings dialog
 * loads buildings, then levels, then locations in that order because each lookup depends on the
 * selection before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Shared.Components.Inputs;
using Velvobex.Portal.Blazor.Shared.Extensions;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain.Authentication;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Commands;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Queries;
using Velvobex.Portal.ServiceModel.Domain.CostCentre.Models;
using Velvobex.Portal.ServiceModel.Domain.CostCentre.Queries;
using Velvobex.Portal.ServiceModel.Domain.Location.Models;
using Velvobex.Portal.ServiceModel.Domain.Location.Queries;
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Queries;
using Velvobex.Portal.ServiceModel.Infrastructure;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.Blazor.Shared
{
	[StringLocalizerKey("Login")]
	public class ModalLogin : VelvobexComponentBase
	{


		#region dialog aspital
		/// <summary>
		/// blockLogin, blockTwoFactor and blockSettings are shown before server calls and hidden in
		/// finally blocks, so they are cleared when a call throws as well.
		/// </summary>
		Block? blockLogin;
		Block? blockTwoFactor;
		Block? blockSettings;
		Block? blockForgot;

		/// <summary>
		/// References set by AddComponentReferenceCapture during rendering; they stay null until
		/// the component has rendered once, so the public methods that open dialogs depend on that
		/// first render.
		/// </summary>
		ModalDialog? modalLogin;
		ModalDialog? modalSettings;
		ModalDialog? modalTermsAndConditions;
		ModalDialog? passwordResetCompleteDialog;

		ModalDialog? modalRegistrationComplete;
		ModalDialog? passwordResetSentDialog;
		ModalDialog? twoFactorDialog;
		ErrorSummary? errorSummary;

		/// <summary>
		/// Switches the login form between sign-in and reset: when true the password field and
		/// reset link are hidden, the submit label changes, and HandleValidSubmit sends a reset
		/// email instead of posting credentials.
		/// </summary>
		bool forgotPassword = false;
		string redirect;
		/// <summary>
		/// Markup fetched by ShowTermsAndConditions and rendered as raw HTML in the terms dialog.
		/// </summary>
		string termsAndConditions;
		/// <summary>
		/// Code typed into the two-factor dialog; OnTwoFactorInput submits once it reaches six
		/// characters, and ShowLoginModal clears it.
		/// </summary>
		string twoFactorCode;

		#endregion

		#region injections
		[Inject]
		AuthenticationStateProvider AuthenticationStateProvider { get; set; }

		[Inject]
		NavigationManager NavigationManager { get; set; }

		[Inject]
		JsonHttpClient Client { get; set; }

		[Inject]
		IJSRuntime JSRuntime { get; set; }

		[Inject]
		IStringLocalizer<NavHeader> T { get; set; }
		#endregion




		#region variables
		/// <summary>
		/// Credentials model shared by the login form and the two-factor dialog; the SSO path also
		/// fills it, and AccessToken carries the two-factor code on resubmission.
		/// </summary>
		private ServiceStack.Authenticate authenticate = new ServiceStack.Authenticate();
		/// <summary>
		/// Its runtime type decides the settings dialog's mode: RegisterUserRequest means
		/// registration, UpdateUserRequest means editing the current user. After a successful
		/// submit it is replaced by a fresh RegisterUserRequest.
		/// </summary>
		private IUserSettingsRequest updateUserRequest = new RegisterUserRequest();

		/// <summary>
		/// Server-error displays captured from the login and settings forms; they are cleared
		/// before each submit and filled from a WebServiceException.
		/// </summary>
		private WebServiceValidator? webServiceValidator;
		private WebServiceValidator? settingsWebServiceValidator;
		private WebServiceValidator? passwordResetWebServiceValidator;

		/// <summary>
		/// Latest result of LoadUser; its profile seeds the settings form.
		/// </summary>
		private AuthenticatedUserModel? userModel;

		/// <summary>
		/// Lookup lists for the cascading drop downs; a null list hides its drop down, so Levels
		/// stays null until a building is chosen and locations until both building and level are.
		/// </summary>
		private List<BuildingModel>? buildings;
		private List<LevelModel>? Levels;
		private List<LocationModel>? locations;
		private QueryList<CostCentreModel> costCentres;

		/// <summary>
		/// Set when a settings submit fails with error code Login; it adds a link to the validation
		/// summary that switches to the login dialog with the email filled in.
		/// </summary>
		private bool showLoginLink;

		/// <summary>
		/// Fetched each time Login runs; the SSO button is rendered only when this is non-null,
		/// enabled and carries a non-blank redirect URL.
		/// </summary>
		private SsoStatusModel ssoStatus;
		#endregion


		#region layout
		/// <summary>
		/// Builds the dialogs on every render, passing each helper a distinct sequence that it
		/// opens as a region, so every helper can number its own frames from zero without clashing.
		/// The dialogs stay hidden until opened through their captured references.
		/// </summary>
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			BuildLoginDialog(builder, 0);
			BuildMessageDialog(builder, 1,
				T["RegistrationCompleteTitle|Registration Complete"],
				T["RegistrationCompleteMessage|You have successfully registered for the Priberen Portal. We have sent you the activation email."],
				value => modalRegistrationComplete = (ModalDialog)value);
			BuildMessageDialog(builder, 2,
				T["PasswordResetRequestTitle|Password Reset Requested"],
				T["PasswordResetRequestMessage|If email exists, a password reset request has been sent."],
				value => passwordResetSentDialog = (ModalDialog)value);
			// The settings dialog takes updateUserRequest as its model and reads its fields, so it
			// is only built while a request object exists.
			if (updateUserRequest != null)
			{
				BuildSettingsDialog(builder, 3);
			}
			BuildTermsAndConditionsDialog(builder, 4);
			BuildTwoFactorDialog(builder, 5);
		}

		private void BuildLoginDialog(RenderTreeBuilder builder, int sequence)
		{
			// The Block sits beside the form in the dialog body so it can cover the form while
			// credentials are sent; the EditForm binds to authenticate and calls HandleValidSubmit
			// only after validation passes.
			builder.OpenRegion(sequence);
			builder.OpenComponent<ModalDialog>(0);
			builder.AddAttribute(1, "CssClass", "modal-sm");
			builder.AddAttribute(2, "CancelOnClickBehind", true);
			builder.AddAttribute(3, "ChildContent", (RenderFragment)(dialog =>
			{
				dialog.OpenComponent<Block>(4);
				dialog.AddComponentReferenceCapture(5, value => blockLogin = (Block)value);
				dialog.CloseComponent();
				dialog.OpenComponent<EditForm>(6);
				dialog.AddAttribute(7, "Model", authenticate);
				dialog.AddAttribute(8, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, HandleValidSubmit));
				dialog.AddAttribute(9, "class", "modal-body");
				// The EditContext argument is not used; the method group converts to the
				// RenderFragment that the form renders as its content.
				dialog.AddAttribute(10, "ChildContent", (RenderFragment<EditContext>)(context => BuildLoginForm));
				dialog.CloseComponent();
			}));
			builder.AddComponentReferenceCapture(11, value => modalLogin = (ModalDialog)value);
			builder.CloseComponent();
			builder.CloseRegion();
		}

		private void BuildLoginForm(RenderTreeBuilder form)
		{
			// Sequence numbers are fixed per call site, so toggling forgotPassword removes the
			// password block without renumbering the frames after it and the diff keeps the email
			// input in place.
			form.OpenElement(0, "div");
			form.AddAttribute(1, "class", "text-center mb-3");
			form.AddMarkupContent(2, "<i class=\"fas fa-address-card fa-2x text-primary-300 border-primary-300 border-3 rounded-round p-3 mb-3 mt-1\"></i>");
			form.OpenElement(3, "h5");
			form.AddAttribute(4, "class", "mb-0");
			form.AddContent(5, !forgotPassword ? T["LoginTitle|Login to your account"] : T["ResetPasswordTitle|Reset Password"]);
			form.CloseElement();
			form.OpenElement(6, "span");
			form.AddAttribute(7, "class", "d-block text-muted");
			form.AddContent(8, T["CredentialsTitle|Your credentials"]);
			form.CloseElement();
			form.CloseElement();

			form.OpenComponent<WebServiceValidator>(9);
			form.AddComponentReferenceCapture(10, value => webServiceValidator = (WebServiceValidator)value);
			form.CloseComponent();
			form.OpenComponent<ValidationSummary>(11);
			form.CloseComponent();

			form.OpenElement(12, "div");
			form.AddAttribute(13, "class", "form-group form-group-feedback form-group-feedback-left");
			// The user name is typed as an email field; AddTextInput wires Value, ValueChanged and
			// ValueExpression so the EditForm both validates and updates authenticate.UserName.
			AddTextInput(form, 14, authenticate.UserName, value => authenticate.UserName = value, () => authenticate.UserName, new Dictionary<string, object>
			{
				["type"] = "email",
				["class"] = "form-control",
				["placeholder"] = T["EmailAddress|Email Address"],
				["autofocus"] = true
			});
			AddValidationMessage(form, 15, () => authenticate.UserName);
			form.AddMarkupContent(16, "<div class=\"form-control-feedback\"><i class=\"fas fa-user text-muted\"></i></div>");
			form.CloseElement();

			// Password and the forgot-password link appear only in sign-in mode; reset mode needs
			// just the email.
			if (!forgotPassword)
			{
				form.OpenElement(17, "div");
				form.AddAttribute(18, "class", "form-group form-group-feedback form-group-feedback-left");
				AddTextInput(form, 19, authenticate.Password, value => authenticate.Password = value, () => authenticate.Password, new Dictionary<string, object>
				{
					["type"] = "password",
					["class"] = "form-control",
					["placeholder"] = T["Password|Password"],
					["autocomplete"] = "off"
				});
				AddValidationMessage(form, 20, () => authenticate.Password);
				form.AddMarkupContent(21, "<div class=\"form-control-feedback\"><i class=\"fas fa-key text-muted\"></i></div>");
				form.CloseElement();

				form.OpenElement(22, "div");
				form.AddAttribute(23, "class", "form-group d-flex align-items-center");
				form.OpenComponent<NavLink>(24);
				form.AddAttribute(25, "class", "ml-auto");
				// The link only flips forgotPassword and clears errors; the render after the event
				// handler switches the form into reset mode.
				form.AddAttribute(26, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ForgotPassword));
				form.AddAttribute(27, "ChildContent", (RenderFragment)(link => link.AddContent(28, T["ForgotPassword|Forgot password?"])));
				form.CloseComponent();
				form.CloseElement();
			}

			form.OpenElement(29, "div");
			form.AddAttribute(30, "class", "form-group");
			form.OpenElement(31, "button");
			form.AddAttribute(32, "class", "btn btn-primary btn-block text-white");
			form.AddAttribute(33, "type", "submit");
			form.AddContent(34, forgotPassword ? T["SendPasswordReset|Send Password Reset"] : T["Login|Login"]);
			form.CloseElement();
			// The SSO button navigates to the server-supplied redirect instead of submitting; it
			// has type button, so it does not trigger the form's validation.
			if (ssoStatus != null && ssoStatus.SsoEnabled && !string.IsNullOrWhiteSpace(ssoStatus.SsoRedirectUrl))
			{
				form.OpenElement(35, "button");
				form.AddAttribute(36, "class", "btn btn-primary btn-block text-white");
				form.AddAttribute(37, "type", "button");
				form.AddAttribute(38, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigationManager.NavigateTo(ssoStatus.SsoRedirectUrl)));
				form.AddContent(39, T["SSOMessage|Single Sign On"]);
				form.CloseElement();
			}
			form.CloseElement();

			form.OpenElement(40, "div");
			form.AddAttribute(41, "class", "row d-flex justify-content-end");
			form.OpenElement(42, "div");
			form.AddAttribute(43, "class", "form-group");
			form.OpenElement(44, "button");
			form.AddAttribute(45, "class", "btn btn-primary text-white btn-block");
			form.AddAttribute(46, "data-dismiss", "modal");
			form.AddContent(47, T["Global_Close|Close"]);
			form.CloseElement();
			form.CloseElement();
			form.CloseElement();
		}

		private void BuildMessageDialog(RenderTreeBuilder builder, int sequence, string title, string message, Action<object> capture)
		{
			// Generic title, message and Ok dialog reused for the registration-complete and
			// reset-sent notices; the caller's capture delegate stores the reference in the
			// matching field because this one builder serves both.
			builder.OpenRegion(sequence);
			builder.OpenComponent<ModalDialog>(0);
			builder.AddAttribute(1, "CancelOnClickBehind", true);
			builder.AddAttribute(2, "ChildContent", (RenderFragment)(dialog =>
			{
				dialog.OpenElement(3, "div");
				dialog.AddAttribute(4, "class", "modal-header");
				dialog.OpenElement(5, "h5");
				dialog.AddAttribute(6, "class", "modal-title");
				dialog.AddContent(7, title);
				dialog.CloseElement();
				dialog.CloseElement();
				dialog.OpenElement(8, "div");
				dialog.AddAttribute(9, "class", "modal-body");
				dialog.AddContent(10, message);
				dialog.CloseElement();
				dialog.OpenElement(11, "div");
				dialog.AddAttribute(12, "class", "modal-footer");
				dialog.OpenComponent<NavLink>(13);
				dialog.AddAttribute(14, "class", "btn btn-primary text-white");
				dialog.AddAttribute(15, "data-dismiss", "modal");
				dialog.AddAttribute(16, "ChildContent", (RenderFragment)(link => link.AddContent(17, T["Ok|Ok"])));
				dialog.CloseComponent();
				dialog.CloseElement();
			}));
			builder.AddComponentReferenceCapture(18, capture);
			builder.CloseComponent();
			builder.CloseRegion();
		}

		private void BuildSettingsDialog(RenderTreeBuilder builder, int sequence)
		{
			builder.OpenRegion(sequence);
			builder.OpenComponent<ModalDialog>(0);
			builder.AddAttribute(1, "CssClass", "modal-lg");
			builder.AddAttribute(2, "CancelOnClickBehind", true);
			builder.AddAttribute(3, "ChildContent", (RenderFragment)(dialog =>
			{
				// The submit handler is chosen at render time from the request type: registration
				// goes first to the terms dialog, whose Agree button then calls
				// HandleSettingsValidSubmit, while updates save directly.
				Func<Task> onValidSubmit = updateUserRequest is RegisterUserRequest ? ShowTermsAndConditions : HandleSettingsValidSubmit;

				dialog.OpenComponent<Block>(4);
				dialog.AddComponentReferenceCapture(5, value => blockSettings = (Block)value);
				dialog.CloseComponent();
				dialog.OpenComponent<EditForm>(6);
				dialog.AddAttribute(7, "Model", updateUserRequest);
				dialog.AddAttribute(8, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, onValidSubmit));
				dialog.AddAttribute(9, "class", "modal-body");
				dialog.AddAttribute(10, "ChildContent", (RenderFragment<EditContext>)(context => BuildSettingsForm));
				dialog.CloseComponent();
			}));
			builder.AddComponentReferenceCapture(11, value => modalSettings = (ModalDialog)value);
			builder.CloseComponent();
			builder.CloseRegion();
		}

		private void BuildSettingsForm(RenderTreeBuilder form)
		{
			var isRegistration = updateUserRequest is RegisterUserRequest;

			form.OpenElement(0, "div");
			form.AddAttribute(1, "class", "text-center mb-3");
			form.AddMarkupContent(2, "<i class=\"fas fa-address-card fa-2x text-primary-300 border-primary-300 border-3 rounded-round p-3 mb-3 mt-1\"></i>");
			form.OpenElement(3, "h5");
			form.AddAttribute(4, "class", "mb-0");
			form.AddContent(5, isRegistration ? "Register" : "Update Details");
			form.CloseElement();
			form.CloseElement();

			form.OpenComponent<WebServiceValidator>(6);
			form.AddComponentReferenceCapture(7, value => settingsWebServiceValidator = (WebServiceValidator)value);
			form.CloseComponent();
			form.OpenComponent<HtmlValidationSummary>(8);
			form.AddAttribute(9, "ChildContent", (RenderFragment)(summary =>
			{
				// Extra summary entry shown after the server reports error code Login; its link
				// moves the user to the login dialog with the entered email.
				if (showLoginLink)
				{
					summary.OpenElement(10, "li");
					summary.AddAttribute(11, "class", "validation-message");
					summary.OpenComponent<NavLink>(12);
					summary.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EmailRegisteredError(updateUserRequest.EmailAddress)));
					summary.AddAttribute(14, "ChildContent", (RenderFragment)(link => link.AddContent(15, "Click here to login.")));
					summary.CloseComponent();
					summary.CloseElement();
				}
			}));
			form.CloseComponent();

			form.OpenElement(16, "div");
			form.AddAttribute(17, "class", "row");

			form.OpenElement(18, "div");
			form.AddAttribute(19, "class", "col-6");
			// The email is editable only when registering; for updates the existing account
			// address is shown disabled.
			AddSettingsField(form, 20, "far fa-at", updateUserRequest.EmailAddress, value => updateUserRequest.EmailAddress = value, () => updateUserRequest.EmailAddress, new Dictionary<string, object>
			{
				["type"] = "email",
				["class"] = "form-control border-danger",
				["placeholder"] = "Email Address",
				["disabled"] = !isRegistration
			});
			AddSettingsField(form, 21, "far far fa-user", updateUserRequest.FirstName, value => updateUserRequest.FirstName = value, () => updateUserRequest.FirstName, new Dictionary<string, object>
			{
				["type"] = "text",
				["class"] = "form-control border-danger",
				["placeholder"] = "First Name",
				["autofocus"] = true,
				["autocomplete"] = "off"
			});
			AddSettingsField(form, 22, "far far fa-user", updateUserRequest.LastName, value => updateUserRequest.LastName = value, () => updateUserRequest.LastName, new Dictionary<string, object>
			{
				["type"] = "text",
				["class"] = "form-control border-danger",
				["placeholder"] = "Last Name",
				["autocomplete"] = "off"
			});
			AddSettingsField(form, 23, "fas fa-id-card", updateUserRequest.BuildingPassNumber, value => updateUserRequest.BuildingPassNumber = value, () => updateUserRequest.BuildingPassNumber, new Dictionary<string, object>
			{
				["type"] = "text",
				["class"] = "form-control",
				["placeholder"] = "Building Pass Number",
				["autocomplete"] = "off"
			});
			AddSettingsField(form, 24, "fas fa-user-tie", updateUserRequest.JobTitle, value => updateUserRequest.JobTitle = value, () => updateUserRequest.JobTitle, new Dictionary<string, object>
			{
				["type"] = "text",
				["class"] = "form-control",
				["placeholder"] = "Job Title",
				["autocomplete"] = "off"
			});
			form.CloseElement();

			form.OpenElement(25, "div");
			form.AddAttribute(26, "class", "col-6");
			AddSettingsField(form, 27, "far fa-phone", updateUserRequest.DeskPhoneNumber, value => updateUserRequest.DeskPhoneNumber = value, () => updateUserRequest.DeskPhoneNumber, new Dictionary<string, object>
			{
				["type"] = "text",
				["class"] = "form-control border-danger",
				["placeholder"] = "Desk Phone Number"
			});
			AddSettingsField(form, 28, "far fa-mobile", updateUserRequest.MobilePhoneNumber, value => updateUserRequest.MobilePhoneNumber = value, () => updateUserRequest.MobilePhoneNumber, new Dictionary<string, object>
			{
				["type"] = "text",
				["class"] = "form-control border-danger",
				["placeholder"] = "Mobile Phone Number"
			});

			// Each drop down is rendered only once its list has loaded, so the form grows as
			// choices are made.
			if (costCentres != null)
			{
				AddSelectField(form, 29, "form-group form-group-feedback form-group-feedback-left", "far fa-wallet",
					updateUserRequest.CostCentreId,
					EventCallback.Factory.Create<string>(this, value => updateUserRequest.CostCentreId = value),
					() => updateUserRequest.CostCentreId,
					options =>
					{
						// The empty-value first option gives the select a blank choice, so nothing
						// is picked until the user or an existing profile value selects one.
						options.AddMarkupContent(0, "<option value>Choose your cost centre.</option>");
						foreach (var costCentre in costCentres.Results)
						{
							// Loop iterations reuse the same sequence numbers, since every option
							// produces the same frame shape.
							options.OpenElement(1, "option");
							options.AddAttribute(2, "value", costCentre.Id);
							options.AddContent(3, costCentre.Code);
							options.AddContent(4, " - ");
							options.AddContent(5, costCentre.Description);
							options.CloseElement();
						}
					});
			}

			if (buildings != null)
			{
				// Building changes go through OnBuildingChanged rather than a plain setter, so the
				// level and location picks are cleared and levels reloaded.
				AddSelectField(form, 30, "form-group form-group-feedback form-group-feedback-left", "far fa-building",
					updateUserRequest.BuildingId,
					EventCallback.Factory.Create<string>(this, OnBuildingChanged),
					() => updateUserRequest.BuildingId,
					options =>
					{
						options.AddMarkupContent(0, "<option value>Choose your building.</option>");
						foreach (var building in buildings)
						{
							options.OpenElement(1, "option");
							options.AddAttribute(2, "value", building.Id);
							options.AddContent(3, building.Name);
							options.CloseElement();
						}
					});
			}

			if (Levels != null)
			{
				// Level changes go through OnlevelChanged so the location is cleared and the
				// locations list reloaded for the new level.
				AddSelectField(form, 31, "form-group", "far fa-layer-group",
					updateUserRequest.LevelId,
					EventCallback.Factory.Create<string>(this, OnlevelChanged),
					() => updateUserRequest.LevelId,
					options =>
					{
						options.AddMarkupContent(0, "<option value>Choose your level.</option>");
						foreach (var level in Levels)
						{
							// Levels without a code are left out of the list.
							if (string.IsNullOrEmpty(level.Code))
							{
								continue;
							}

							// Avoids repeating the same text: code L2 with description Level 2
							// shows as "L2 - Level 2", while code G with description G shows just
							// "G". The two branches use separate sequence numbers because their
							// frame shapes differ.
							if (level.Code == level.Description)
							{
								options.OpenElement(1, "option");
								options.AddAttribute(2, "value", level.Id);
								options.AddContent(3, level.Code);
								options.CloseElement();
							}
							else
							{
								options.OpenElement(4, "option");
								options.AddAttribute(5, "value", level.Id);
								options.AddContent(6, level.Code);
								options.AddContent(7, " - ");
								options.AddContent(8, level.Description);
								options.CloseElement();
							}
						}
					});
			}

			if (locations != null)
			{
				AddSelectField(form, 32, "form-group", "far fa-door-open",
					updateUserRequest.LocationId,
					EventCallback.Factory.Create<string>(this, value => updateUserRequest.LocationId = value),
					() => updateUserRequest.LocationId,
					options =>
					{
						options.AddMarkupContent(0, "<option value>Choose your location.</option>");
						foreach (var location in locations)
						{
							options.OpenElement(1, "option");
							options.AddAttribute(2, "value", location.Id);
							options.AddContent(3, location.RoomNumber);
							options.AddContent(4, " - ");
							options.AddContent(5, location.Description);
							options.CloseElement();
						}
					});
			}
			form.CloseElement();
			form.CloseElement();

			form.OpenElement(33, "div");
			form.AddAttribute(34, "class", "modal-footer d-flex justify-content-between p-0");
			form.OpenElement(35, "button");
			form.AddAttribute(36, "type", "submit");
			form.AddAttribute(37, "class", "btn btn-success");
			form.AddContent(38, isRegistration ? "Register" : "Update");
			form.CloseElement();
			form.AddMarkupContent(39, "<button type=\"button\" class=\"btn btn-primary text-white\" data-dismiss=\"modal\">Close</button>");
			form.CloseElement();
		}

		private void BuildTermsAndConditionsDialog(RenderTreeBuilder builder, int sequence)
		{
			builder.OpenRegion(sequence);
			// The terms text is inserted as a MarkupString, so the fetched HTML is rendered as
			// markup rather than escaped. Cancel only dismisses; Agree submits the registration
			// and dismisses the dialog.
			builder.OpenComponent<ModalDialog>(0);
			builder.AddAttribute(1, "CssClass", "modal-lg");
			builder.AddAttribute(2, "ChildContent", (RenderFragment)(dialog =>
			{
				dialog.AddMarkupContent(3, "<div class=\"modal-header\"><h5 class=\"modal-title\">Terms and Conditions</h5></div>");
				dialog.OpenElement(4, "div");
				dialog.AddAttribute(5, "class", "modal-body");
				dialog.AddAttribute(6, "style", "height: 500px;");
				dialog.OpenElement(7, "div");
				dialog.AddAttribute(8, "class", "content p-4");
				dialog.AddAttribute(9, "style", " overflow-y: auto; height: 100%;");
				dialog.AddContent(10, new MarkupString(termsAndConditions));
				dialog.CloseElement();
				dialog.CloseElement();
				dialog.OpenElement(11, "div");
				dialog.AddAttribute(12, "class", "modal-footer");
				dialog.OpenComponent<NavLink>(13);
				dialog.AddAttribute(14, "class", "btn btn-light");
				dialog.AddAttribute(15, "data-dismiss", "modal");
				dialog.AddAttribute(16, "ChildContent", (RenderFragment)(link => link.AddContent(17, "Cancel")));
				dialog.CloseComponent();
				dialog.OpenComponent<NavLink>(18);
				dialog.AddAttribute(19, "class", "btn btn-success");
				dialog.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleSettingsValidSubmit));
				dialog.AddAttribute(21, "data-dismiss", "modal");
				dialog.AddAttribute(22, "ChildContent", (RenderFragment)(link => link.AddContent(23, "Agree")));
				dialog.CloseComponent();
				dialog.CloseElement();
			}));
			builder.AddComponentReferenceCapture(24, value => modalTermsAndConditions = (ModalDialog)value);
			builder.CloseComponent();
			builder.CloseRegion();
		}

		private void BuildTwoFactorDialog(RenderTreeBuilder builder, int sequence)
		{
			builder.OpenRegion(sequence);
			builder.OpenComponent<ModalDialog>(0);
			builder.AddAttribute(1, "CssClass", "modal-sm");
			// The EditForm uses this component as its model and has no submit handler; the code is
			// submitted from OnTwoFactorInput as it is typed.
			builder.AddAttribute(2, "ChildContent", (RenderFragment)(dialog =>
			{
				dialog.OpenComponent<Block>(3);
				dialog.AddComponentReferenceCapture(4, value => blockTwoFactor = (Block)value);
				dialog.CloseComponent();
				dialog.OpenComponent<EditForm>(5);
				dialog.AddAttribute(6, "Model", this);
				dialog.AddAttribute(7, "class", "modal-body");
				dialog.AddAttribute(8, "ChildContent", (RenderFragment<EditContext>)(context => BuildTwoFactorForm));
				dialog.CloseComponent();
			}));
			builder.AddComponentReferenceCapture(9, value => twoFactorDialog = (ModalDialog)value);
			builder.CloseComponent();
			builder.CloseRegion();
		}

		private void BuildTwoFactorForm(RenderTreeBuilder form)
		{
			form.OpenElement(0, "div");
			form.AddAttribute(1, "class", "text-center mb-3");
			form.AddMarkupContent(2, "<i class=\"fas fa-shield-check fa-2x text-primary-300 border-primary-300 border-3 rounded-round p-3 mb-3 mt-1\"></i>");
			form.OpenElement(3, "h5");
			form.AddAttribute(4, "class", "mb-0");
			form.AddContent(5, T["VerifyYourIdentity|Verify Your Identity"]);
			form.CloseElement();
			form.CloseElement();

			// Shows failures from the resubmitted login, since HandleValidSubmit reports errors
			// here as well as to the login form.
			form.OpenComponent<ErrorSummary>(6);
			form.AddComponentReferenceCapture(7, value => errorSummary = (ErrorSummary)value);
			form.CloseComponent();

			form.OpenElement(8, "div");
			form.AddAttribute(9, "class", "form-group form-group-feedback form-group-feedback-left");
			form.OpenElement(10, "label");
			form.AddContent(11, T["Enter2FA|Enter code from your mobile authenticator app:"]);
			form.CloseElement();
			// The oninput callback fires on each keystroke, so the code is checked as it is typed;
			// maxLength caps input at six characters, the length OnTwoFactorInput waits for.
			AddTextInput(form, 12, twoFactorCode, value => twoFactorCode = value, () => twoFactorCode, new Dictionary<string, object>
			{
				["class"] = "form-control",
				["maxLength"] = "6",
				["oninput"] = EventCallback.Factory.Create<ChangeEventArgs>(this, OnTwoFactorInput)
			});
			form.CloseElement();

			form.OpenElement(13, "div");
			form.AddAttribute(14, "class", "row d-flex justify-content-end");
			form.OpenElement(15, "div");
			form.AddAttribute(16, "class", "form-group");
			form.OpenElement(17, "button");
			form.AddAttribute(18, "class", "btn btn-primary text-white btn-block");
			// Close goes back to the login dialog through ShowLoginModal, which also discards the
			// entered code.
			form.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowLoginModal));
			form.AddContent(20, T["Global_Close|Close"]);
			form.CloseElement();
			form.CloseElement();
			form.CloseElement();
		}

		//Text input bound to a string value
		private void AddTextInput(RenderTreeBuilder builder, int sequence, string value, Action<string> setValue, Expression<Func<string>> field, Dictionary<string, object> attributes)
		{
			// Value, ValueChanged and ValueExpression together form the binding InputText
			// requires; the expression also lets the EditContext and ValidationMessage tie errors
			// to the same field. The caller's attributes, such as type, placeholder or oninput,
			// are added first.
			builder.OpenRegion(sequence);
			builder.OpenComponent<InputText>(0);
			builder.AddMultipleAttributes(1, attributes);
			builder.AddAttribute(2, "Value", value);
			builder.AddAttribute(3, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
			builder.AddAttribute(4, "ValueExpression", field);
			builder.CloseComponent();
			builder.CloseRegion();
		}

		private static void AddValidationMessage(RenderTreeBuilder builder, int sequence, Expression<Func<string>> field)
		{
			// Shows the EditContext's messages for the field the expression points at; it must
			// name the same member as the input's ValueExpression for the messages to appear.
			builder.OpenRegion(sequence);
			builder.OpenComponent<ValidationMessage<string>>(0);
			builder.AddAttribute(1, "For", field);
			builder.CloseComponent();
			builder.CloseRegion();
		}

		//Text input of the settings form with its icon and validation message
		private void AddSettingsField(RenderTreeBuilder builder, int sequence, string icon, string value, Action<string> setValue, Expression<Func<string>> field, Dictionary<string, object> attributes)
		{
			// Wraps the input in a left-feedback group with the icon markup and the field's
			// validation message; the icon string goes into the class attribute as given.
			builder.OpenRegion(sequence);
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "class", "form-group form-group-feedback form-group-feedback-left");
			AddTextInput(builder, 2, value, setValue, field, attributes);
			builder.AddMarkupContent(3, $"<div class=\"form-control-feedback form-control-feedback-lg\"><i class=\"{icon}\"></i></div>");
			AddValidationMessage(builder, 4, field);
			builder.CloseElement();
			builder.CloseRegion();
		}

		//Drop down of the settings form with its icon and validation message
		private void AddSelectField(RenderTreeBuilder builder, int sequence, string groupClass, string icon, string value, EventCallback<string> valueChanged, Expression<Func<string>> field, RenderFragment options)
		{
			// The validation message sits outside the inner feedback group but inside the outer
			// group whose class the caller picks. ValueChanged arrives as a ready EventCallback so
			// callers can route changes through handlers that reload dependent lists.
			builder.OpenRegion(sequence);
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "class", groupClass);
			builder.OpenElement(2, "div");
			builder.AddAttribute(3, "class", "form-group form-group-feedback form-group-feedback-left");
			builder.OpenComponent<InputSelect2<string>>(4);
			builder.AddAttribute(5, "class", "form-control border-danger");
			builder.AddAttribute(6, "Value", value);
			builder.AddAttribute(7, "ValueChanged", valueChanged);
			builder.AddAttribute(8, "ValueExpression", field);
			builder.AddAttribute(9, "ChildContent", options);
			builder.CloseComponent();
			builder.AddMarkupContent(10, $"<div class=\"form-control-feedback form-control-feedback-lg\"><i class=\"{icon}\"></i></div>");
			builder.CloseElement();
			AddValidationMessage(builder, 11, field);
			builder.CloseElement();
			builder.CloseRegion();
		}
		#endregion


		#region login
		//Opens the login modal and sets focus on the username input.
		//Before that it fetches the SSO status from the server, which supplies the
		//SSO redirect used by the Single Sign On button. When the authentication state
		//holds an SSO identity claim the user is logged in directly instead.
		public async Task Login()
		{
			var authState = await AuthenticationStateProvider.GetAuthenticationStateAsync();


			//Handle IPS Active Directory SSO login
			//needs the URL sent so it can find the correct ServerBaseURL
			var uri = new Uri(this.NavigationManager.BaseUri);
			// The SSO status is fetched on every call, so the SSO button reflects the current
			// server settings; the host name and base URI go with the request.
			ssoStatus = await Client.GetAsync<SsoStatusModel>(new Velvobex.Portal.ServiceModel.Domain.Authentication.Queries.GetSsoStatus()
			{ HostName = uri.Host, ReturnUrl = this.NavigationManager.BaseUri });


			if (authState.User != null)
			{
				//implements login process through SSO via the identity claim holding the username used for IPS login
				if (authState.User.Claims.FirstOrDefault(c => c.Type == "http://velvobex.com/ws/2020/10/identity/claims/ssoIdentity") != null)
				{
					// Both user name and password are set to the claim value and posted to the
					// same credentials endpoint a normal sign-in uses.
					var ssoIdClaim = authState.User.Claims.FirstOrDefault(c => c.Type == "http://velvobex.com/ws/2020/10/identity/claims/ssoIdentity").Value;
					if (!string.IsNullOrWhiteSpace(ssoIdClaim))
					{
						authenticate.UserName = ssoIdClaim;
						authenticate.Password = ssoIdClaim;
						try
						{
							var authResponse = await Client.PostAsync<ServiceStack.Authenticate, ServiceStack.AuthenticateResponse>("/auth/credentials", authenticate);
							((HostAuthenticationStateProvider)AuthenticationStateProvider).Reset(true);
							// After a successful post the provider is reset and the current page
							// is reloaded from the server.
							NavigationManager.NavigateTo(NavigationManager.Uri, true);
							//Logged in through SSO, so the login modal is not opened
							return;
						}
						catch (Exception ex)
						{
							// Any failure clears the credentials filled from the claim so they do
							// not appear in the form, and control falls through to the normal
							// login dialog.
							authenticate.UserName = "";
							authenticate.Password = "";
						}

					}
				}

			}


			// Reset mode is cleared and a render requested before opening, so the dialog opens as
			// a sign-in form even after an earlier reset attempt.
			forgotPassword = false;
			StateHasChanged();
			await modalLogin.OpenDialog();

		}

		public async Task Register()
		{
			// The login dialog is closed first so the registration dialog opens on its own.
			await modalLogin.CloseDialog();
			await SettingsInternal<RegisterUserRequest>();
		}

		public async Task Settings()
		{
			await SettingsInternal<UpdateUserRequest>();
		}

		public async Task SettingsInternal<T>() where T : IUserSettingsRequest, new()
		{
			// Opens the dialog for a fresh request of type T, then fills it: LoadUser copies the
			// current profile, GetBuildings may select a single building, and GetLevels and
			// GetLocations depend on the selections made before them, so the order matters. The
			// block covers the form while loading and is hidden in finally even if a call throws.
			try
			{
				// Hides the login link left over from an earlier failed registration.
				this.showLoginLink = false;
				this.updateUserRequest = new T();
				// Null-conditional because the validator exists only after the settings form has
				// rendered at least once.
				settingsWebServiceValidator?.ClearErrors();
				await modalSettings.OpenDialog();
				await blockSettings.Show();
				await LoadUser();
				await GetBuildings();
				await GetLevels();
				await GetLocations();
				await GetCostCentres();
				StateHasChanged();
			}
			finally
			{
				await blockSettings.Hide();
			}
		}

		private async Task LoadUser()
		{
			userModel = await Client.GetAsync<AuthenticatedUserModel>(new GetAuthenticatedUser());
			// Registrations get a new GUID as their id; updates reuse the authenticated user's id.
			// Both modes copy the profile fields from the fetched user.
			updateUserRequest.Id = updateUserRequest is RegisterUserRequest ? Guid.NewGuid().ToString() : userModel.UserId;
			updateUserRequest.EmailAddress = userModel.Email;
			updateUserRequest.LastName = userModel.Profile.LastName;
			updateUserRequest.FirstName = userModel.Profile.FirstName;
			updateUserRequest.JobTitle = userModel.Profile.JobTitle;
			updateUserRequest.DeskPhoneNumber = userModel.Profile.DeskPhoneNumber;
			updateUserRequest.MobilePhoneNumber = userModel.Profile.MobilePhoneNumber;
			updateUserRequest.DeskNumber = userModel.Profile.DeskNumber;
			updateUserRequest.BuildingId = userModel.Profile.BuildingId;
			updateUserRequest.LevelId = userModel.Profile.LevelId;
			updateUserRequest.LocationId = userModel.Profile.LocationId;
			updateUserRequest.CostCentreId = userModel.Profile.CostCentreId;
			updateUserRequest.BuildingPassNumber = userModel.Profile.BuildingPassNumber;
		}



		public async Task LogOut()
		{
			// A ServiceStack Authenticate request with provider logout ends the server session;
			// the provider is then reset and the app reloaded from its base path.
			await Client.PostAsync(new ServiceStack.Authenticate { provider = "logout" });

			((HostAuthenticationStateProvider)AuthenticationStateProvider).Reset(false);
			this.NavigationManager.NavigateTo("", true);
		}


		private async Task HandleValidSubmit()
		{
			// Serves three cases with the same authenticate object: reset mode sends a reset
			// email, a normal submit posts credentials, and the two-factor dialog calls it again
			// after putting the code in AccessToken. Errors from an earlier attempt are cleared
			// from both displays first.
			webServiceValidator.ClearErrors();
			errorSummary.ClearErrors();
			try
			{
				await blockLogin.Show();

				if (forgotPassword)
				{
					// In reset mode the password is blanked and only the email is used; the
					// finally block still hides the overlays after this early return.
					authenticate.Password = "";
					await SendPasswordReset(authenticate.UserName);
					return;
				}

				var authResponse = await Client.PostAsync<ServiceStack.Authenticate, ServiceStack.AuthenticateResponse>("/auth/credentials", authenticate);
				await modalLogin.CloseDialog();
				((HostAuthenticationStateProvider)AuthenticationStateProvider).Reset(true);
				//Force reload so server pages that need to be reloaded from server side (and expect that collections are ready loaded) are ready
				NavigationManager.NavigateTo(NavigationManager.Uri, true);
			}
			catch (ServiceStack.WebServiceException webEx)
			{
				// A two-factor challenge arrives as a WebServiceException whose message equals
				// AuthenticationError.Requires2FA; the login dialog is swapped for the code dialog
				// instead of showing an error. Other errors go to both the two-factor summary and
				// the login validator, since the call may come from either dialog.
				if (webEx.Message == AuthenticationError.Requires2FA)
				{
					await modalLogin.CloseDialog();
					webServiceValidator.ClearErrors();
					errorSummary.ClearErrors();
					await twoFactorDialog.OpenDialog();
				}
				else
				{
					errorSummary?.DisplayErrors(webEx);
					webServiceValidator?.DisplayErrors(webEx);
				}
			}
			finally
			{
				// Both overlays are hidden whichever dialog started the submit; OnTwoFactorInput
				// shows blockTwoFactor before calling in.
				await blockLogin.Hide();
				await blockTwoFactor.Hide();
			}
		}




		public async Task ResetPassword()
		{
			var authState = await AuthenticationStateProvider.GetAuthenticationStateAsync();

			// Signed-out users get the login dialog in reset mode to type their email; signed-in
			// users have the reset sent straight to the address on their identity.
			if (!authState.User.Identity.IsAuthenticated)
			{
				this.ForgotPassword();
				await modalLogin.OpenDialog();
				StateHasChanged();
				return;
			}
			else
			{

				var identity = authState?.User?.Identity as VelvobexIdentity;
				await SendPasswordReset(identity.Email);
			}

		}

		private async Task SendPasswordReset(string emailAddress)
		{
			// NewRegistration false marks a reset of an existing account; the activation link is
			// the app's base URI followed by Account/Activate. The reset-sent notice opens once
			// the post returns without an exception.
			await Client.PostAsync(new ServiceModel.Domain.Authentication.Commands.PasswordResetRequest
			{
				EmailAddress = emailAddress,
				ActivationUrl = NavigationManager.BaseUri + "Account/Activate",
				NewRegistration = false
			});
			await modalLogin.CloseDialog();
			await passwordResetSentDialog.OpenDialog();
		}



		private async Task HandleSettingsValidSubmit()
		{

			// Reached from the settings form for updates and from the terms Agree button for
			// registrations, so for a registration reaching here counts as acceptance and
			// TermsAndConditionsAccepted is set together with the activation link.
			this.showLoginLink = false;
			if (updateUserRequest is RegisterUserRequest)
			{
				((RegisterUserRequest)updateUserRequest).TermsAndConditionsAccepted = true;
				((RegisterUserRequest)updateUserRequest).ActivationUrl = NavigationManager.BaseUri + "Account/Activate";
			}
			settingsWebServiceValidator.ClearErrors();

			try
			{
				await blockSettings.Show();

				if (updateUserRequest is RegisterUserRequest)
				{
					await Client.PostAsync<RegisterUserRequest>((RegisterUserRequest)updateUserRequest);

					await modalRegistrationComplete.OpenDialog();
				}
				else
				{
					await Client.PostAsync<UpdateUserRequest>((UpdateUserRequest)updateUserRequest);
					// After an update the user is reloaded and the provider reset so the changed
					// details take effect.
					await LoadUser();
					((HostAuthenticationStateProvider)AuthenticationStateProvider).Reset(true);
				}

				await modalSettings.CloseDialog();
				// A fresh registration request replaces the submitted one, so no entered values
				// stay in the model.
				updateUserRequest = new RegisterUserRequest();
			}
			catch (ServiceStack.WebServiceException ex)
			{
				// Error code Login sets the flag that makes the form show the login link next to
				// the errors.
				if (ex.ErrorCode == "Login")
				{
					this.showLoginLink = true;
				}
				settingsWebServiceValidator.DisplayErrors(ex);

			}

			finally
			{
				await blockSettings.Hide();
			}
		}

		private async Task OnBuildingChanged(string value)
		{
			// Changing the building makes the level and location invalid, so both are cleared
			// before levels are reloaded; if the new building has exactly one level, GetLevels
			// selects it.
			updateUserRequest.BuildingId = value;
			updateUserRequest.LevelId = null;
			updateUserRequest.LocationId = null;

			await GetLevels();
			StateHasChanged();
		}

		private async Task OnlevelChanged(string value)
		{
			// Changing the level clears the location and reloads locations; if exactly one comes
			// back it is selected.
			updateUserRequest.LevelId = value;
			updateUserRequest.LocationId = null;

			await GetLocations();
			StateHasChanged();
		}


		private async Task GetBuildings()
		{
			// With exactly one building it is selected automatically, so the GetLevels call that
			// follows in SettingsInternal loads that building's levels without user input.
			buildings = await Client.GetAsync<List<BuildingModel>>(new GetBuildings());
			if (buildings.Count == 1)
			{
				updateUserRequest.BuildingId = this.buildings.First().Id;
			}

		}

		private async Task GetCostCentres()
		{
			costCentres = await Client.GetAsync<QueryList<CostCentreModel>>(new GetCostCentres());
		}

		private async Task GetLevels()
		{
			// A blank BuildingId yields null, which hides the level drop down; a single returned
			// level is selected automatically.
			if (string.IsNullOrWhiteSpace(updateUserRequest.BuildingId))
			{
				Levels = null;
			}
			else
			{
				Levels = await Client.GetAsync<List<LevelModel>>(new GetLevels(updateUserRequest.BuildingId));
			}

			if (Levels != null && Levels.Count == 1)
			{
				updateUserRequest.LevelId = Levels.First().Id;
			}
		}

		private async Task GetLocations()
		{
			// Locations need both a building and a level; otherwise the list is null and its drop
			// down hidden.
			if (string.IsNullOrWhiteSpace(updateUserRequest.BuildingId) || string.IsNullOrWhiteSpace(updateUserRequest.LevelId))
			{
				locations = null;
			}
			else
			{
				locations = await Client.GetAsync<List<LocationModel>>(new GetStaffLocations(updateUserRequest.BuildingId, updateUserRequest.LevelId));
			}

			if (locations != null && locations.Count == 1)
			{
				updateUserRequest.LocationId = this.locations.First().Id;
			}
		}


		protected Task<bool> ForgotPassword()
		{
			// Switches the login form into reset mode and clears earlier login errors; the result
			// is always false.
			webServiceValidator?.ClearErrors();
			forgotPassword = true;
			return Task.FromResult(false);
		}

		protected Task<bool> ForgotPasswordFinish()
		{
			// Leaves reset mode and forces a reload of the app's root.
			forgotPassword = false;
			this.NavigationManager.NavigateTo("", true);
			return Task.FromResult(false);
		}

		private async Task ShowTermsAndConditions()
		{
			// Only registrations show the terms; the text is fetched each time and a render
			// requested so the markup is in the dialog before it opens. A null response leaves
			// termsAndConditions null.
			if (updateUserRequest is not RegisterUserRequest)
			{
				return;
			}
			termsAndConditions = (await Client.GetAsync(new GetTermsAndConditions()))?.TermsAndConditions;
			StateHasChanged();
			await modalTermsAndConditions.OpenDialog();
		}


		public void EmailRegisteredError(string emailAddress)
		{
			// Moves from the settings dialog to the login dialog in sign-in mode with the
			// registering email filled in as the user name. The dialog calls are not awaited, so
			// the method returns before they finish.
			this.modalSettings.CloseDialog();
			this.showLoginLink = false;
			this.forgotPassword = false;
			authenticate.UserName = emailAddress;
			modalLogin.OpenDialog();
		}

		public async void OnTwoFactorInput(ChangeEventArgs e)
		{
			// Records each keystroke and submits only when exactly six characters are present;
			// shorter input just updates the field. The code travels in authenticate.AccessToken
			// alongside the user name and password already entered, and the overlay shown here is
			// hidden by HandleValidSubmit's finally block.
			twoFactorCode = e.Value.ToString();
			if (twoFactorCode.Length == 6)
			{
				await blockTwoFactor.Show();
				authenticate.AccessToken = twoFactorCode;
				await HandleValidSubmit();
			}
		}

		public async void ShowLoginModal()
		{
			// Abandons the two-factor step: the code and AccessToken are cleared so the next
			// sign-in posts without the old code, then the code dialog is swapped for the login
			// dialog.
			twoFactorCode = string.Empty;
			authenticate.AccessToken = string.Empty;
			await twoFactorDialog.CloseDialog();
			await modalLogin.OpenDialog();
		}

		#endregion


	}
}
