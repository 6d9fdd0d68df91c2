/*
 * Lets an administrator create or edit a custom icon with a code, a name and an uploaded picture,
 * inside a modal. On the first parameter pass, the component either loads the icon by Id or starts
 * a blank model, then binds a new EditContext to it and hands that context to the cascading
 * ModalInstance. The upload handler stores the chosen file as a Base64 string on the same model,
 * and the render tree shows it as a preview. Save posts a create or update command built from the
 * model and closes the modal with Ok(true). Close closes it with Ok(false).
 */
using System.Linq.Expressions;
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
using Velvobex.Portal.ServiceModel;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain.Icon.Commands;
using Velvobex.Portal.ServiceModel.Domain.Icon.Models;
using Velvobex.Portal.ServiceModel.Domain.Icon.Queries;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;

namespace Velvobex.Portal.Blazor.Modals.Administration.Icon;

[StringLocalizerKey("Icon")]
[Velvobex.Portal.Blazor.Shared.Components.Administration.Modal("Icon", ModalSize.Default, null, true, false)]
public class IconModal : VelvobexComponentBase
{
    /// <summary>
    /// Supplied by the surrounding modal host; the component uses it to register its EditContext
    /// and to close itself with a result.
    /// </summary>
    [CascadingParameter] private ModalInstance ModalInstance { get; set; }

    [Parameter] public string Id { get; set; }

    /// <summary>
    /// Passed to the FileUpload component as its AcceptedFileTypes list.
    /// </summary>
    private List<string> acceptedFileType = new()
    {
        ".png"
    };

    [Parameter] public bool IsNew { get; set; }

    /// <summary>
    /// Replaced in OnParametersSetAsync by a context bound to iconModel; the form that uses it is
    /// rendered only once iconModel is non-null.
    /// </summary>
    private EditContext editContext;

    private CustomIconModel iconModel;

    private FileUpload _fileUpload;

