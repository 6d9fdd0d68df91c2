/*
 * Renders and saves a customer's security settings in an administration modal with three tabs:
 * password rules, SAML sign-in and OIDC sign-in. On the first parameter pass the component fetches
 * the current configuration with a GetSecurityConfiguration query, wraps it in an EditContext and
 * hands that context to the enclosing modal instance. Until the fetch finishes, the render tree
 * holds only a Block and an empty container. Each tab builder lays out Bootstrap grid markup and
 * hands every input to one of four helper methods, which bind a model property through a setter
 * lambda and a matching expression. OnSave validates the shared EditContext, posts an
 * UpdateSecurityConfiguration command built from the model, and closes the modal with an Ok
 * result.
 */
using System;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Localization;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain.Customer.Commands;
using Velvobex.Portal.ServiceModel.Domain.Customer.Queries;
using Velvobex.Portal.ServiceModel.Domain.Security.Models;
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Shared.Components.Administration;
using Velvobex.Portal.Blazor.Shared.Components.Displays;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Command;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;
using Velvobex.Portal.Blazor.Shared.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Logging;

namespace Velvobex.Portal.Blazor.Modals.Administration.Customer
{
    /// <summary>
    /// The Authorize attribute admits a user who holds either of the two listed roles, because a
    /// comma in Roles means any one of them. The AdministrationModal attribute lists the same two
    /// role names through nameof.
    /// </summary>
    [StringLocalizerKey("Security")]
    [AdministrationModal("Security", "Customer", "lock", ModalSize.Default, true, new[] { nameof(Role.GodMode), nameof(Role.KingMode) }, true, false)]
    [Authorize(Roles = "GodMode,KingMode")]
    public class SecurityModal : AdministrationComponent
    {
        // Passed to each InputNumber as its ParsingErrorMessage, so it appears whenever typed text
        // can't be parsed as an int. For example, 3000000000 is larger than int.MaxValue
        // (2,147,483,647) and fails to parse. Non-numeric text fails the same way and shows this
        // same message.
        private const string NumberOutOfRangeMessage = "Number out of range. Must be below 2,147,483,647";

        // The EditContext that the EditForm renders with and that OnSave validates.
        // OnInitializedAsync sets it to a context over a fresh model. OnParametersSetAsync then
        // replaces it with one over the loaded model, and that context is the one shared with the
        // modal.
        private EditContext _editContext;

        // Null until the first OnParametersSetAsync finishes loading. BuildRenderTree checks it,
        // so the tab builders, which dereference it without a null check, only run once data
        // exists.
        private SecurityConfiguration SecurityConfigurationModel { get; set; }

        // Supplied by an enclosing component as a cascading value. It receives the EditContext
        // after the load and is closed by OnSave.
        [CascadingParameter]
        private ModalInstance ModalInstance { get; set; }

        // Builds the markup by hand instead of from a Razor template. The Block is emitted on
        // every render and its instance is captured into Block. The EditForm appears only once the
        // model is loaded, so during the fetch only the Block and the empty wrapper are in the
        // tree.
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers in this method are fixed per call site, so Blazor's diff can match
            // frames across renders. The conditional form keeps its numbers whether or not it is
            // present.
            builder.OpenComponent<Block>(0);
            builder.AddAttribute(1, "ShowOnLoad", false);
            builder.AddComponentReferenceCapture(2, value => Block = (Block)value);
            builder.CloseComponent();

            builder.OpenElement(3, "cssIsolationContainer");
            if (SecurityConfigurationModel != null)
            {
                builder.OpenComponent<EditForm>(4);
                builder.AddAttribute(5, "EditContext", _editContext);
                // The lambda ignores the EditContext argument and returns BuildForm as a
                // RenderFragment. The form body therefore reads the model through this component's
                // property, not through the context it is given.
                builder.AddAttribute(6, "ChildContent", (RenderFragment<EditContext>)(context => BuildForm));
                builder.CloseComponent();
            }
            builder.CloseElement();
        }

