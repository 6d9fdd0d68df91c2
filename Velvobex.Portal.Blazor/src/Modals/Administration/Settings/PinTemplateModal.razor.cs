/*
 * A modal dialog for creating or editing a pin template. When parameters are set, it loads the
 * template whose id is in Id, or starts a new one with a fresh GUID if none is found. It then
 * builds an EditContext over that model and renders a Details tab with code, name, pin type, an
 * optional survey template picker and an icon chooser. The survey picker appears only for Insight
 * pins; its list is fetched whenever that type becomes active. Save posts a
 * CreateUpdatePinTemplate command and closes the modal, and server validation errors are shown
 * through the captured WebServiceValidator.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Shared.Components.Administration;
using Velvobex.Portal.Blazor.Shared.Components.Displays;
using Velvobex.Portal.Blazor.Shared.Components.Inputs;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;
using Velvobex.Portal.Blazor.Shared.Components.Modals;
using Velvobex.Portal.Blazor.Shared.Extensions;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain.Icon.Queries;
using Velvobex.Portal.ServiceModel.Domain.Navigation.Models;
using Velvobex.Portal.ServiceModel.Domain.Pinning.Commands;
using Velvobex.Portal.ServiceModel.Domain.Pinning.Models;
using Velvobex.Portal.ServiceModel.Domain.Pinning.Queries;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;
using Velvobex.Portal.ServiceModel.Domain.Survey.Queries;
using Velvobex.Portal.ServiceModel.Infrastructure;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;
using ServiceStack.Model;
using System.Linq.Expressions;
using static Velvobex.Portal.ServiceModel.Domain.Navigation.Queries.IconSource;

namespace Velvobex.Portal.Blazor.Modals.Administration.Settings;

[ModelModal(typeof(PinTemplateModal))]
[ModalAttribute("Pin Template", ModalSize.ExtraLarge, null, true)]
public class PinTemplateModal : VelvobexComponentBase
{
    /// <summary>
    /// Set to a placeholder context on initialisation and replaced by one over the loaded model
    /// once parameters are set.
    /// </summary>
    private EditContext? _editContext;
    private PinTemplateModel? _pinTemplateModel;
    private List<PinType>? _pinTypes;

    /// <summary>
    /// Reads the model with a null-forgiving operator, so it may only be used after
    /// _pinTemplateModel has been assigned: after the load in OnParametersSetAsync, in the details
    /// tab (rendered only when the model is non-null), and on save.
    /// </summary>
    private bool _enableSurveyTemplates => _pinTemplateModel!.Type == PinType.Insight;
    /// <summary>
    /// Assigned only by LoadSurveyTemplates. It is read for rendering only when the type is
    /// Insight, and each path that makes the type Insight loads it first.
    /// </summary>
    private QueryList<SurveyTemplateModel> _surveyTemplateList { get; set; } = default!;
    /// <summary>
    /// The survey template whose Id is sent on save; it may be the unsaved placeholder entry at
    /// index 0 of the list.
    /// </summary>
    private SurveyTemplateModel? _surveyTemplate { get; set; }

    private WebServiceValidator? _webServiceValidator { get; set; }

    [CascadingParameter] private ModalInstance? _modalInstance { get; set; }

    /// <summary>
    /// Id is the value of the pin template to edit or blank if new pin template
    /// </summary>
    [Parameter]
    public string Id { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Render-tree sequence numbers identify each source position for diffing, so each one
        // stays fixed; the nested fragments continue the numbering.
        builder.OpenComponent<ModalComponent>(0);
        builder.AddAttribute(1, "Header", (RenderFragment)(header =>
        {
            header.OpenElement(2, "h5");
            header.AddAttribute(3, "class", "modal-title");
            header.AddContent(4, (string)T["PinTemplateLabel|Pin Template"]);
            header.CloseElement();
        }));
        builder.AddAttribute(5, "Body", (RenderFragment)(body =>
        {
            body.OpenComponent<Block>(6);
            body.AddAttribute(7, "ShowOnLoad", false);
            // Captures the Block component into the inherited Block property.
            body.AddComponentReferenceCapture(8, value => Block = (Block)value);
            body.CloseComponent();

            // Until the model is loaded the body shows only the Block, so none of the form's
            // null-forgiving accesses run before then.
            if (_pinTemplateModel != null)
            {
                body.OpenComponent<EditForm>(9);
                body.AddAttribute(10, "EditContext", _editContext);
                body.AddAttribute(11, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                {
                    form.OpenComponent<DataAnnotationsValidator>(12);
                    form.CloseComponent();
                    form.OpenComponent<WebServiceValidator>(13);
                    // Keeps a reference so HandleValidSubmit can clear and show server-side
                    // errors.
                    form.AddComponentReferenceCapture(14, value => _webServiceValidator = (WebServiceValidator)value);
                    form.CloseComponent();
                    form.OpenComponent<ValidationSummary>(15);
                    form.CloseComponent();

                    form.OpenComponent<TabContainer>(16);
                    form.AddAttribute(17, "Tabs", (RenderFragment)(tabs =>
                    {
                        tabs.OpenComponent<Tab>(18);
                        tabs.AddAttribute(19, "Title", "Details");
                        tabs.AddAttribute(20, "Icon", "far fa-info");
                        tabs.AddAttribute(21, "ChildContent", (RenderFragment)BuildDetailsTab);
                        tabs.CloseComponent();
                    }));
                    form.CloseComponent();
                }));
                body.CloseComponent();
            }
        }));
        builder.AddAttribute(22, "Footer", (RenderFragment)(footer =>
        {
            footer.OpenElement(23, "button");
            footer.AddAttribute(24, "type", "submit");
            footer.AddAttribute(25, "class", "mb-1 btn btn-success text-white");
            // The save button calls HandleValidSubmit directly; the bool it returns is not used by
            // the click event.
            footer.AddAttribute(26, "onclick", (Func<Task<bool>>)HandleValidSubmit);
            footer.AddContent(27, (string)T["Global_Save|Save"]);
            footer.CloseElement();

            footer.OpenElement(28, "button");
            footer.AddAttribute(29, "type", "button");
            footer.AddAttribute(30, "class", "mb-1 btn btn-danger text-white");
            // Close goes through CloseAsync, whereas a successful save uses ForceCloseAsync.
            footer.AddAttribute(31, "onclick", (Func<Task>)(() => _modalInstance!.CloseAsync()));
            footer.AddContent(32, (string)T["Global_Close|Close"]);
            footer.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Renders the Details tab from the loaded model. Each input writes straight back to the model
    /// through ValueChanged, and ValueExpression/For tie each field to the EditContext's validation
    /// messages.
    /// </summary>
    private void BuildDetailsTab(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "form-group");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "row");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "col-md-4");
        builder.OpenElement(6, "label");
        builder.AddContent(7, (string)T["CodeLabel|Code"]);
        builder.AddContent(8, ":");
        builder.CloseElement();
        builder.OpenComponent<InputText>(9);
        builder.AddAttribute(10, "type", "text");
        builder.AddAttribute(11, "class", "form-control");
        builder.AddAttribute(12, "required", true);
        builder.AddAttribute(13, "Value", _pinTemplateModel!.Code);
        builder.AddAttribute(14, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _pinTemplateModel!.Code = value));
        builder.AddAttribute(15, "ValueExpression", (Expression<Func<string>>)(() => _pinTemplateModel!.Code));
        builder.CloseComponent();
        builder.OpenComponent<ValidationMessage<string>>(16);
        builder.AddAttribute(17, "For", (Expression<Func<string>>)(() => _pinTemplateModel!.Code));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "col-md-8");
        builder.OpenElement(20, "label");
        builder.AddContent(21, (string)T["NameLabel|Name"]);
        builder.AddContent(22, ":");
        builder.CloseElement();
        builder.OpenComponent<InputText>(23);
        builder.AddAttribute(24, "type", "text");
        builder.AddAttribute(25, "class", "form-control");
        builder.AddAttribute(26, "required", true);
        builder.AddAttribute(27, "Value", _pinTemplateModel.Name);
        builder.AddAttribute(28, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _pinTemplateModel!.Name = value));
        builder.AddAttribute(29, "ValueExpression", (Expression<Func<string>>)(() => _pinTemplateModel!.Name));
        builder.CloseComponent();
        builder.OpenComponent<ValidationMessage<string>>(30);
        builder.AddAttribute(31, "For", (Expression<Func<string>>)(() => _pinTemplateModel!.Name));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();

        builder.AddMarkupContent(32, "<hr>");

        builder.OpenElement(33, "div");
        builder.AddAttribute(34, "class", "row");

        builder.OpenElement(35, "div");
        builder.AddAttribute(36, "class", "col-md-4");
        builder.OpenElement(37, "label");
        builder.AddContent(38, (string)T["PinTypeLabel|Pin Type"]);
        builder.AddContent(39, ":");
        builder.CloseElement();
        // The select offers _pinTypes, which excludes None, and routes changes through
        // OnSelectPinType so that choosing Insight also loads survey templates.
        builder.OpenComponent<DynamicSelect<PinType>>(40);
        builder.AddAttribute(41, "FieldName", "PinType");
        builder.AddAttribute(42, "SelectedItem", _pinTemplateModel.Type);
        builder.AddAttribute(43, "Items", _pinTypes);
        builder.AddAttribute(44, "OnSelectedItemChanged", EventCallback.Factory.Create<PinType>(this, pt => OnSelectPinType(pt)));
        builder.AddAttribute(45, "DefaultText", (string)T["SelectPinTypeLabel|Select Pin Type..."]);
        builder.AddAttribute(46, "Item", (RenderFragment<PinType>)(pt => item => item.AddContent(47, pt)));
        builder.CloseComponent();
        builder.OpenComponent<ValidationMessage<PinType>>(48);
        builder.AddAttribute(49, "For", (Expression<Func<PinType>>)(() => _pinTemplateModel!.Type));
        builder.CloseComponent();
        builder.CloseElement();

        // Shown only for Insight pins, so the survey template list is known to be loaded here.
        if (_enableSurveyTemplates)
        {
            builder.OpenElement(50, "div");
            builder.AddAttribute(51, "class", "col-md-8");
            builder.AddContent(52, ModelListModalLink<SurveyTemplatesModel>((string)T["SurveyTemplateLabel|Survey Template"] + ":"));
            builder.OpenComponent<DynamicSelect<SurveyTemplateModel>>(53);
            builder.AddAttribute(54, "FieldName", "SurveyTemplate");
            builder.AddAttribute(55, "SelectedItem", _surveyTemplate);
            builder.AddAttribute(56, "Items", _surveyTemplateList.Results);
            builder.AddAttribute(57, "OnSelectedItemChanged", EventCallback.Factory.Create<SurveyTemplateModel>(this, st => OnSelectSurveyTemplate(st)));
            builder.AddAttribute(58, "DefaultText", (string)T["SelectSurveyTemplateLabel|Select Survey Template..."]);
            // Case-insensitive match on the name; templates whose name is blank or whitespace
            // never match. For example, a search of "sat" matches a template named "Satisfaction".
            builder.AddAttribute(59, "SearchFilter", (Func<SurveyTemplateModel, string, bool>)((st, search) =>
                !string.IsNullOrWhiteSpace(st.Name) && st.Name.ToUpper().Contains(search.ToUpper())));
            builder.AddAttribute(60, "Item", (RenderFragment<SurveyTemplateModel>)(st => item => item.AddContent(61, st?.Name)));
            builder.CloseComponent();
            builder.OpenComponent<ValidationMessage<string>>(62);
            // Validation messages attach to the model's SurveyTemplateId, although the select
            // writes to _surveyTemplate, whose Id is copied into the command only on save.
            builder.AddAttribute(63, "For", (Expression<Func<string>>)(() => _pinTemplateModel!.SurveyTemplateId));
            builder.CloseComponent();
            builder.CloseElement();
        }

        builder.CloseElement();

        builder.OpenElement(64, "div");
        builder.AddAttribute(65, "class", "row mt-3");
        builder.OpenElement(66, "div");
        builder.AddAttribute(67, "class", "col-md-2");
        builder.OpenElement(68, "label");
        builder.OpenElement(69, "button");
        builder.AddAttribute(70, "type", "button");
        builder.AddAttribute(71, "class", "mb-1 mr-1 btn btn-primary text-white");
        builder.AddAttribute(72, "onclick", (Action)(() => OnChangeIcon()));
        builder.AddContent(73, (string)T["ChangeIcon|Change Icon"]);
        builder.CloseElement();
        builder.CloseElement();

        // The preview appears only after an icon is set, either from the loaded template or
        // through OnChangeIcon.
        if (_pinTemplateModel.Icon != null)
        {
            builder.OpenElement(74, "div");
            builder.AddAttribute(75, "style", "width:75px;height:75px;");
            builder.OpenElement(76, "img");
            // The image URL is built from a GetCustomIconPicture request for the icon's id.
            builder.AddAttribute(77, "src", Client.GetUrl(new GetCustomIconPicture { Id = _pinTemplateModel.Icon.Id }));
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        // A throwaway context over an empty model, so _editContext is non-null before the real
        // model is loaded.
        _editContext = new EditContext(new PinTemplateModel());
    }

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();

        await ExecuteWithSpinner(async () =>
        {
            // Loading runs only when the inherited isFirstRender flag is set, so later parameter
            // updates do not reload the model or replace the user's edits.
            if (isFirstRender)
            {
                QueryList<PinTemplateModel>? pinTemplinesResult = await Client.GetAsync<QueryList<PinTemplateModel>>(new GetPinTemplates { PinTemplateId = Id });
                // The query filters by Id; an empty result means a new template, which gets a new
                // GUID and IsNew = true.
                if (pinTemplinesResult.Results.Count > 0)
                    _pinTemplateModel = pinTemplinesResult.Results.First();
                else
                    _pinTemplateModel = new PinTemplateModel
                    {
                        Id = Guid.NewGuid().ToString(),
                        IsNew = true
                    };

                // Evaluated after the model is assigned; a loaded template of Insight type gets
                // its survey template list and current selection here.
                if (_enableSurveyTemplates)
                {
                    await LoadSurveyTemplates();

                    if (_pinTemplateModel != null)
                    {
                        if (_pinTemplateModel.SurveyTemplateId != null)
                        {
                            // A stored survey template is fetched on its own by id rather than
                            // looked up in the freshly loaded list.
                            var surveyTemplateResult = await Client.GetAsync<QuerySingleton<SurveyTemplateModel>>(new GetSurveyTemplate { SurveyTemplateId = _pinTemplateModel.SurveyTemplateId });
                            _surveyTemplate = surveyTemplateResult.Item;
                        }
                        else
                        {
                            // Without a stored id, the selection falls back to the placeholder
                            // that LoadSurveyTemplates inserts at index 0.
                            _surveyTemplate = _surveyTemplateList.Results[0];
                        }
                    }
                }

                // None is left out so the user cannot pick it. It remains the value a
                // model can hold before a type is chosen.
                _pinTypes = Enum.GetValues(typeof(PinType))
                    .Cast<PinType>()
                    .Where(pt => pt != PinType.None)
                    .ToList();

                // Rebuilt over the loaded model so the form, its validators and its inputs all
                // refer to the same instance.
                _editContext = new EditContext(_pinTemplateModel!);

                // Passes the same context to the cascading modal instance.
                _modalInstance!.SetEditContext(_editContext);
            }
        });
    }

    /// <summary>
    /// Handle the click of the save button.
    /// </summary>
    /// <returns>If the save was successful, returns true.</returns>
    protected async Task<bool> HandleValidSubmit()
    {
        /* If you need it, this is the code to remove server side errors
           Doing so will allow you to take action again and get server side validation again*/
        _webServiceValidator!.ClearErrors();

        // Set only on the two paths below; any exception other than WebServiceException propagates
        // out of the method.
        bool successful;

        try
        {
            await ExecuteWithSpinner(async () =>
            {
                // Only the listed fields are sent. SurveyTemplateId is included only for Insight
                // pins and is otherwise null, so changing away from Insight drops the link on
                // save.
                await Client.PostAsync(new CreateUpdatePinTemplate
                {
                    Id = _pinTemplateModel!.Id,
                    Name = _pinTemplateModel.Name,
                    Code = _pinTemplateModel.Code,
                    Type = _pinTemplateModel.Type,
                    Icon = _pinTemplateModel.Icon,
                    SurveyTemplateId = _enableSurveyTemplates ? _surveyTemplate?.Id : null
                });

            });

            // The modal is closed only after the post returns without throwing.
            await _modalInstance!.ForceCloseAsync(ModalResult.Ok(false));

            successful = true;
        }
        catch (Exception ex) when (ex is WebServiceException webServiceException)
        {
            // Server-side validation errors are shown in the form, and the modal stays open for
            // another attempt.
            _webServiceValidator!.DisplayErrors(webServiceException);
            successful = false;
        }

        return successful;
    }

    /// <summary>
    /// Sets the type on the model first, so _enableSurveyTemplates is already true for Insight by
    /// the time the list is loaded.
    /// </summary>
    private async Task OnSelectPinType(PinType type)
    {
        _pinTemplateModel!.Type = type;

        if (type == PinType.Insight)
        {
            await LoadSurveyTemplates();
        }
    }

    private async Task LoadSurveyTemplates()
    {
        // A new list is fetched on every call, so each reload replaces the earlier list together
        // with its placeholder.
        _surveyTemplateList = await Client.GetAsync<QueryList<SurveyTemplateModel>>(new GetSurveyTemplates());
        // The placeholder has only a Name, so it is never stored as a real template; it sits at
        // index 0, where OnParametersSetAsync uses it as the default selection.
        _surveyTemplateList.Results.Insert(0, new SurveyTemplateModel { Name = T["SelectSurveyTemplate|Select Survey Template..."] });
    }

    private async Task OnSelectSurveyTemplate(SurveyTemplateModel surveyTemplate)
    {
        // The selection is kept before the reload; it is the instance from the previous list, not
        // from the newly fetched one.
        _surveyTemplate = surveyTemplate;
        await LoadSurveyTemplates();
    }

    private async void OnChangeIcon()
    {
        // Opens the icon selector limited to the Custom icon source, passing the current icon as
        // the starting value.
        var modalResult = await ShowModal<IconSelectorModal>(new { Source = Custom, Icon = _pinTemplateModel!.Icon });
        // A null result or null Data leaves the current icon as it is; otherwise Data is expected
        // to be an IconModel.
        if (modalResult?.Data != null)
        {
            var data = (IconModel)modalResult.Data;
            _pinTemplateModel.Icon = data;
        }
    }
}
