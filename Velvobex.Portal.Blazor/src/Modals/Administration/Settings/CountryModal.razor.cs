/*
 * Edits one country record inside a modal dialog. OnInitializedAsync gives the form a placeholder
 * context; OnParametersSetAsync then loads the country by Id, or creates a new one when none comes
 * back, and shares its EditContext with the cascading ModalInstance. BuildRenderTree builds the
 * markup by hand as header, body and footer fragments, and the body's form binds each text field
 * straight to countryModel and captures the WebServiceValidator reference. The footer's Save
 * button runs HandleValidSubmit, which posts every field as one CreateUpdateCountry command and
 * then either closes the modal or shows the server's validation errors.
 */
#pragma warning disable

namespace Velvobex.Portal.Blazor.Modals.Administration.Settings {
    using System;
    using System.Linq.Expressions;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Routing;
    using Microsoft.Extensions.Localization;
    using Microsoft.AspNetCore.Components.Forms;
    using ServiceStack;
    using Velvobex.Portal.Blazor.Shared.Extensions;
    using Velvobex.Portal.Blazor.Shared.Infrastructure;
    using Velvobex.Portal.ServiceModel;
    using Velvobex.Portal.ServiceModel.Infrastructure;
    using Velvobex.Portal.ServiceModel.Domain.Country.Commands;
    using Velvobex.Portal.ServiceModel.Domain.Country.Models;
    using Velvobex.Portal.ServiceModel.Domain.Country.Queries;
    using Velvobex.Portal.ServiceModel.Domain.DataGroup.Models;
    using Velvobex.Portal.ServiceModel.Domain.DataGroup.Queries;
    using Velvobex.Portal.ServiceModel.Objects;
    using Velvobex.Portal.Blazor.Shared.Components.Modal;
    using Velvobex.Portal.Blazor.Shared.Components.Administration;
    using Velvobex.Portal.Blazor.Shared.Components;
    using Velvobex.Portal.Blazor.Shared.Components.Displays;
    using Velvobex.Portal.Blazor.Shared.Components.Inputs;
    using Velvobex.Portal.ServiceModel.Attributes;
    
    [Modal("Country", Velvobex.Portal.Blazor.Shared.Components.Modal.ModalSize.Default)]
    [StringLocalizerKey("Country")]
    public class CountryModal : VelvobexComponentBase
    {
        /// <summary>
        /// Supplied by the enclosing modal host; used here to register the edit context and to
        /// close the dialog.
        /// </summary>
        [CascadingParameter] ModalInstance ModalInstance { get; set; }
        /// <summary>
        /// Lookup key for the country; when no record comes back for it, a new country with its own
        /// generated Id is edited instead.
        /// </summary>
        [Parameter] public string Id { get; set; }

        /// <summary>
        /// Stays null until the load finishes, and while it is null BuildBody renders only the
        /// Block component.
        /// </summary>
        CountryModel countryModel;
        EditContext editContext;
        /// <summary>
        /// Filled in by the reference capture in BuildForm, so it is only set once the form has
        /// rendered.
        /// </summary>
        WebServiceValidator webServiceValidator;

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            // Gives editContext a value before the real model is loaded; OnParametersSetAsync
            // replaces it.
            editContext = new EditContext(new CountryModel());
        }

        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();