    /// <summary>
    /// Sets a placeholder EditContext over an empty model so the field is never null before the
    /// real model is ready.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        editContext = new EditContext(new CustomIconModel());
    }

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();

        await ExecuteWithSpinner(async () =>
        {
            // Loading is guarded by the base class flag isFirstRender, so it runs only while that
            // flag is set rather than on every parameter change.
            if (isFirstRender)
            {
                if (!IsNew)
                {
                    // Fetches the existing icon by the Id parameter and keeps the Item of the
                    // returned QuerySingleton as the model being edited.
                    var resultIcon = await Client.GetAsync<QuerySingleton<CustomIconModel>>(new GetCustomIcon
                    {
                        Id = Id
                    }, null);
                    iconModel = resultIcon.Item;
                }
                else
                {
                    // A new icon starts from an empty model carrying only the Id parameter; on
                    // save, the create command sends a freshly generated Guid instead of this Id.
                    iconModel = new CustomIconModel() { Id = Id };
                }

                // The context must be rebuilt over the loaded model, because the placeholder from
                // OnInitializedAsync tracks a different object, and the field bindings and
                // validation messages refer to iconModel.
                editContext = new EditContext(iconModel);

                ModalInstance.SetEditContext(editContext);
            }
        });
    }

    [Inject]
    private IStringLocalizer<IconModal> T { get; set; }

    private WebServiceValidator webServiceValidator;

    /// <summary>
    /// Wired to the footer Save button. It returns true after a successful post and close. If the
    /// service throws a WebServiceException, it shows the errors through the captured validator,
    /// returns false and leaves the modal open.
    /// </summary>
    protected async Task<bool> HandleValidSubmit()
    {
        // Removes messages from an earlier failed save before trying again. This depends on
        // webServiceValidator, which is captured only once the form has rendered.
        webServiceValidator.ClearErrors();

        try
        {
            await ExecuteWithSpinner(async () =>
            {
                if (IsNew)
                {
                    // Creation sends a new Guid string as the Id, together with the code, name and
                    // Base64 picture from the model.
                    await Client.PostAsync(new CreateCustomIcon
                    {
                        Id = Guid.NewGuid().ToString(),
                        Code = iconModel.Code,
                        Name = iconModel.Name,
                        Picture = iconModel.Picture,
                    });
                }
                else
                {
                    await Client.PostAsync(new UpdateCustomIcon
                    {
                        Id = iconModel.Id,
                        Code = iconModel.Code,
                        Name = iconModel.Name,
                        Picture = iconModel.Picture,
                    });
                }
            });

            // Closing with Ok(true) tells the caller a save happened; OnClose uses Ok(false), so
            // the two outcomes can be told apart.
            await ModalInstance.ForceCloseAsync(ModalResult.Ok(true));

            return true;
        }
        catch (WebServiceException ex)
        {
            // caught validation error from service
            webServiceValidator.DisplayErrors(ex);
        }

        // Reached only through the catch block, after the errors have been displayed.
        return false;
    }

    public async Task HandleUploadedPicture(IReadOnlyList<IBrowserFile> upload)
    {
        // The whole file is buffered in memory so its bytes can be taken as one array for Base64
        // encoding.
        using var stream = new MemoryStream();

        // Only the first file is read, matching MaxAllowedFiles of 1. The read limit matches the
        // component's 10485760 MaxFileSize, so any file the picker accepts can be read here.
        await upload.First().OpenReadStream(maxAllowedSize: 10485760).CopyToAsync(stream);

        // Base64 turns every 3 bytes into 4 characters, so a 3,000-byte file becomes a
        // 4,000-character string. That string is what the create or update command sends as
        // Picture.
        iconModel.Picture = Convert.ToBase64String(stream.ToArray());

        // Requests a re-render so the preview block below, which depends on Picture being
        // non-empty, appears right after the upload.
        StateHasChanged();
    }

    public async Task OnClose()
    {
        await ModalInstance.CloseAsync(ModalResult.Ok(false));
    }

    /// <summary>
    /// Builds the markup in code by passing Header, Body and Footer fragments to ModalComponent.
    /// Sequence numbers must stay constant per call site so Blazor's diffing can match frames
    /// between renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<ModalComponent>(0);
        __builder.AddAttribute(1, "Header", (RenderFragment)(header =>
        {
            header.OpenElement(2, "h5");
            header.AddAttribute(3, "class", "modal-title");
            header.AddContent(4, (string)T["IconLabel|Icon Details"]);
            header.CloseElement();
        }));
        __builder.AddAttribute(5, "Body", (RenderFragment)(body =>
        {
            body.OpenComponent<Block>(6);
            body.AddAttribute(7, "ShowOnLoad", false);
            // Stores the Block instance in the inherited Block member once it renders.
            body.AddComponentReferenceCapture(8, value => Block = (Block)value);
            body.CloseComponent();

            // Until the icon is loaded or created, only the Block is rendered, so the form never
            // binds to a null model.
            if (iconModel != null)
            {
                body.OpenComponent<TabContainer>(9);
                body.AddAttribute(10, "Tabs", (RenderFragment)(tabs =>
                {
                    tabs.OpenComponent<EditForm>(11);
                    tabs.AddAttribute(12, "EditContext", editContext);
                    // The fragment ignores its context argument and works against the editContext
                    // field and iconModel directly.
                    tabs.AddAttribute(13, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                    {
                        form.OpenComponent<DataAnnotationsValidator>(14);
                        form.CloseComponent();
                        form.AddMarkupContent(15, "\r\n");
                        form.OpenComponent<WebServiceValidator>(16);
                        // Keeps a reference to this validator so HandleValidSubmit can clear and
                        // display service errors.
                        form.AddComponentReferenceCapture(17, value => webServiceValidator = (WebServiceValidator)value);
                        form.CloseComponent();
                        form.AddMarkupContent(18, "\r\n");
                        form.OpenComponent<ValidationSummary>(19);
                        form.CloseComponent();
                        form.AddMarkupContent(20, "\r\n");
                        form.OpenComponent<Tab>(21);
                        form.AddAttribute(22, "Title", (string)T["DetailsTitle|Details"]);
                        form.AddAttribute(23, "Icon", "far fa-info");
                        form.AddAttribute(24, "ChildContent", (RenderFragment)(tab =>
                        {
                            tab.OpenElement(25, "div");
                            tab.AddAttribute(26, "class", "row");

                            tab.OpenElement(27, "div");
                            tab.AddAttribute(28, "class", "col-md-6");
                            tab.OpenElement(29, "div");
                            tab.AddAttribute(30, "class", "form-group");
                            tab.OpenElement(31, "label");
                            tab.AddContent(32, (string)T["CodeLabel|Code"]);
                            tab.AddContent(33, ":");
                            tab.CloseElement();
                            tab.AddMarkupContent(34, "\r\n");
                            tab.OpenComponent<InputText>(35);
                            tab.AddAttribute(36, "type", "text");
                            tab.AddAttribute(37, "class", "form-control");
                            // Value, ValueChanged and ValueExpression together form a two-way
                            // binding: edits are written back to iconModel.Code, and the
                            // expression tells the EditContext which field to validate.
                            tab.AddAttribute(38, "Value", iconModel.Code);
                            tab.AddAttribute(39, "ValueChanged", EventCallback.Factory.Create<string>(this, value => iconModel.Code = value));
                            tab.AddAttribute(40, "ValueExpression", (Expression<Func<string>>)(() => iconModel.Code));
                            tab.CloseComponent();
                            tab.AddMarkupContent(41, "\r\n");
                            tab.OpenComponent<ValidationMessage<string>>(42);
                            tab.AddAttribute(43, "For", (Expression<Func<string>>)(() => iconModel.Code));
                            tab.CloseComponent();
                            tab.CloseElement();
                            tab.CloseElement();
                            tab.AddMarkupContent(44, "\r\n");

                            tab.OpenElement(45, "div");
                            tab.AddAttribute(46, "class", "col-md-6");
                            tab.OpenElement(47, "div");
                            tab.AddAttribute(48, "class", "form-group");
                            tab.OpenElement(49, "label");
                            tab.AddContent(50, (string)T["NameLabel|Name"]);
                            tab.AddContent(51, ":");
                            tab.CloseElement();
                            tab.AddMarkupContent(52, "\r\n");
                            tab.OpenComponent<InputText>(53);
                            tab.AddAttribute(54, "type", "text");
                            tab.AddAttribute(55, "class", "form-control");
                            tab.AddAttribute(56, "Value", iconModel.Name);
                            tab.AddAttribute(57, "ValueChanged", EventCallback.Factory.Create<string>(this, value => iconModel.Name = value));
                            tab.AddAttribute(58, "ValueExpression", (Expression<Func<string>>)(() => iconModel.Name));
                            tab.CloseComponent();
                            tab.AddMarkupContent(59, "\r\n");
                            tab.OpenComponent<ValidationMessage<string>>(60);
                            tab.AddAttribute(61, "For", (Expression<Func<string>>)(() => iconModel.Name));
                            tab.CloseComponent();
                            tab.CloseElement();
                            tab.CloseElement();
                            tab.CloseElement();
                            tab.AddMarkupContent(62, "\r\n");

                            tab.OpenElement(63, "div");
                            tab.AddAttribute(64, "class", "row");
                            tab.OpenElement(65, "div");
                            tab.AddAttribute(66, "class", "col-md-12");
                            tab.OpenElement(67, "div");
                            tab.AddAttribute(68, "class", "form-group");
                            tab.OpenElement(69, "label");
                            tab.AddContent(70, (string)T["PictureLabel|Picture"]);
                            tab.AddContent(71, ":");
                            tab.CloseElement();
                            tab.AddMarkupContent(72, "\r\n");
                            tab.OpenComponent<FileUpload>(73);
                            // 10485760 bytes is 10 × 1024 × 1024, the same limit
                            // HandleUploadedPicture passes to OpenReadStream.
                            tab.AddAttribute(74, "MaxFileSize", 10485760L);
                            tab.AddAttribute(75, "MaxAllowedFiles", 1);
                            tab.AddAttribute(76, "ShowAcceptedFileTypes", true);
                            // Each upload is passed to HandleUploadedPicture, which reads it into
                            // iconModel.Picture.
                            tab.AddAttribute(77, "UploadedFiles", EventCallback.Factory.Create<IReadOnlyList<IBrowserFile>>(this, HandleUploadedPicture));
                            tab.AddAttribute(78, "AcceptedFileTypes", acceptedFileType);
                            tab.AddAttribute(79, "PreviewImages", false);
                            // Keeps the rendered FileUpload instance in _fileUpload.
                            tab.AddComponentReferenceCapture(80, value => _fileUpload = (FileUpload)value);
                            tab.CloseComponent();
                            tab.CloseElement();
                            tab.CloseElement();
                            tab.CloseElement();

                            // The preview is shown only for a non-empty picture, so a null or
                            // empty picture renders no img tag.
                            if (iconModel.Picture != null && iconModel.Picture.Length != 0)
                            {
                                tab.OpenElement(81, "div");
                                tab.AddAttribute(82, "class", "row");
                                tab.OpenElement(83, "div");
                                tab.AddAttribute(84, "class", "col-md-12");
                                tab.OpenElement(85, "img");
                                tab.AddAttribute(86, "class", "img-thumbnail float-start mb-1");
                                // Builds a data URI by prefixing the stored Base64 picture, so the
                                // image is shown straight from the model without a separate
                                // request.
                                tab.AddAttribute(87, "src", "data:image/jpeg;base64," + iconModel.Picture);
                                tab.AddAttribute(88, "style", "width:200px;height:200px;");
                                tab.CloseElement();
                                tab.CloseElement();
                                tab.CloseElement();
                            }
                        }));
                        form.CloseComponent();
                    }));
                    tabs.CloseComponent();
                }));
                body.CloseComponent();
            }
        }));
        __builder.AddAttribute(89, "Footer", (RenderFragment)(footer =>
        {
            footer.OpenElement(90, "button");
            footer.AddAttribute(91, "type", "submit");
            footer.AddAttribute(92, "class", "btn btn-success text-white");
            // Calls HandleValidSubmit directly from the button click; its bool result is not read
            // by the markup.
            footer.AddAttribute(93, "onclick", new Func<Task<bool>>(HandleValidSubmit));
            footer.AddContent(94, (string)T["Global_Save|Save"]);
            footer.CloseElement();
            footer.AddMarkupContent(95, "\r\n");
            footer.OpenElement(96, "button");
            footer.AddAttribute(97, "type", "button");
            footer.AddAttribute(98, "class", "btn btn-danger text-white");
            // Closes without saving, with Ok(false) as the modal result.
            footer.AddAttribute(99, "onclick", new Func<Task>(OnClose));
            footer.AddContent(100, (string)T["Global_Close|Close"]);
            footer.CloseElement();
        }));
        __builder.CloseComponent();
    }
}
