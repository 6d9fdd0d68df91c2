/*
 * Shows a Blazor modal, built in code rather than markup, for creating or editing a billing
 * configuration. It loads contact and project lists from the web service and posts the edited
 * model back. OnParametersSetAsync fetches contacts and then projects, and seeds the selected
 * contact and project from the model. BuildRenderTree shows a loading heading until the model and
 * both lists exist, then an EditForm whose body comes from BuildFormContent and its field helpers.
 * The two dropdown choices are kept apart from the model and copied into it only on a valid
 * submit. That submit either closes the modal with Ok(true) or shows the server's validation
 * errors in place.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.AspNetCore.Authorization;
using Microsoft.JSInterop;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;
using Velvobex.Portal.Blazor.Shared.Extensions;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Domain.Billing.Commands;
using Velvobex.Portal.ServiceModel.Domain.Billing.Models;
using Velvobex.Portal.ServiceModel.Types.Billing;
using Serilog;
using ServiceStack;
using Velvobex.Portal.ServiceModel.Domain.Billing.Queries;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.Blazor.Shared.Components.Inputs;

namespace Velvobex.Portal.Blazor.Modals.Billing;

[StringLocalizerKey("BillingConfiguration")]
public class BillingConfigurationModal : VelvobexComponentBase
{
    /// <summary>
    /// Assigned by the component reference capture in BuildFormContent, so it stays null until the
    /// form has rendered once; CreateUpdateBillingConfiguration dereferences it and runs only from
    /// the rendered form.
    /// </summary>
    private WebServiceValidator webServiceValidator;
    private EditContext editForm;

    /// <summary>
    /// Cascaded by the modal host; the Close button closes it with Cancel and a successful save
    /// closes it with Ok(true).
    /// </summary>
    [CascadingParameter] private ModalInstance ModalInstance { get; set;}

    /// <summary>
    /// Input bindings assign straight into this object's properties, so every edit changes the
    /// instance the caller passed in, before any save.
    /// </summary>
    [Parameter]
    public BillingConfigurationModel model { get; set; }

    /// <summary>
    /// Changes only the heading, the submit icon and the submit label; both modes post the same
    /// UpdateBillingConfiguration request.
    /// </summary>
    [Parameter]
    public bool newBillingConfiguration { get; set; }

    [Inject] private IStringLocalizer<BillingConfigurationModal> T { get; set; }
    [Inject] private NavigationManager NavigationManager { get; set; }
    [Inject] private IJSRuntime JSRuntime { get; set; }
    [Inject] private Velvobex.Portal.ServiceModel.Infrastructure.JsonHttpClient Client { get; set; }

    /// <summary>
    /// Null until LoadContacts completes, and that null keeps the form hidden behind the loading
    /// heading.
    /// </summary>
    private QueryList<FreeAgentContactModel> contacts { get; set; }

    /// <summary>
    /// The contact shown in the dropdown, kept apart from model.Contact until submit; a placeholder
    /// instance with only OrgName set stands for "nothing chosen".
    /// </summary>
    private FreeAgentContactModel selectedContactModel { get; set; }

    /// <summary>
    /// Null until LoadProjects completes; like contacts, it gates whether the form renders.
    /// </summary>
    private QueryList<FreeAgentProjectModel> projects { get; set; }

    /// <summary>
    /// The project shown in the dropdown, copied into model.Project only on submit; a placeholder
    /// with only Name set means no choice.
    /// </summary>
    private FreeAgentProjectModel selectedProjectModel { get; set; }

    /// <summary>
    /// Sequence numbers are fixed literals so the renderer can match frames between renders; the
    /// two branches use separate numbers (10 to 13 and 14) so switching from loading to the form is
    /// seen as a replacement.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "modal-content 100vh");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "card-header header-elements-inline");
        builder.OpenElement(4, "h4");
        builder.AddAttribute(5, "class", "card-title");
        builder.AddContent(6, newBillingConfiguration ? "Create" : "Edit");
        builder.AddContent(7, " Billing Configuration");
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "card-body");
        // OnParametersSetAsync awaits both loads, so the first render normally lands here with
        // null lists and shows the loading heading until loading finishes.
        if (model != null && projects != null && contacts != null)
        {
            builder.OpenComponent<EditForm>(10);
            builder.AddAttribute(11, "Model", model);
            // OnValidSubmit fires only after the form's validators pass; the Task<bool> the
            // handler returns is used only as a Task, so its bool is ignored here.
            builder.AddAttribute(12, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, new Func<Task>(CreateUpdateBillingConfiguration)));
            // The EditContext argument is ignored and BuildFormContent is returned as the
            // fragment, so the form body reads model directly.
            builder.AddAttribute(13, "ChildContent", (RenderFragment<EditContext>)(editContext => BuildFormContent));
            builder.CloseComponent();
        }
        else
        {
            builder.AddMarkupContent(14, "<h4 class=\"card-title text-center mt-5 mb-5\">Loading...</h4>");
        }
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// The validators come first so that ValidationSummary and the per-field ValidationMessage
    /// components show both data-annotation errors and errors pushed in from server responses.
    /// </summary>
    private void BuildFormContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DataAnnotationsValidator>(0);
        builder.CloseComponent();
        builder.OpenComponent<WebServiceValidator>(1);
        // Runs after the component is created and stores it in webServiceValidator, which the
        // submit handler uses to clear and display server errors.
        builder.AddComponentReferenceCapture(2, value => webServiceValidator = (WebServiceValidator)value);
        builder.CloseComponent();
        builder.OpenComponent<ValidationSummary>(3);
        builder.CloseComponent();
        builder.OpenElement(4, "fieldset");

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "form-group row");
        // Passing true adds type="text" to the input; the industry field further down passes false
        // and leaves the attribute off.
        AddTextField(builder, 7, "col-md-4", T["NameTitle|Name:"], model.Name, value => model.Name = value, () => model.Name, true);
        AddBillingTypeField(builder, 8, T["BillingType1|Billing Type 1:"], model.BillingType1, value => model.BillingType1 = value, () => model.BillingType1);
        AddBillingTypeField(builder, 9, T["BillingType2|Billing Type 2:"], model.BillingType2, value => model.BillingType2 = value, () => model.BillingType2);
        builder.CloseElement();

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "row");
        AddBillingTypeField(builder, 12, T["BillingType3|Billing Type 3:"], model.BillingType3, value => model.BillingType3 = value, () => model.BillingType3);
        AddBillingTypeField(builder, 13, T["BillingType4|Billing Type 4:"], model.BillingType4, value => model.BillingType4 = value, () => model.BillingType4);
        AddBillingTypeField(builder, 14, T["BillingType5|Billing Type 5:"], model.BillingType5, value => model.BillingType5 = value, () => model.BillingType5);
        builder.CloseElement();

        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "form-group row");
        // The content lambda numbers its own frames from 0 because it is a separate
        // RenderFragment, placed into the label wrapper by AddField.
        AddField(builder, 17, "col-md-4", T["StartDate|Start Date:"], content =>
        {
            content.OpenComponent<InputDateRange>(0);
            content.AddAttribute(1, "class", "form-control");
            // The minimum and maximum span the whole DateTimeOffset range, so the picker puts no
            // limit on the start date.
            content.AddAttribute(2, "MinDate", (DateTimeOffset?)DateTimeOffset.MinValue);
            content.AddAttribute(3, "MaxDate", (DateTimeOffset?)DateTimeOffset.MaxValue);
            content.AddAttribute(4, "SingleDate", true);
            content.AddAttribute(5, "ShowTime", false);
            content.AddAttribute(6, "StartDate", model.StartDate);
            content.AddAttribute(7, "StartDateChanged", EventCallback.Factory.Create<DateTimeOffset?>(this, value => model.StartDate = value));
            content.AddAttribute(8, "StartDateExpression", (Expression<Func<DateTimeOffset?>>)(() => model.StartDate));
            content.CloseComponent();
            AddValidationMessage(content, 9, () => model.StartDate);
        });
        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "col-md-4");
        builder.OpenElement(20, "label");
        builder.AddContent(21, (string)T["IsPA|Is Pa"]);
        builder.CloseElement();
        builder.OpenElement(22, "div");
        builder.AddAttribute(23, "class", "custom-control custom-checkbox");
        builder.OpenComponent<InputCheckbox>(24);
        builder.AddAttribute(25, "class", "custom-control-input");
        // This id is matched by the for attribute of the empty label added after it, which ties
        // that styled label to the checkbox.
        builder.AddAttribute(26, "id", "pa_checkbox");
        builder.AddAttribute(27, "Value", model.IsPA);
        builder.AddAttribute(28, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => model.IsPA = value));
        builder.AddAttribute(29, "ValueExpression", (Expression<Func<bool>>)(() => model.IsPA));
        builder.CloseComponent();
        AddValidationMessage(builder, 30, () => model.IsPA);
        builder.AddMarkupContent(31, "<label class=\"custom-control-label\" for=\"pa_checkbox\"></label>");
        builder.CloseElement();
        builder.CloseElement();
        AddTextField(builder, 32, "col-md-4", T["PublishedAppName|Published App Name:"], model.PublishedAppName, value => model.PublishedAppName = value, () => model.PublishedAppName, true);
        builder.CloseElement();

        builder.OpenElement(33, "div");
        builder.AddAttribute(34, "class", "form-group");
        builder.OpenElement(35, "div");
        builder.AddAttribute(36, "class", "row");
        AddField(builder, 37, "col-md-6", T["PaymentMethod|Payment Method:"], content =>
            AddSelect(content, 0, model.PaymentMethod, value => model.PaymentMethod = value, () => model.PaymentMethod, options =>
            {
                // Each option's value is the enum member itself, rendered as its name, while the
                // visible text is its description, so model.PaymentMethod stores the name; the
                // billing type selects instead store the description.
                foreach (PaymentType paymentType in Enum.GetValues(typeof(PaymentType)))
                {
                    options.OpenElement(0, "option");
                    options.AddAttribute(1, "value", paymentType);
                    options.AddContent(2, paymentType.ToDescription());
                    options.CloseElement();
                }
            }));
        AddContactField(builder, 38);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(39, "div");
        builder.AddAttribute(40, "class", "form-group");
        builder.OpenElement(41, "div");
        builder.AddAttribute(42, "class", "row");
        AddProjectField(builder, 43);
        // textType is false, so no type attribute is set and InputText renders with its own
        // default.
        AddTextField(builder, 44, "col-md-6", T["IndustryClassification|Industry Classification:"], model.IndustryClassification, value => model.IndustryClassification = value, () => model.IndustryClassification, false);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(45, "div");
        builder.AddAttribute(46, "class", "form-group");
        builder.OpenElement(47, "div");
        builder.AddAttribute(48, "class", "row");
        AddField(builder, 49, "col-md-12", T["Notes|Notes:"], content =>
        {
            content.OpenComponent<InputTextArea>(0);
            content.AddAttribute(1, "class", "form-control");
            content.AddAttribute(2, "rows", "3");
            content.AddAttribute(3, "cols", "3");
            content.AddAttribute(4, "Value", model.Notes);
            content.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<string>(this, value => model.Notes = value));
            content.AddAttribute(6, "ValueExpression", (Expression<Func<string>>)(() => model.Notes));
            content.CloseComponent();
            AddValidationMessage(content, 7, () => model.Notes);
        });
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(50, "div");
        builder.AddAttribute(51, "class", "form-group row d-flex justify-content-between");
        builder.OpenElement(52, "div");
        builder.AddAttribute(53, "class", "col");
        builder.OpenElement(54, "div");
        builder.AddAttribute(55, "class", "text-right");
        builder.OpenElement(56, "button");
        builder.AddAttribute(57, "type", "submit");
        builder.AddAttribute(58, "class", "btn btn-primary text-right text-white mr-1");
        builder.OpenElement(59, "i");
        // Builds "far fa-plus " when creating and "far fa-save " when editing.
        builder.AddAttribute(60, "class", "far fa-" + (newBillingConfiguration ? "plus" : "save") + " ");
        builder.CloseElement();
        builder.AddContent(61, " ");
        builder.AddContent(62, (string)(newBillingConfiguration ? T["CreateVisitorButton|Create"] : T["SaveVisitorButton|Save"]));
        builder.CloseElement();
        builder.OpenElement(63, "button");
        builder.AddAttribute(64, "type", "button");
        builder.AddAttribute(65, "class", "btn btn-primary text-right text-white");
        // A plain button, so it never submits the form; it closes with Cancel and posts nothing,
        // though any values typed so far are already in model through the bindings.
        builder.AddAttribute(66, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ModalInstance.CloseAsync(ModalResult.Cancel())));
        builder.AddContent(67, "Close");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// OpenRegion gives the helper its own sequence space, so it can be called at any outer
    /// sequence number while its inner frames always run from 0 to 6.
    /// </summary>
    private void AddField(RenderTreeBuilder builder, int sequence, string columnClass, string label, RenderFragment content)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", columnClass);
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "form-group");
        builder.OpenElement(4, "label");
        builder.AddContent(5, label);
        builder.CloseElement();
        builder.AddContent(6, content);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// value is read when the fragment is built; because the change callback targets this
    /// component, each edit re-renders it and passes the updated model value back in.
    /// </summary>
    private void AddTextField(RenderTreeBuilder builder, int sequence, string columnClass, string label, string value, Action<string> setValue, Expression<Func<string>> valueExpression, bool textType)
    {
        AddField(builder, sequence, columnClass, label, content =>
        {
            content.OpenComponent<InputText>(0);
            if (textType)
            {
                content.AddAttribute(1, "type", "text");
            }
            content.AddAttribute(2, "class", "form-control");
            content.AddAttribute(3, "Value", value);
            // Creating the callback with this as receiver makes the component re-render after
            // setValue runs.
            content.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            content.AddAttribute(5, "ValueExpression", valueExpression);
            content.CloseComponent();
            AddValidationMessage(content, 6, valueExpression);
        });
    }

    /// <summary>
    /// Every billing type select lists all BillingType members, and both the option value and its
    /// text are the member's description, so the bound string field holds that description.
    /// </summary>
    private void AddBillingTypeField(RenderTreeBuilder builder, int sequence, string label, string value, Action<string> setValue, Expression<Func<string>> valueExpression)
    {
        AddField(builder, sequence, "col-md-4", label, content =>
        {
            AddSelect(content, 0, value, setValue, valueExpression, options =>
            {
                foreach (BillingType billingType in Enum.GetValues(typeof(BillingType)))
                {
                    options.OpenElement(0, "option");
                    options.AddAttribute(1, "value", billingType.ToDescription());
                    options.AddContent(2, billingType.ToDescription());
                    options.CloseElement();
                }
            });
            // The message sits at sequence 1, after the select's region at 0, inside the same
            // field wrapper.
            AddValidationMessage(content, 1, valueExpression);
        });
    }

    /// <summary>
    /// Wraps InputSelect&lt;string&gt; in a region so callers can pass any outer sequence; options
    /// supplies the option elements as ChildContent.
    /// </summary>
    private void AddSelect(RenderTreeBuilder builder, int sequence, string value, Action<string> setValue, Expression<Func<string>> valueExpression, RenderFragment options)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<InputSelect<string>>(0);
        builder.AddAttribute(1, "class", "form-control");
        builder.AddAttribute(2, "Value", value);
        builder.AddAttribute(3, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
        builder.AddAttribute(4, "ValueExpression", valueExpression);
        builder.AddAttribute(5, "ChildContent", options);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// The For expression names the model property whose messages from the form's EditContext this
    /// component displays.
    /// </summary>
    private static void AddValidationMessage<TValue>(RenderTreeBuilder builder, int sequence, Expression<Func<TValue>> field)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<ValidationMessage<TValue>>(0);
        builder.AddAttribute(1, "For", field);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Renders the searchable contact picker in a half-width column; without a contact list only
    /// the empty wrapper divs are emitted.
    /// </summary>
    private void AddContactField(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "col-md-6");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "form-group");
        if (contacts != null)
        {
            builder.OpenElement(4, "label");
            builder.AddContent(5, (string)T["ContactId|Contact Id:"]);
            builder.CloseElement();
            // Runs on every render: swaps the selection for the loaded item with the same Id, so
            // the picker gets an instance from its own Items; with no match it becomes a labelled
            // placeholder. selectedContactModel must be non-null here, which OnParametersSetAsync
            // ensures.
            selectedContactModel = contacts.Results.FirstOrDefault(t => t.Id == selectedContactModel.Id)
                ?? new FreeAgentContactModel
                {
                    OrgName = T["SelectContact|Select Contact..."]
                };
            builder.OpenComponent<DynamicSelect<FreeAgentContactModel>>(6);
            builder.AddAttribute(7, "FieldName", "ContactId");
            builder.AddAttribute(8, "SelectedItem", selectedContactModel);
            builder.AddAttribute(9, "Items", (IEnumerable<FreeAgentContactModel>)contacts.Results);
            builder.AddAttribute(10, "OnSelectedItemChanged", EventCallback.Factory.Create<FreeAgentContactModel>(this, ToggleContact));
            // Matching ignores case by upper-casing both sides; contacts with a blank OrgName
            // never match, even for empty search text, while for empty text every contact with a
            // name does.
            builder.AddAttribute(11, "SearchFilter", (Func<FreeAgentContactModel, string, bool>)((item, text) =>
                !string.IsNullOrWhiteSpace(item.OrgName) && item.OrgName.ToUpper().Contains(text.ToUpper())));
            builder.AddAttribute(12, "Item", (RenderFragment<FreeAgentContactModel>)(item => itemBuilder => itemBuilder.AddContent(0, item.OrgName)));
            builder.CloseComponent();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Mirrors AddContactField for projects, matching on ProjectId and showing and searching by
    /// Name.
    /// </summary>
    private void AddProjectField(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "col-md-6");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "form-group");
        if (projects != null)
        {
            builder.OpenElement(4, "label");
            builder.AddContent(5, (string)T["ProjectId|Project Id:"]);
            builder.CloseElement();
            selectedProjectModel = projects.Results.FirstOrDefault(t => t.ProjectId == selectedProjectModel.ProjectId)
                ?? new FreeAgentProjectModel
                {
                    Name = T["SelectProject|Select Project..."]
                };
            builder.OpenComponent<DynamicSelect<FreeAgentProjectModel>>(6);
            builder.AddAttribute(7, "FieldName", "ProjectId");
            builder.AddAttribute(8, "SelectedItem", selectedProjectModel);
            builder.AddAttribute(9, "Items", (IEnumerable<FreeAgentProjectModel>)projects.Results);
            builder.AddAttribute(10, "OnSelectedItemChanged", EventCallback.Factory.Create<FreeAgentProjectModel>(this, ToggleProject));
            builder.AddAttribute(11, "SearchFilter", (Func<FreeAgentProjectModel, string, bool>)((item, text) =>
                !string.IsNullOrWhiteSpace(item.Name) && item.Name.ToUpper().Contains(text.ToUpper())));
            builder.AddAttribute(12, "Item", (RenderFragment<FreeAgentProjectModel>)(item => itemBuilder => itemBuilder.AddContent(0, item.Name)));
            builder.CloseComponent();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Runs whenever parameters are set, so both lists are fetched again each time, one after the
    /// other; the selections are then reset to empty instances and taken from the model's Contact
    /// and Project when present.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        await LoadContacts();
        await LoadProjects();

        // Empty instances rather than null, so the render-time lookups and the submit handler can
        // read their id properties even when model is null.
        selectedProjectModel = new();
        selectedContactModel = new();

        if (model != null)
        {
            selectedContactModel = (model.Contact != null) ? model.Contact : new();

            selectedProjectModel = (model.Project != null) ? model.Project : new();
        }
    }

    /// <summary>
    /// Bound as the form's valid-submit handler; it returns true after a successful save and false
    /// when the service rejects the request.
    /// </summary>
    public async Task<bool> CreateUpdateBillingConfiguration()
    {
        // Clears server errors left from an earlier attempt so only this attempt's messages
        // appear.
        webServiceValidator.ClearErrors();

        try
        {
            // Copies both the chosen objects and their ids into the model; a placeholder choice
            // carries its default id.
            model.Contact = selectedContactModel;
            model.ContactId = selectedContactModel.Id;
            model.Project = selectedProjectModel;
            model.ProjectId = selectedProjectModel.ProjectId;

            // The same update request is sent whether the configuration is new or existing.
            await Client.PostAsync<UpdateBillingConfiguration>(new UpdateBillingConfiguration
            {
                model = model
            });

            // Reached only when the post did not throw, so the caller receives Ok(true) only after
            // a save.
            await ModalInstance.CloseAsync(ModalResult.Ok(true));

            return true;
        }
        catch (WebServiceException ex)
        {
            // Shows the service's errors in the form and leaves the modal open; exceptions of
            // other types are not caught here.
            webServiceValidator.DisplayErrors(ex);
        }

        return false;
    }

    /// <summary>
    /// Replaces the whole contact list with the service result; the query object sets no filter in
    /// this code.
    /// </summary>
    public async Task LoadContacts()
    {
        contacts = await Client.GetAsync<QueryList<FreeAgentContactModel>>(new GetFreeAgentContacts());
    }

    /// <summary>
    /// Replaces the whole project list in the same way as LoadContacts.
    /// </summary>
    public async Task LoadProjects()
    {
        projects = await Client.GetAsync<QueryList<FreeAgentProjectModel>>(new GetFreeAgentProjects());
    }
    
    /// <summary>
    /// Inside this method, model is the parameter and hides the component's billing model. Choosing
    /// the project that is already selected clears the choice to a placeholder; any other project
    /// becomes the selection.
    /// </summary>
    private void ToggleProject(FreeAgentProjectModel model)
    {
        selectedProjectModel = (selectedProjectModel.ProjectId == model.ProjectId) 
            ? new FreeAgentProjectModel
            {
                Name = T["SelectProject|Select Project..."]
            } 
            : model;
    }
    
    /// <summary>
    /// Same toggle for contacts, compared by Id: picking the current contact again clears it,
    /// otherwise the picked contact is stored; model here is the parameter, not the billing model.
    /// </summary>
    private void ToggleContact(FreeAgentContactModel model)
    {
        selectedContactModel = (selectedContactModel.Id == model.Id) 
            ? new FreeAgentContactModel
            {
                OrgName = T["SelectContact|Select Contact..."]
            } 
            : model;
    }
}