            await ExecuteWithSpinner(async () =>
            {
                // When isFirstRender is false the load is skipped, so a later parameter update
                // does not overwrite the model the user is editing.
                if (!isFirstRender)
                {
                    return;
                }

                var result = await Client.GetAsync(new GetCountryById { Id = Id });
                countryModel = result.Item;

                // A missing record becomes a create: the new model gets a fresh 36-character Guid
                // string as its Id and IsNew set to true, while the Id parameter is ignored.
                if (countryModel == null)
                {
                    countryModel = new CountryModel { Id = Guid.NewGuid().ToString(), IsNew = true };
                }

                // The context is rebuilt around the loaded model so that validation tracks the
                // same instance that the fields write into.
                editContext = new EditContext(countryModel);

                ModalInstance.SetEditContext(editContext);
            });
        }


        [Inject] IStringLocalizer<CountryModal> T { get; set; }

        protected async Task<bool> HandleValidSubmit()
        {
            webServiceValidator.ClearErrors();
            
            try
            {
                await ExecuteWithSpinner(async() => {
                        // One command serves both create and update and is keyed by
                        // countryModel.Id; the model's ISOAlpha2Code and ISOAlpha3Code map onto
                        // the differently cased IsoAlpha2Code and IsoAlpha3Code.
                        await Client.PostAsync(new CreateUpdateCountry {
                            Id = countryModel.Id,EnglishName = countryModel.EnglishName,NativeName = countryModel.NativeName,IsoAlpha2Code = countryModel.ISOAlpha2Code,IsoAlpha3Code = countryModel.ISOAlpha3Code,Currency = countryModel.Currency,CurrencyCode = countryModel.CurrencyCode,DataGroupId = countryModel.DataGroupId,
                        });
                });

                // The modal closes with an Ok(true) result only after the post has completed
                // without throwing.
                await ModalInstance.ForceCloseAsync(Velvobex.Portal.Blazor.Shared.Components.Modal.Services.ModalResult.Ok(true));
                return true;
            }
            catch (WebServiceException ex)
            {
                // A WebServiceException keeps the dialog open and shows the server's errors
                // through the validator, and the method then returns false; other exception types
                // propagate to the caller.
                webServiceValidator.DisplayErrors(ex);
            }

            return false;
        }

        /// <summary>
        /// The three method groups convert to RenderFragment delegates, so ModalComponent renders
        /// each slot by calling back into this class.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ModalComponent>(0);
            builder.AddAttribute(1, "Header", (RenderFragment)BuildHeader);
            builder.AddAttribute(2, "Body", (RenderFragment)BuildBody);
            builder.AddAttribute(3, "Footer", (RenderFragment)BuildFooter);
            builder.CloseComponent();
        }

        void BuildHeader(RenderTreeBuilder header)
        {
            header.OpenElement(0, "div");
            header.AddAttribute(1, "class", "modal-header header-elements-inline");
            header.OpenElement(2, "h5");
            header.AddAttribute(3, "class", "modal-title");
            header.AddContent(4, T["CountryHeaderLabel|Country"].Value);
            header.CloseElement();
            header.CloseElement();
        }

        void BuildBody(RenderTreeBuilder body)
        {
            // The Block is rendered before the null check so that its reference is captured even
            // while the model is still loading.
            body.OpenComponent<Block>(0);
            body.AddAttribute(1, "ShowOnLoad", false);
            body.AddComponentReferenceCapture(2, value => Block = (Block)value);
            body.CloseComponent();

            if (countryModel == null)
            {
                return;
            }

            body.OpenComponent<TabContainer>(3);
            body.AddAttribute(4, "Tabs", (RenderFragment)(tabs =>
            {
                tabs.OpenComponent<Tab>(0);
                tabs.AddAttribute(1, "Title", "Details");
                tabs.AddAttribute(2, "Icon", "far fa-info");
                tabs.AddAttribute(3, "ChildContent", (RenderFragment)(tab =>
                {
                    tab.OpenComponent<EditForm>(0);
                    tab.AddAttribute(1, "EditContext", editContext);
                    // The lambda ignores the EditContext argument and returns BuildForm as the
                    // fragment; the form reads editContext and countryModel from fields instead.
                    tab.AddAttribute(2, "ChildContent", (RenderFragment<EditContext>)(context => BuildForm));
                    tab.CloseComponent();
                }));
                tabs.CloseComponent();
            }));
            body.CloseComponent();
        }

        void BuildForm(RenderTreeBuilder form)
        {
            // DataAnnotationsValidator checks the model's attributes on the client, and the
            // WebServiceValidator beside it shows errors that the server returned.
            form.OpenComponent<DataAnnotationsValidator>(0);
            form.CloseComponent();
            form.OpenComponent<WebServiceValidator>(1);
            form.AddComponentReferenceCapture(2, value => webServiceValidator = (WebServiceValidator)value);
            form.CloseComponent();
            form.OpenComponent<ValidationSummary>(3);
            form.CloseComponent();

            form.OpenElement(4, "div");
            form.AddAttribute(5, "class", "row");
            // Each field passes the current value, a setter for edits and an expression that
            // InputText and ValidationMessage use to find the model property; the maxLength
            // argument is null here, so no length attribute is added.
            BuildTextField(form, 6, "col-md-5", "EnglishNameLabel|English Name", "form-control", null,
                countryModel.EnglishName, value => countryModel.EnglishName = value, () => countryModel.EnglishName);
            BuildTextField(form, 7, "col-md-6", "NativeNameLabel|Native Name", "form-control", null,
                countryModel.NativeName, value => countryModel.NativeName = value, () => countryModel.NativeName);
            form.CloseElement();

            form.OpenElement(8, "div");
            form.AddAttribute(9, "class", "row");
            BuildTextField(form, 10, "col-md-5", "CurrencyLabel|Currency", "form-control w-75", null,
                countryModel.Currency, value => countryModel.Currency = value, () => countryModel.Currency);
            BuildTextField(form, 11, "col-md-5", "CurrencyCodeLabel|Currency Code", "form-control w-25", null,
                countryModel.CurrencyCode, value => countryModel.CurrencyCode = value, () => countryModel.CurrencyCode);
            form.CloseElement();

            form.OpenElement(12, "div");
            form.AddAttribute(13, "class", "row");
            // The "2" and "3" maxLength strings are passed through to the input as its MaxLength
            // attribute.
            BuildTextField(form, 14, "col-md-5", "ISOAlpha2Label|ISO Alpha 2 Code", "form-control w-25", "2",
                countryModel.ISOAlpha2Code, value => countryModel.ISOAlpha2Code = value, () => countryModel.ISOAlpha2Code);
            BuildTextField(form, 15, "col-md-5", "ISOAlpha3Label|ISO Alpha 3 Code", "form-control w-25", "3",
                countryModel.ISOAlpha3Code, value => countryModel.ISOAlpha3Code = value, () => countryModel.ISOAlpha3Code);
            form.CloseElement();

            form.OpenElement(16, "div");
            form.AddAttribute(17, "class", "row");
            form.OpenElement(18, "div");
            form.AddAttribute(19, "class", "col-md-12");
            form.OpenComponent<DataGroupSelect>(20);
            // Choosing a data group stores only its Id on the model; the current DataGroupId is
            // passed back in so the select can show the existing choice.
            form.AddAttribute(21, "ValueChanged", EventCallback.Factory.Create<DataGroupModel>(this, d => countryModel.DataGroupId = d.Id));
            form.AddAttribute(22, "Id", countryModel.DataGroupId);
            form.CloseComponent();
            form.CloseElement();
            form.CloseElement();
        }

        void BuildTextField(RenderTreeBuilder builder, int sequence, string columnClass, string labelKey, string inputClass, string maxLength,
            string value, Action<string> setValue, Expression<Func<string>> valueExpression)
        {
            // Opening a region gives each call its own sequence space, so the inner numbers 0 to
            // 16 can repeat across fields without clashing in the render diff.
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", columnClass);
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "form-group");
            builder.OpenElement(4, "label");
            builder.AddContent(5, T[labelKey].Value);
            builder.AddContent(6, ":");
            builder.CloseElement();
            builder.OpenComponent<InputText>(7);
            builder.AddAttribute(8, "type", "text");
            builder.AddAttribute(9, "class", inputClass);
            // The attribute is added only when a limit is given; sequence number 10 is simply
            // unused for the other fields.
            if (maxLength != null)
            {
                builder.AddAttribute(10, "MaxLength", maxLength);
            }
            builder.AddAttribute(11, "required", true);
            builder.AddAttribute(12, "Value", value);
            // Creating the callback with this as its receiver makes this component re-render after
            // each edit.
            builder.AddAttribute(13, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.AddAttribute(14, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.OpenComponent<ValidationMessage<string>>(15);
            // It uses the same expression as the input, so messages for that property appear under
            // its field.
            builder.AddAttribute(16, "For", valueExpression);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        void BuildFooter(RenderTreeBuilder footer)
        {
            footer.OpenElement(0, "button");
            footer.AddAttribute(1, "type", "submit");
            footer.AddAttribute(2, "class", "btn btn-success text-white");
            // The EditForm has no submit callback of its own, so saving happens only through this
            // click handler calling HandleValidSubmit.
            footer.AddAttribute(3, "onclick", new Func<Task<bool>>(() => HandleValidSubmit()));
            footer.AddContent(4, T["Global_Save|Save"].Value);
            footer.CloseElement();
            // Adds literal whitespace between the two buttons so they do not sit flush against
            // each other.
            footer.AddMarkupContent(5, "\r\n        ");
            footer.OpenElement(6, "button");
            footer.AddAttribute(7, "type", "button");
            footer.AddAttribute(8, "class", "btn btn-danger text-white");
            // Close calls CloseAsync, while a successful save uses ForceCloseAsync.
            footer.AddAttribute(9, "onclick", new Func<Task>(() => ModalInstance.CloseAsync()));
            footer.AddContent(10, T["Global_Close|Close"].Value);
            footer.CloseElement();
        }
    }
}