        // Emits the form body in a fixed order. First, the DataAnnotationsValidator attaches
        // data-annotation validation to the EditContext that EditForm cascades, which is what lets
        // _editContext.Validate() in OnSave check the model's attributes. Next, the summary lists
        // every validation message above the tabs. Last comes the tab container.
        private void BuildForm(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DataAnnotationsValidator>(0);
            builder.CloseComponent();
            builder.OpenComponent<ValidationSummary>(1);
            builder.CloseComponent();
            builder.OpenComponent<TabContainer>(2);
            // Tabs takes a plain RenderFragment, so BuildTabs is cast from a method group.
            builder.AddAttribute(3, "Tabs", (RenderFragment)BuildTabs);
            builder.CloseComponent();
        }

        // Each AddTab call wraps its tab in a region keyed by the 0, 1 or 2 passed here. That lets
        // the inner sequence numbers in AddTab restart at zero for every tab without clashing
        // during diffing.
        private void BuildTabs(RenderTreeBuilder builder)
        {
            AddTab(builder, 0, T["SecurityField|Security"], "far fa-lock", BuildSecurityTab);
            AddTab(builder, 1, T["SAMLField|SAML"], "fa fa-sign-in-alt", BuildSamlTab);
            AddTab(builder, 2, T["OIDCField|OIDC"], "fa-brands fa fa-openid", BuildOidcTab);
        }

