/*
 * Renders a large modal for editing one level record, building its header, body and footer by hand
 * with RenderTreeBuilder instead of Razor markup. When parameters are set, the level is fetched by
 * Id. If the service returns no item, a new model with a fresh GUID takes its place, and its
 * EditContext is handed to the modal instance. The body shows the form only once that model
 * exists, binding code, description, sort order and data group straight onto it. Save validates
 * through the EditContext, posts a create-or-update command and closes with an OK result; service
 * errors go to the captured WebServiceValidator.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Shared.Components.Administration;
using Velvobex.Portal.Blazor.Shared.Components.Displays;
using Velvobex.Portal.Blazor.Shared.Components.Inputs;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;
using Velvobex.Portal.Blazor.Shared.Extensions;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain.Location.Commands;
using Velvobex.Portal.ServiceModel.Domain.Location.Models;
using Velvobex.Portal.ServiceModel.Domain.Location.Queries;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Velvobex.Portal.Blazor.Modals.Administration.Settings
{
    [StringLocalizerKey("Level")]
    [Modal("Level", ModalSize.Large, null, true, false)]
    public class LevelModal : VelvobexComponentBase
    {
        /// <summary>
        /// Supplied by the enclosing modal host. It is used to register the edit context and to
        /// close the modal after Close or a successful save.
        /// </summary>
        [CascadingParameter] private ModalInstance ModalInstance { get; set; }
        [Parameter]
        public string Id { get; set; }
        [Parameter]
        public bool IsNew { get; set; }

        /// <summary>
        /// Starts over a throwaway LevelModel in OnInitializedAsync and is replaced by one over
        /// levelModel after loading. The EditForm and HandleValidSubmit both read whichever
        /// instance is current.
        /// </summary>
        private EditContext editContext;
        /// <summary>
        /// Stays null until the load in OnParametersSetAsync finishes, which is the condition
        /// BuildBody checks before rendering fields that dereference it.
        /// </summary>
        private LevelModel levelModel;
        /// <summary>
        /// Set by reference capture when the form fields render, so it has a value only after the
        /// form has been shown.
        /// </summary>
        private WebServiceValidator webServiceValidator;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Each section is passed as a RenderFragment delegate, so ModalComponent decides when
            // the header, body and footer methods run.
            builder.OpenComponent<ModalComponent>(0);
            builder.AddAttribute(1, "Header", (RenderFragment)BuildHeader);
            builder.AddAttribute(2, "Body", (RenderFragment)BuildBody);
            builder.AddAttribute(3, "Footer", (RenderFragment)BuildFooter);
            builder.CloseComponent();
        }

        private void BuildHeader(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "h5");
            builder.AddAttribute(1, "class", "modal-title");
            builder.AddContent(2, T["LevelLabel|Level"].Value);
            builder.CloseElement();
        }

        private void BuildBody(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Block>(0);
            builder.AddAttribute(1, "ShowOnLoad", false);
            // Stores the rendered Block in the Block property, which this class assigns but does
            // not declare.
            builder.AddComponentReferenceCapture(2, component => Block = (Block)component);
            builder.CloseComponent();

            // Guards BuildFormFields, which reads levelModel.Code and other members directly and
            // would throw while the model is still loading.
            if (levelModel != null)
            {
                builder.OpenComponent<TabContainer>(3);
                builder.AddAttribute(4, "Tabs", (RenderFragment)BuildDetailsTab);
                builder.CloseComponent();
            }
        }

        private void BuildDetailsTab(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Tab>(0);
            builder.AddAttribute(1, "Title", T["DetailsTitle|Details"].Value);
            builder.AddAttribute(2, "Icon", "far fa-info");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)BuildDetailsForm);
            builder.CloseComponent();
        }

        private void BuildDetailsForm(RenderTreeBuilder builder)
        {
            builder.OpenComponent<EditForm>(0);
            builder.AddAttribute(1, "EditContext", editContext);
            // The EditContext argument is ignored; the fields bind to levelModel and the
            // editContext field rather than to the context parameter.
            builder.AddAttribute(2, "ChildContent", (RenderFragment<EditContext>)(context => BuildFormFields));
            builder.CloseComponent();
        }

        private void BuildFormFields(RenderTreeBuilder builder)
        {
            // DataAnnotationsValidator checks the model's attributes when the EditContext
            // validates. The WebServiceValidator is captured so HandleValidSubmit can clear and
            // show errors returned by the service.
            builder.OpenComponent<DataAnnotationsValidator>(0);
            builder.CloseComponent();
            builder.OpenComponent<WebServiceValidator>(1);
            builder.AddComponentReferenceCapture(2, component => webServiceValidator = (WebServiceValidator)component);
            builder.CloseComponent();
            builder.OpenComponent<ValidationSummary>(3);
            builder.CloseComponent();

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "row");
            // Each helper call gets its own outer sequence (6, 7, 8) and opens a region, so the
            // helpers' inner numbers can restart at 0 without clashing.
            BuildTextField(builder, 6, "col-md-4", T["CodeLabel|Code"].Value, levelModel.Code,
                value => levelModel.Code = value, () => levelModel.Code);
            BuildTextField(builder, 7, "col-md-6", T["DescriptionLabel|Description"].Value, levelModel.Description,
                value => levelModel.Description = value, () => levelModel.Description);
            BuildSortOrderField(builder, 8);
            builder.CloseElement();

            builder.AddMarkupContent(9, "<hr>");

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "row");
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "col-md-12");
            builder.OpenComponent<DataGroupSelect>(14);
            // The select reports a whole DataGroupModel, but OnDataGroupSelected keeps only its
            // Id. The current DataGroupId is passed back in as Id.
            builder.AddAttribute(15, "ValueChanged",
                EventCallback.Factory.Create<Velvobex.Portal.ServiceModel.Domain.DataGroup.Models.DataGroupModel>(this, OnDataGroupSelected));
            builder.AddAttribute(16, "Id", levelModel.DataGroupId);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        private void BuildTextField(RenderTreeBuilder builder, int sequence, string columnClass, string label, string value,
            Action<string> setValue, Expression<Func<string>> valueExpression)
        {
            // A region gives this call its own sequence-number scope, which lets the same helper
            // render the Code and Description fields with identical inner numbers.
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", columnClass);
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "form-group");
            builder.OpenElement(4, "label");
            builder.AddContent(5, label);
            builder.AddContent(6, ":");
            builder.CloseElement();
            builder.OpenComponent<InputText>(7);
            builder.AddAttribute(8, "type", "text");
            builder.AddAttribute(9, "class", "form-control");
            builder.AddAttribute(10, "required", true);
            builder.AddAttribute(11, "Value", value);
            // Writes straight into levelModel through the caller's lambda. Creating the callback
            // with this as receiver makes the modal re-render after each change.
            builder.AddAttribute(12, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            // Lets InputText find the matching field on the EditContext, so its validation state
            // maps to the right property. The same expression is given to ValidationMessage below.
            builder.AddAttribute(13, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.OpenComponent<ValidationMessage<string>>(14);
            builder.AddAttribute(15, "For", valueExpression);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void BuildSortOrderField(RenderTreeBuilder builder, int sequence)
        {
            // Built once and shared by InputNumber and ValidationMessage, so both refer to the
            // same SortOrder field.
            Expression<Func<int>> valueExpression = () => levelModel.SortOrder;

            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-md-2");
            builder.OpenElement(2, "label");
            builder.AddContent(3, T["SortOrderLabel|Sort Order"].Value);
            builder.AddContent(4, ":");
            builder.CloseElement();
            builder.OpenComponent<InputNumber<int>>(5);
            builder.AddAttribute(6, "type", "number");
            builder.AddAttribute(7, "class", "form-control");
            // Shown when the typed text cannot parse as an int. For example, 3000000000 exceeds
            // the int maximum of 2147483647 and fails to parse.
            builder.AddAttribute(8, "ParsingErrorMessage", "Number out of range. Must be below 2,147,483,647");
            builder.AddAttribute(9, "required", true);
            builder.AddAttribute(10, "Value", levelModel.SortOrder);
            builder.AddAttribute(11, "ValueChanged", EventCallback.Factory.Create<int>(this, value => levelModel.SortOrder = value));
            builder.AddAttribute(12, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.OpenComponent<ValidationMessage<int>>(13);
            builder.AddAttribute(14, "For", valueExpression);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void BuildFooter(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "type", "submit");
            builder.AddAttribute(2, "class", "btn btn-success text-white");
            // The EditForm has no OnValidSubmit, so this handler runs validation itself before
            // posting.
            builder.AddAttribute(3, "onclick", new Func<Task<bool>>(HandleValidSubmit));
            builder.AddContent(4, T["Global_Save|Save"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(5, "\n");
            builder.OpenElement(6, "button");
            builder.AddAttribute(7, "type", "button");
            builder.AddAttribute(8, "class", "btn btn-danger text-white");
            // Close uses CloseAsync with no result, whereas a successful save uses ForceCloseAsync
            // with an OK result.
            builder.AddAttribute(9, "onclick", new Func<Task>(() => ModalInstance.CloseAsync()));
            builder.AddContent(10, T["Global_Close|Close"].Value);
            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // Keeps editContext non-null before the level loads. It points at a separate
            // placeholder model and is replaced at the end of the load.
            editContext = new EditContext(new LevelModel());
        }

        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();
            await ExecuteWithSpinner(async () =>
            {
                // Loading happens only while isFirstRender is set, so a later parameter update
                // does not refetch and replace the model being edited.
                if (isFirstRender)
                {
                    var result = await Client.GetAsync(new GetLevelById
                    {
                        LevelId = Id
                    });
                    levelModel = result.Item;

                    // An Id the service does not know yields a new model with a fresh GUID. Saving
                    // then posts that GUID through the same create-or-update command.
                    if (levelModel == null)
                        levelModel = new LevelModel()
                        {
                            Id = Guid.NewGuid().ToString(),
                        };

                    editContext = new EditContext(levelModel);
                    // The context must be rebuilt before this call, because the placeholder from
                    // OnInitializedAsync wraps a different model than the one the fields edit.
                    ModalInstance.SetEditContext(editContext);
                }
            });
        }

        protected async Task<bool> HandleValidSubmit()
        {
            // Clears messages from an earlier failed save before validating again.
            webServiceValidator.ClearErrors();
            if (editContext.Validate())
            {
                try
                {
                    await ExecuteWithSpinner(async () =>
                    {
                        // DataGroupId is sent as null when none is selected; otherwise its string
                        // form is parsed into a Guid.
                        await Client.PostAsync(new CreateUpdateLevel
                        {
                            Id = levelModel.Id,
                            Code = levelModel.Code,
                            Description = levelModel.Description,
                            DataGroupId = levelModel.DataGroupId != null ? Guid.Parse(levelModel.DataGroupId) : null,
                            SortOrder = levelModel.SortOrder
                        });
                    });
                    // Reached only when the post completes without a WebServiceException. The
                    // modal closes and reports true.
                    await ModalInstance.ForceCloseAsync(ModalResult.Ok(true));
                    return true;
                }
                catch (ServiceStack.WebServiceException exception)
                {
                    // A service error keeps the modal open with the server's messages shown and
                    // reports false to the caller.
                    webServiceValidator.DisplayErrors(exception);
                    return false;
                }
            }
            // Validation failure returns without contacting the service.
            return false;
        }

        void OnDataGroupSelected(Velvobex.Portal.ServiceModel.Domain.DataGroup.Models.DataGroupModel dataGroup)
        {
            // Only the group's Id is stored; the next save sends it as DataGroupId.
            levelModel.DataGroupId = dataGroup.Id;
        }

        /// <summary>
        /// Localizer for the visible text in the header, tab title, form labels and footer buttons.
        /// </summary>
        [Inject]
        private IStringLocalizer<LevelModal> T { get; set; }
    }
}
