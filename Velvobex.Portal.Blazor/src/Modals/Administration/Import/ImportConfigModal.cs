/*
 * Shows a modal dialog for editing one import configuration: its name, public flag, data group and
 * raw JSON config text. OnParametersSetAsync loads the record by Id through the service client and
 * binds an EditContext to it. If no record comes back, it starts a new model with a fresh GUID
 * instead. Until that load finishes, the body renders only the Block. The form's inputs write
 * straight into importConfigModel. The footer's Save button sends those fields as a
 * CreateUpdateImportConfig request, then closes the modal with an Ok result on success or shows
 * the server's errors in the form when a WebServiceException is thrown.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using ServiceStack;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Models;
using Velvobex.Portal.ServiceModel.Domain.Import.Commands;
using Velvobex.Portal.ServiceModel.Domain.Import.Models;
using Velvobex.Portal.ServiceModel.Domain.Import.Queries;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Shared.Components.ClipboardService;
using Velvobex.Portal.Blazor.Shared.Components.Displays;
using Velvobex.Portal.Blazor.Shared.Components.Inputs;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;
using Velvobex.Portal.Blazor.Shared.Extensions;
using Velvobex.Portal.Blazor.Shared.Infrastructure;

namespace Velvobex.Portal.Blazor.Modals.Administration.Import
{
    [StringLocalizerKey("ImportConfig")]
    public class ImportConfigModal : VelvobexComponentBase
    {
        /// <summary>
        /// Cascaded by the modal host. It is used to register the EditContext, to close the dialog
        /// from the Close button, and to force-close it with a result after a successful save.
        /// </summary>
        [CascadingParameter] private ModalInstance ModalInstance { get; set; }
        /// <summary>
        /// Id of the import configuration to load. If the query returns no item, the modal edits a
        /// new model with its own generated GUID, and that GUID, not this Id, is what gets saved.
        /// </summary>
        [Parameter] public string Id { get; set; }

        /// <summary>
        /// Holds a placeholder from OnInitializedAsync at first. OnParametersSetAsync replaces it
        /// with a context over the loaded model and hands that same instance to both the EditForm
        /// and ModalInstance.
        /// </summary>
        EditContext editContext;
        /// <summary>
        /// Stays null until the first load finishes, which keeps the tabbed form out of the render
        /// tree. After that it is the one object that every input reads and writes.
        /// </summary>
        ImportConfigModel importConfigModel = null;
        QueryList<DataGroupModel> dataGroupList;
        DataGroupModel dataGroupModel = null;
        /// <summary>
        /// Set by reference capture each time the form renders. HandleValidSubmit uses it to clear
        /// old errors and to show errors returned by the service.
        /// </summary>
        WebServiceValidator webServiceValidator;

        /// <summary>
        /// The sequence numbers passed to the builder are fixed literals that Blazor's diffing uses
        /// to match frames between renders. Each must stay unique and keep its relative place when
        /// markup is added, removed or moved.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ModalComponent>(0);
            builder.AddAttribute(1, "Header", (RenderFragment)(header =>
            {
                header.OpenElement(2, "div");
                header.AddAttribute(3, "class", "modal-header header-elements-inline");
                header.OpenElement(4, "h5");
                header.AddAttribute(5, "class", "modal-title");
                header.AddContent(6, T["ImportConfigsLabel|ImportConfigs"].Value);
                header.CloseElement();
                header.CloseElement();
            }));
            builder.AddAttribute(7, "Body", (RenderFragment)(body =>
            {
                body.OpenComponent<Block>(8);
                body.AddAttribute(9, "ShowOnLoad", false);
                // Stores the rendered Block in the inherited Block property each time this frame
                // renders.
                body.AddComponentReferenceCapture(10, component => Block = (Block)component);
                body.CloseComponent();

                // Before OnParametersSetAsync assigns the model, only the Block renders. Because
                // of this, none of the bindings below run against a null importConfigModel.
                if (importConfigModel != null)
                {
                    body.OpenComponent<TabContainer>(11);
                    body.AddAttribute(12, "Tabs", (RenderFragment)(tabs =>
                    {
                        tabs.OpenComponent<EditForm>(13);
                        tabs.AddAttribute(14, "EditContext", editContext);
                        tabs.AddAttribute(15, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                        {
                            // Checks the model's data annotations. The WebServiceValidator
                            // captured below is where service errors are cleared and displayed,
                            // and ValidationSummary lists the messages held by the EditContext.
                            form.OpenComponent<DataAnnotationsValidator>(16);
                            form.CloseComponent();
                            form.AddMarkupContent(17, "\r\n                        ");
                            form.OpenComponent<WebServiceValidator>(18);
                            form.AddComponentReferenceCapture(19, component => webServiceValidator = (WebServiceValidator)component);
                            form.CloseComponent();
                            form.AddMarkupContent(20, "\r\n                        ");
                            form.OpenComponent<ValidationSummary>(21);
                            form.CloseComponent();
                            form.AddMarkupContent(22, "\r\n                        ");

                            form.OpenComponent<Tab>(23);
                            form.AddAttribute(24, "Title", T["DetailsTitle|Details"].Value);
                            form.AddAttribute(25, "Icon", "far fa-info");
                            form.AddAttribute(26, "ChildContent", (RenderFragment)(details =>
                            {
                                details.OpenElement(27, "div");
                                details.AddAttribute(28, "class", "row");
                                details.OpenElement(29, "div");
                                details.AddAttribute(30, "class", "col-md-10");
                                details.OpenElement(31, "div");
                                details.AddAttribute(32, "class", "form-group");
                                details.OpenElement(33, "label");
                                details.AddContent(34, T["NameLabel|Name"].Value);
                                details.AddContent(35, ":");
                                details.CloseElement();
                                details.AddMarkupContent(36, "\r\n                                        ");
                                // InputText needs ValueExpression to find the model field it
                                // validates. ValueChanged writes the typed text back into
                                // importConfigModel.Name, and because the callback's receiver is
                                // this, the modal re-renders afterwards.
                                details.OpenComponent<InputText>(37);
                                details.AddAttribute(38, "type", "text");
                                details.AddAttribute(39, "class", "form-control");
                                details.AddAttribute(40, "required", true);
                                details.AddAttribute(41, "Value", importConfigModel.Name);
                                details.AddAttribute(42, "ValueChanged", EventCallback.Factory.Create<string>(this, value => importConfigModel.Name = value));
                                details.AddAttribute(43, "ValueExpression", (Expression<Func<string>>)(() => importConfigModel.Name));
                                details.CloseComponent();
                                details.AddMarkupContent(44, "\r\n                                        ");
                                details.OpenComponent<ValidationMessage<string>>(45);
                                details.AddAttribute(46, "For", (Expression<Func<string>>)(() => importConfigModel.Name));
                                details.CloseComponent();
                                details.CloseElement();
                                details.CloseElement();
                                details.AddMarkupContent(47, "\r\n                                ");
                                details.OpenElement(48, "div");
                                details.AddAttribute(49, "class", "col-md-2");
                                details.OpenElement(50, "div");
                                details.AddAttribute(51, "class", "form-group");
                                details.AddMarkupContent(52, "<label>&nbsp</label>\r\n                                        ");
                                details.OpenElement(53, "div");
                                details.AddAttribute(54, "class", "custom-control custom-checkbox mt-1");
                                details.OpenComponent<InputCheckbox>(55);
                                details.AddAttribute(56, "class", "custom-control-input");
                                // This id matches the label's for attribute below, so clicking the
                                // label toggles the checkbox.
                                details.AddAttribute(57, "id", "isPublic");
                                details.AddAttribute(58, "Value", importConfigModel.IsPublic);
                                details.AddAttribute(59, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => importConfigModel.IsPublic = value));
                                details.AddAttribute(60, "ValueExpression", (Expression<Func<bool>>)(() => importConfigModel.IsPublic));
                                details.CloseComponent();
                                details.AddMarkupContent(61, "\r\n                                            ");
                                details.OpenElement(62, "label");
                                details.AddAttribute(63, "class", "custom-control-label");
                                details.AddAttribute(64, "for", "isPublic");
                                details.AddContent(65, T["IsPublicLabel|Public"].Value);
                                details.CloseElement();
                                details.CloseElement();
                                details.AddMarkupContent(66, "\r\n\r\n                                        ");
                                details.OpenComponent<ValidationMessage<bool>>(67);
                                details.AddAttribute(68, "For", (Expression<Func<bool>>)(() => importConfigModel.IsPublic));
                                details.AddAttribute(69, "id", "isPublic");
                                details.CloseComponent();
                                details.CloseElement();
                                details.CloseElement();
                                details.CloseElement();
                                details.AddMarkupContent(70, "\r\n                            <hr>\r\n                            ");
                                details.OpenElement(71, "div");
                                details.AddAttribute(72, "class", "row");
                                details.OpenElement(73, "div");
                                details.AddAttribute(74, "class", "col-md-12");
                                // DataGroupSelect receives the current DataGroupId to show as
                                // selected. It reports the user's choice through
                                // OnDataGroupSelected, which copies only the chosen group's Id
                                // into the model.
                                details.OpenComponent<DataGroupSelect>(75);
                                details.AddAttribute(76, "ValueChanged", EventCallback.Factory.Create<DataGroupModel>(this, OnDataGroupSelected));
                                details.AddAttribute(77, "Id", importConfigModel.DataGroupId);
                                details.CloseComponent();
                                details.CloseElement();
                                details.CloseElement();
                            }));
                            form.CloseComponent();
                            form.AddMarkupContent(78, "\r\n                        ");

                            form.OpenComponent<Tab>(79);
                            form.AddAttribute(80, "Title", T["JSONTitle|JSON"].Value);
                            form.AddAttribute(81, "Icon", "far fa-file-code");
                            form.AddAttribute(82, "ChildContent", (RenderFragment)(json =>
                            {
                                json.OpenElement(83, "div");
                                json.AddAttribute(84, "class", "row");
                                json.OpenElement(85, "div");
                                json.AddAttribute(86, "class", "col-md-12");
                                json.OpenElement(87, "label");
                                json.AddContent(88, T["ConfigLabel|Config JSON"].Value);
                                json.AddContent(89, ":");
                                json.CloseElement();
                                json.AddMarkupContent(90, "\r\n                                    ");
                                // Edits the raw config text with no parsing here. Whatever string
                                // is typed is stored in importConfigModel.Config and sent as is on
                                // save.
                                json.OpenComponent<InputTextArea>(91);
                                json.AddAttribute(92, "class", "form-control");
                                json.AddAttribute(93, "rows", "24");
                                json.AddAttribute(94, "col", "3");
                                json.AddAttribute(95, "Value", importConfigModel.Config);
                                json.AddAttribute(96, "ValueChanged", EventCallback.Factory.Create<string>(this, value => importConfigModel.Config = value));
                                json.AddAttribute(97, "ValueExpression", (Expression<Func<string>>)(() => importConfigModel.Config));
                                json.CloseComponent();
                                json.CloseElement();
                                json.CloseElement();
                                json.AddMarkupContent(98, "\r\n                            ");
                                json.OpenElement(99, "div");
                                json.AddAttribute(100, "class", "row mt-2");
                                json.OpenElement(101, "div");
                                json.AddAttribute(102, "class", "col-md-12");
                                json.OpenComponent<CopyToClipboardButton>(103);
                                // Receives Config as it stands at this render. Since each change
                                // in the text area re-renders the modal, the button holds the
                                // latest text.
                                json.AddAttribute(104, "textToCopy", importConfigModel.Config);
                                json.CloseComponent();
                                json.CloseElement();
                                json.CloseElement();
                            }));
                            form.CloseComponent();
                        }));
                        tabs.CloseComponent();
                    }));
                    body.CloseComponent();
                }
            }));
            builder.AddAttribute(105, "Footer", (RenderFragment)(footer =>
            {
                footer.OpenElement(106, "button");
                footer.AddAttribute(107, "type", "submit");
                footer.AddAttribute(108, "class", "btn btn-success text-white");
                // The click calls HandleValidSubmit directly; its bool result reports whether the
                // save succeeded.
                footer.AddAttribute(109, "onclick", new Func<Task<bool>>(() => HandleValidSubmit()));
                footer.AddContent(110, T["Global_Save|Save"].Value);
                footer.CloseElement();
                footer.AddMarkupContent(111, "\r\n        ");
                footer.OpenElement(112, "button");
                footer.AddAttribute(113, "type", "button");
                footer.AddAttribute(114, "class", "btn btn-danger text-white");
                // Closes without saving. Unlike the save path, it uses CloseAsync and passes no
                // result.
                footer.AddAttribute(115, "onclick", new Func<Task>(() => ModalInstance.CloseAsync()));
                footer.AddContent(116, T["Global_Close|Close"].Value);
                footer.CloseElement();
            }));
            builder.CloseComponent();
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // Gives editContext a non-null value before any record is loaded; OnParametersSetAsync
            // replaces it once the model arrives.
            editContext = new EditContext(new ImportConfigModel());
        }

        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();

            // The whole load runs inside the base class's ExecuteWithSpinner helper.
            await ExecuteWithSpinner(async () =>
            {
                // The fetch and the new EditContext happen only while the base component's
                // isFirstRender flag is true.
                if (isFirstRender)
                {
                    // Queries the service for the configuration with this Id; the response wraps
                    // at most one model in Item.
                    var getImportConfigModelResponse = await Client.GetAsync<QuerySingleton<ImportConfigModel>>(new GetImportConfigById { ImportConfigId = Id });

                    importConfigModel = getImportConfigModelResponse.Item;
                    // A missing record becomes a blank model with a new GUID string Id, so Save
                    // then creates a record instead of updating one.
                    if (importConfigModel == null)
                        importConfigModel = new ImportConfigModel { Id = Guid.NewGuid().ToString() };

                    editContext = new EditContext(importConfigModel);
                    // Shares the new context with the modal host, so the host and the form work on
                    // the same EditContext.
                    ModalInstance.SetEditContext(editContext);
                }
            });
        }

        protected async Task<bool> HandleValidSubmit()
        {
            // Removes errors from any earlier attempt so they do not sit beside the result of this
            // one.
            webServiceValidator.ClearErrors();
            try
            {
                await ExecuteWithSpinner(async () =>
                {
                    // Copies the form fields into the command, which is sent the same way for
                    // loaded and new models and keyed by their Id. DataGroupId stays null when no
                    // group is set; otherwise it must be a GUID string for Guid.Parse.
                    var request = new CreateUpdateImportConfig
                    {
                        Id = importConfigModel.Id,
                        Name = importConfigModel.Name,
                        IsPublic = importConfigModel.IsPublic,
                        DataGroupId = importConfigModel.DataGroupId == null ? null : Guid.Parse(importConfigModel.DataGroupId),
                        Config = importConfigModel.Config,
                    };

                    await Client.PostAsync(request);
                });

                // Runs only after the post returns without throwing. Ok(true) hands the caller of
                // the modal a success result.
                await ModalInstance.ForceCloseAsync(ModalResult.Ok(true));

                return true;
            }
            catch (WebServiceException ex)
            {
                // Shows the service's errors inside the form; the modal stays open so the user can
                // correct the input and retry.
                webServiceValidator.DisplayErrors(ex);
            }

            // Reached only through the catch, meaning the configuration was not saved.
            return false;
        }

        private void OnDataGroupSelected(DataGroupModel dataGroup)
        {
            // Copies only the selected group's Id into the model; the rest of the DataGroupModel
            // is not kept.
            importConfigModel.DataGroupId = dataGroup.Id;
        }

        /// <summary>
        /// Supplies every visible label and button text in this modal.
        /// </summary>
        [Inject] private IStringLocalizer<ImportConfigModal> T { get; set; }
    }
}