        // Lays out the password policy in groups separated by hr markup. Sequence numbers rise
        // from 0 to 56 across the method. Each helper call takes one number and renumbers from
        // zero inside its own region.
        private void BuildSecurityTab(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "form-group");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "row mb-1");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "col-lg-4");
            // Checkbox ids such as this one are literals that also feed the label's for attribute.
            // Each id must stay unique across all three tabs, or a label would toggle the wrong
            // input.
            AddCheckbox(builder, 6, "useAdvancedSecurity", T["UseAdvancedSecurityField|Use advanced security"],
                SecurityConfigurationModel.UseAdvancedSecurity,
                value => SecurityConfigurationModel.UseAdvancedSecurity = value,
                () => SecurityConfigurationModel.UseAdvancedSecurity);
            builder.CloseElement();
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "col-lg-4");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "row");
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "col");
            // This checkbox sits in a nested row and col inside the second col-lg-4 column, one
            // level deeper than the checkbox beside it.
            AddCheckbox(builder, 13, "useEnhancedAlgorithm", T["UseEnhancedPasswordAlgorithmField|Use enhanced password algorithm."],
                SecurityConfigurationModel.UseEnhancedPasswordAlgorithm,
                value => SecurityConfigurationModel.UseEnhancedPasswordAlgorithm = value,
                () => SecurityConfigurationModel.UseEnhancedPasswordAlgorithm);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            // These five closes unwind, innermost first, the inner col, the inner row, the outer
            // col-lg-4, the row mb-1 and the form-group.
            builder.CloseElement();

            builder.AddMarkupContent(14, "<hr>");

            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "form-group");
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "row mb-1");
            // Each AddNumberField emits its own col-lg-4 column, so three calls fill one
            // twelve-unit Bootstrap row. The two rows below keep the same grouping of three.
            AddNumberField(builder, 19,
                T["MinimumRequiredPasswordLengthLabel|Minimum required password length"],
                T["MinimumRequiredPasswordLengthField.|Minimum required password length."],
                SecurityConfigurationModel.MinRequiredPasswordLength,
                value => SecurityConfigurationModel.MinRequiredPasswordLength = value,
                () => SecurityConfigurationModel.MinRequiredPasswordLength);
            AddNumberField(builder, 20,
                T["MaximumSequenceOfAlphanumericCharactersLabel|Maximum sequence of alphanumeric characters"],
                T["MaximumSequenceOfAlphanumericCharactersField|Maximum sequence of alphanumeric characters."],
                SecurityConfigurationModel.MaxAlphabeticalCharacters,
                value => SecurityConfigurationModel.MaxAlphabeticalCharacters = value,
                () => SecurityConfigurationModel.MaxAlphabeticalCharacters);
            AddNumberField(builder, 21,
                T["MaximumRepeatedCharactersLabel|Maximum repeated characters"],
                T["MaximumRepeatedCharactersField|Maximum repeated characters."],
                SecurityConfigurationModel.MaxDuplicateCharacters,
                value => SecurityConfigurationModel.MaxDuplicateCharacters = value,
                () => SecurityConfigurationModel.MaxDuplicateCharacters);
            builder.CloseElement();
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "row mb-1");
            AddNumberField(builder, 24,
                T["MaximumHistoricPasswordsToRetainLabel|Maximum historic passwords to retain"],
                T["MaximumHistoricPasswordsToRetainField|Maximum historic passwords to retain."],
                SecurityConfigurationModel.MaxHistoricPasswords,
                value => SecurityConfigurationModel.MaxHistoricPasswords = value,
                () => SecurityConfigurationModel.MaxHistoricPasswords);
            AddNumberField(builder, 25,
                T["MaximumInvalidPasswordAttemptsLabel|Maximum invalid password attempts."],
                T["MaximumInvalidPasswordAttemptsField|Maximum invalid password attempts."],
                SecurityConfigurationModel.MaxInvalidPasswordAttempts,
                value => SecurityConfigurationModel.MaxInvalidPasswordAttempts = value,
                () => SecurityConfigurationModel.MaxInvalidPasswordAttempts);
            AddNumberField(builder, 26,
                T["MinimumRequiredNonAlphanumericCharactersLabel|Minimum Required Non-Alphanumeric Characters."],
                T["MinimumRequiredNonAlphanumericCharacters|Minimum required non alphanumeric characters."],
                SecurityConfigurationModel.MinRequiredNonAlphanumericCharacters,
                value => SecurityConfigurationModel.MinRequiredNonAlphanumericCharacters = value,
                () => SecurityConfigurationModel.MinRequiredNonAlphanumericCharacters);
            builder.CloseElement();
            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "row mb-1");
            AddNumberField(builder, 29,
                T["MinimumNumberOfCharacterGroupsRequiredLabel|Minimum number of character groups required."],
                T["MinimumNumberOfCharacterGroupsRequiredField|Minimum number of character groups required."],
                SecurityConfigurationModel.MinCharacterGroupsRequired,
                value => SecurityConfigurationModel.MinCharacterGroupsRequired = value,
                () => SecurityConfigurationModel.MinCharacterGroupsRequired);
            // Unlike the other number fields, the placeholder here is a units word from the
            // Global_Days key instead of a second copy of the label.
            AddNumberField(builder, 30,
                T["PasswordExpiryInDays|PasswordExpiryInDays."],
                T["Global_Days|days"],
                SecurityConfigurationModel.PasswordExpiryInDays,
                value => SecurityConfigurationModel.PasswordExpiryInDays = value,
                () => SecurityConfigurationModel.PasswordExpiryInDays);
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(31, "<hr>");

            // This form-group is not closed before the hr. The keyboard-combination row, the hr
            // and the text-area group all nest inside it, and the last close at the end of the
            // method ends it. Adding or removing a close anywhere in between changes that nesting.
            builder.OpenElement(32, "div");
            builder.AddAttribute(33, "class", "form-group");
            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "row mb-1");
            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "class", "col-lg-4");
            AddCheckbox(builder, 38, "mustContainUppercase", T["MustContainUpperCaseLettersField|Must contain upper case letters."],
                SecurityConfigurationModel.MustContainUpperCaseLetters,
                value => SecurityConfigurationModel.MustContainUpperCaseLetters = value,
                () => SecurityConfigurationModel.MustContainUpperCaseLetters);
            builder.CloseElement();
            builder.OpenElement(39, "div");
            builder.AddAttribute(40, "class", "col-lg-4");
            AddCheckbox(builder, 41, "mustContainLowercase", T["MustContainLowerCaseLetters|Must contain lower case letters."],
                SecurityConfigurationModel.MustContainLowerCaseLetters,
                value => SecurityConfigurationModel.MustContainLowerCaseLetters = value,
                () => SecurityConfigurationModel.MustContainLowerCaseLetters);
            builder.CloseElement();
            builder.OpenElement(42, "div");
            builder.AddAttribute(43, "class", "col-lg-4");
            AddCheckbox(builder, 44, "mustContainNumbers", T["MustContainNumbersLabel|Must contain numbers."],
                SecurityConfigurationModel.MustContainBase10Digits,
                value => SecurityConfigurationModel.MustContainBase10Digits = value,
                () => SecurityConfigurationModel.MustContainBase10Digits);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(45, "div");
            builder.AddAttribute(46, "class", "row");
            builder.OpenElement(47, "div");
            builder.AddAttribute(48, "class", "col-lg-8");
            // The localized label is fetched once and used both as visible text and as the hover
            // title. This is the only checkbox that passes a title.
            string disallowKeyboardLabel = T["DisallowKeyboardCombinationPasswordsE.g.QWERTYLabel|Disallow keyboard combination passwords e.g. QWERTY."];
            AddCheckbox(builder, 49, "disallowQwerty", disallowKeyboardLabel,
                SecurityConfigurationModel.DisallowKeyboardCombinationPasswords,
                value => SecurityConfigurationModel.DisallowKeyboardCombinationPasswords = value,
                () => SecurityConfigurationModel.DisallowKeyboardCombinationPasswords,
                disallowKeyboardLabel);
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(50, "<hr>");

            builder.OpenElement(51, "div");
            builder.AddAttribute(52, "class", "form-group");
            builder.OpenElement(53, "div");
            builder.AddAttribute(54, "class", "row mb-1");
            // A null type tells AddTextAreaField to add no type attribute. Rows is passed as the
            // string "8".
            AddTextAreaField(builder, 55, "col-lg-4",
                T["PasswordWordExclusionsLabel|Password word exclusions (word(s) per line)."],
                null, "8",
                SecurityConfigurationModel.PasswordWordExclusions,
                value => SecurityConfigurationModel.PasswordWordExclusions = value,
                () => SecurityConfigurationModel.PasswordWordExclusions);
            // The "col" class instead of a fixed width lets this text area take whatever grid
            // space the row has left after the col-lg-4 area beside it.
            AddTextAreaField(builder, 56, "col",
                T["DomainsUsersCanRegisterAnAccountFromTheseEmailDomainsLabel|Domains users can register an account from these email domains."],
                null, "8",
                SecurityConfigurationModel.ValidUserEmailDomains,
                value => SecurityConfigurationModel.ValidUserEmailDomains = value,
                () => SecurityConfigurationModel.ValidUserEmailDomains);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        // Lays out the SAML switches, then the domain in its own group, then the endpoint, the
        // issuer and four certificate text areas. The last six each sit in their own full-width
        // row inside one form-group.
        private void BuildSamlTab(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "form-group");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "row mb-1");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "col-lg-4");
            AddCheckbox(builder, 6, "samlEnabled", T["SAMLEnabledLabel|SAML Enabled."],
                SecurityConfigurationModel.SamlEnabled,
                value => SecurityConfigurationModel.SamlEnabled = value,
                () => SecurityConfigurationModel.SamlEnabled);
            builder.CloseElement();
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "col-lg-4");
            AddCheckbox(builder, 9, "forceSAML", T["ForceSAMLField|Force users to use SAML Login. (Ensure users are setup before enabling this.)"],
                SecurityConfigurationModel.ForceSamlLogin,
                value => SecurityConfigurationModel.ForceSamlLogin = value,
                () => SecurityConfigurationModel.ForceSamlLogin);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(10, "<hr>");

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "form-group");
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "row mb-1");
            // In this tab and the OIDC tab, the same localized string serves as both label and
            // placeholder for each text field.
            string domainLabel = T["VelvobexDomainUNameLabel|Velvobex Domain Name."];
            AddTextField(builder, 15, "col", domainLabel, domainLabel,
                SecurityConfigurationModel.Domain,
                value => SecurityConfigurationModel.Domain = value,
                () => SecurityConfigurationModel.Domain);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "form-group");
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "row mb-1");
            string endpointLabel = T["SAMLEndpointURLLabel|SAML Endpoint URL."];
            AddTextField(builder, 20, "col", endpointLabel, endpointLabel,
                SecurityConfigurationModel.SamlEndpoint,
                value => SecurityConfigurationModel.SamlEndpoint = value,
                () => SecurityConfigurationModel.SamlEndpoint);
            builder.CloseElement();
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "row mb-1");
            string issuerLabel = T["SAMLIssuerIDLabel|SAML Issuer ID."];
            AddTextField(builder, 23, "col", issuerLabel, issuerLabel,
                SecurityConfigurationModel.SamlIssuerId,
                value => SecurityConfigurationModel.SamlIssuerId = value,
                () => SecurityConfigurationModel.SamlIssuerId);
            builder.CloseElement();
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "row mb-1");
            // The certificate areas pass "text" as their type, so unlike the password-tab areas
            // they carry a type attribute. They also get ten rows instead of eight.
            AddTextAreaField(builder, 26, "col",
                T["SAMLSignatureValidationCertificates|SAML Signature Validation Certificates."],
                "text", "10",
                SecurityConfigurationModel.SamlCertificate,
                value => SecurityConfigurationModel.SamlCertificate = value,
                () => SecurityConfigurationModel.SamlCertificate);
            builder.CloseElement();
            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "row mb-1");
            AddTextAreaField(builder, 29, "col",
                T["SAMLPublicSigningCertificateLabel|SAML Public Signing Certificate."],
                "text", "10",
                SecurityConfigurationModel.SamlSigningCertificate,
                value => SecurityConfigurationModel.SamlSigningCertificate = value,
                () => SecurityConfigurationModel.SamlSigningCertificate);
            builder.CloseElement();
            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "row mb-1");
            AddTextAreaField(builder, 32, "col",
                T["SAMLPrivateSigningCertificateLabel|SAML Private Signing Certificate."],
                "text", "10",
                SecurityConfigurationModel.SamlSigningPrivateCertificate,
                value => SecurityConfigurationModel.SamlSigningPrivateCertificate = value,
                () => SecurityConfigurationModel.SamlSigningPrivateCertificate);
            builder.CloseElement();
            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "row mb-1");
            AddTextAreaField(builder, 35, "col",
                T["SAMLEncryptionCertificateLabel|SAML Encryption Certificate."],
                "text", "10",
                SecurityConfigurationModel.SamlEncryptionCertificate,
                value => SecurityConfigurationModel.SamlEncryptionCertificate = value,
                () => SecurityConfigurationModel.SamlEncryptionCertificate);
            builder.CloseElement();
            builder.CloseElement();
        }

        // Lays out the OIDC switches, then the authority on a half-width row, then client ID,
        // secret and user ID claim sharing one row at col-lg-4 each.
        private void BuildOidcTab(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "form-group");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "row mb-1");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "col-lg-4");
            AddCheckbox(builder, 6, "oidcEnabled", T["OIDCEnabledLabel|OIDC Enabled."],
                SecurityConfigurationModel.OidcEnabled,
                value => SecurityConfigurationModel.OidcEnabled = value,
                () => SecurityConfigurationModel.OidcEnabled);
            builder.CloseElement();
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "col-lg-4");
            AddCheckbox(builder, 9, "forceOIDC", T["ForceOIDCField|Force users to use OIDC Login. (Ensure users are setup before enabling this.)"],
                SecurityConfigurationModel.ForceOidcLogin,
                value => SecurityConfigurationModel.ForceOidcLogin = value,
                () => SecurityConfigurationModel.ForceOidcLogin);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(10, "<hr>");

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "form-group");
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "row mb-1");
            string authorityLabel = T["OIDCAuthorityLabel|OIDC Authority."];
            AddTextField(builder, 15, "col-lg-6", authorityLabel, authorityLabel,
                SecurityConfigurationModel.OidcAuthority,
                value => SecurityConfigurationModel.OidcAuthority = value,
                () => SecurityConfigurationModel.OidcAuthority);
            builder.CloseElement();
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "row mb-1");
            string clientIdLabel = T["OIDCClientIDLabel|OIDC Client ID."];
            AddTextField(builder, 18, "col-lg-4", clientIdLabel, clientIdLabel,
                SecurityConfigurationModel.OidcClientId,
                value => SecurityConfigurationModel.OidcClientId = value,
                () => SecurityConfigurationModel.OidcClientId);
            string secretLabel = T["OIDCSecretLabel|OIDC Secret."];
            AddTextField(builder, 19, "col-lg-4", secretLabel, secretLabel,
                SecurityConfigurationModel.OidcSecret,
                value => SecurityConfigurationModel.OidcSecret = value,
                () => SecurityConfigurationModel.OidcSecret);
            string userIdClaimLabel = T["OIDCUserIDClaimLabel|OIDC User ID Claim."];
            AddTextField(builder, 20, "col-lg-4", userIdClaimLabel, userIdClaimLabel,
                SecurityConfigurationModel.OidcUserIdClaim,
                value => SecurityConfigurationModel.OidcUserIdClaim = value,
                () => SecurityConfigurationModel.OidcUserIdClaim);
            builder.CloseElement();
            builder.CloseElement();
        }

        // Static, since it uses only its arguments. The region keyed by sequence gives each Tab
        // component its own numbering space. Title and icon pass straight through as Tab
        // parameters, and content becomes the tab body.
        private static void AddTab(RenderTreeBuilder builder, int sequence, string title, string icon, RenderFragment content)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<Tab>(0);
            builder.AddAttribute(1, "Title", title);
            builder.AddAttribute(2, "Icon", icon);
            builder.AddAttribute(3, "ChildContent", content);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        // Renders one styled checkbox with its label. The value parameter sets the current state.
        // setValue is wrapped in an EventCallback with this component as receiver, so a toggle
        // writes the model and then re-renders this component. valueExpression must point at the
        // same property, because InputBase requires it and uses it to identify the field for
        // validation. title is optional and only the keyboard-combination checkbox passes one.
        private void AddCheckbox(RenderTreeBuilder builder, int sequence, string id, string label, bool value,
            Action<bool> setValue, Expression<Func<bool>> valueExpression, string title = null)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "custom-control mob-custom-control custom-checkbox");
            builder.OpenComponent<InputCheckbox>(2);
            builder.AddAttribute(3, "class", "custom-control-input");
            builder.AddAttribute(4, "id", id);
            builder.AddAttribute(5, "Value", value);
            builder.AddAttribute(6, "ValueChanged", EventCallback.Factory.Create(this, setValue));
            builder.AddAttribute(7, "ValueExpression", valueExpression);
            builder.CloseComponent();
            // The label comes after the input and targets it by id. That is the sibling order the
            // custom-control-input and custom-control-label classes are styled for.
            builder.OpenElement(8, "label");
            builder.AddAttribute(9, "class", "custom-control-label");
            builder.AddAttribute(10, "for", id);
            builder.AddAttribute(11, "title", title);
            builder.AddContent(12, label);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        // Renders a labelled integer input in a fixed col-lg-4 column. InputNumber<int> parses the
        // typed text and passes the result to setValue. Text that doesn't parse keeps the previous
        // value and records NumberOutOfRangeMessage as a validation message. The ValidationMessage
        // below uses the same expression, so only messages for this property appear under the
        // field.
        private void AddNumberField(RenderTreeBuilder builder, int sequence, string label, string placeholder, int value,
            Action<int> setValue, Expression<Func<int>> valueExpression)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-lg-4");
            builder.OpenElement(2, "label");
            builder.AddAttribute(3, "class", "col-form-label");
            builder.AddContent(4, label);
            builder.CloseElement();
            builder.OpenComponent<InputNumber<int>>(5);
            builder.AddAttribute(6, "type", "number");
            builder.AddAttribute(7, "class", "form-control");
            builder.AddAttribute(8, "ParsingErrorMessage", NumberOutOfRangeMessage);
            builder.AddAttribute(9, "placeholder", placeholder);
            builder.AddAttribute(10, "Value", value);
            builder.AddAttribute(11, "ValueChanged", EventCallback.Factory.Create(this, setValue));
            builder.AddAttribute(12, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.OpenComponent<ValidationMessage<int>>(13);
            builder.AddAttribute(14, "For", valueExpression);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseRegion();
        }

        // Works like AddNumberField, except that the caller picks the column class and there is no
        // per-field ValidationMessage. Messages for text fields therefore appear only in the
        // form's ValidationSummary.
        private void AddTextField(RenderTreeBuilder builder, int sequence, string columnClass, string label, string placeholder,
            string value, Action<string> setValue, Expression<Func<string>> valueExpression)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", columnClass);
            builder.OpenElement(2, "label");
            builder.AddAttribute(3, "class", "col-form-label");
            builder.AddContent(4, label);
            builder.CloseElement();
            builder.OpenComponent<InputText>(5);
            builder.AddAttribute(6, "class", "form-control");
            builder.AddAttribute(7, "placeholder", placeholder);
            builder.AddAttribute(8, "Value", value);
            builder.AddAttribute(9, "ValueChanged", EventCallback.Factory.Create(this, setValue));
            builder.AddAttribute(10, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseRegion();
        }

        // Renders a labelled multi-line input. The type attribute is added only when a type is
        // given. When type is null, sequence 6 is simply skipped, which Blazor accepts because
        // sequence numbers only need to rise within the region. cols is always "8", whatever the
        // column width.
        private void AddTextAreaField(RenderTreeBuilder builder, int sequence, string columnClass, string label, string type, string rows,
            string value, Action<string> setValue, Expression<Func<string>> valueExpression)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", columnClass);
            builder.OpenElement(2, "label");
            builder.AddAttribute(3, "class", "col-form-label");
            builder.AddContent(4, label);
            builder.CloseElement();
            builder.OpenComponent<InputTextArea>(5);
            if (type != null)
            {
                builder.AddAttribute(6, "type", type);
            }
            builder.AddAttribute(7, "class", "form-control");
            builder.AddAttribute(8, "rows", rows);
            builder.AddAttribute(9, "cols", "8");
            builder.AddAttribute(10, "Value", value);
            builder.AddAttribute(11, "ValueChanged", EventCallback.Factory.Create(this, setValue));
            builder.AddAttribute(12, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseRegion();
        }

        // Runs before the first OnParametersSetAsync and points _editContext at a context over a
        // fresh model, so the field is not null from then on. The form isn't rendered with this
        // context, because SecurityConfigurationModel is still null.
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            _editContext = new EditContext(new SecurityConfiguration());
        }

        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();

            // The isFirstRender check keeps the fetch to the pass where the flag holds. Later
            // parameter updates therefore don't reload the data and overwrite unsaved edits.
            if (isFirstRender)
            {
                SecurityConfigurationModel = await Client.GetAsync(new GetSecurityConfiguration());
                // The new context must wrap the same instance the tabs bind to, or Validate in
                // OnSave would check a different object from the one being edited. ModalInstance
                // receives this same context right after.
                _editContext = new EditContext(SecurityConfigurationModel);
                ModalInstance.SetEditContext(_editContext);
            }
        }

        // Runs the base save first, then validates and posts inside ExecuteWithSpinner. When
        // Validate returns false, nothing is sent, the modal stays open, and the messages show in
        // the summary.
        public override async Task OnSave()
        {
            await base.OnSave();

            await ExecuteWithSpinner(async () =>
            {
                if (_editContext.Validate())
                {
                    // Copies each command property from the model. AllowFingerprintAuthentication,
                    // PasswordExpiryNoticePeriodInDays and MustContainNonAlphaNumericCharacters
                    // have no inputs in the tabs, so they are sent back with the values the query
                    // loaded, unchanged.
                    await Client.PostAsync(new UpdateSecurityConfiguration()
                    {
                        UseAdvancedSecurity = SecurityConfigurationModel.UseAdvancedSecurity,
                        AllowFingerprintAuthentication = SecurityConfigurationModel.AllowFingerprintAuthentication,
                        UseEnhancedPasswordAlgorithm = SecurityConfigurationModel.UseEnhancedPasswordAlgorithm,
                        MaxDuplicateCharacters = SecurityConfigurationModel.MaxDuplicateCharacters,
                        MaxAlphabeticalCharacters = SecurityConfigurationModel.MaxAlphabeticalCharacters,
                        MinRequiredPasswordLength = SecurityConfigurationModel.MinRequiredPasswordLength,
                        MinRequiredNonAlphanumericCharacters = SecurityConfigurationModel.MinRequiredNonAlphanumericCharacters,
                        MaxInvalidPasswordAttempts = SecurityConfigurationModel.MaxInvalidPasswordAttempts,
                        MaxHistoricPasswords = SecurityConfigurationModel.MaxHistoricPasswords,
                        PasswordExpiryNoticePeriodInDays = SecurityConfigurationModel.PasswordExpiryNoticePeriodInDays,
                        PasswordExpiryInDays = SecurityConfigurationModel.PasswordExpiryInDays,
                        PasswordWordExclusions = SecurityConfigurationModel.PasswordWordExclusions,
                        DisallowKeyboardCombinationPasswords = SecurityConfigurationModel.DisallowKeyboardCombinationPasswords,
                        MustContainUpperCaseLetters = SecurityConfigurationModel.MustContainUpperCaseLetters,
                        MustContainLowerCaseLetters = SecurityConfigurationModel.MustContainLowerCaseLetters,
                        MustContainBase10Digits = SecurityConfigurationModel.MustContainBase10Digits,
                        MustContainNonAlphaNumericCharacters = SecurityConfigurationModel.MustContainNonAlphaNumericCharacters,
                        MinCharacterGroupsRequired = SecurityConfigurationModel.MinCharacterGroupsRequired,
                        ValidUserEmailDomains = SecurityConfigurationModel.ValidUserEmailDomains,
                        SamlEnabled = SecurityConfigurationModel.SamlEnabled,
                        ForceSamlLogin = SecurityConfigurationModel.ForceSamlLogin,
                        Domain = SecurityConfigurationModel.Domain,
                        SamlEndpoint = SecurityConfigurationModel.SamlEndpoint,
                        SamlIssuerId = SecurityConfigurationModel.SamlIssuerId,
                        SamlCertificate = SecurityConfigurationModel.SamlCertificate,
                        SamlSigningCertificate = SecurityConfigurationModel.SamlSigningCertificate,
                        SamlEncryptionCertificate = SecurityConfigurationModel.SamlEncryptionCertificate,
                        SamlSigningPrivateCertificate = SecurityConfigurationModel.SamlSigningPrivateCertificate,
                        OidcEnabled = SecurityConfigurationModel.OidcEnabled,
                        OidcAuthority = SecurityConfigurationModel.OidcAuthority,
                        OidcClientId = SecurityConfigurationModel.OidcClientId,
                        OidcSecret = SecurityConfigurationModel.OidcSecret,
                        OidcUserIdClaim = SecurityConfigurationModel.OidcUserIdClaim,
                        ForceOidcLogin = SecurityConfigurationModel.ForceOidcLogin,
                    });

                    // Reached only when PostAsync completes without throwing. Closes the modal
                    // with an Ok result carrying true.
                    await ModalInstance.ForceCloseAsync(ModalResult.Ok(true));
                }
            });
        }
    }
}
