/*
 * Lets an administrator edit the customer's branding: two colours and three logo images, loaded
 * with GetCustomerBranding and saved as one UpdateCustomerBranding command. On initialisation the
 * fetched CustomerBrandingModel is copied into the command, and each logo's bytes are also kept as
 * a base64 string that drives its preview. The rendered tabs bind the colour inputs straight to
 * the command. The upload handlers update the preview string, the model and the command, while the
 * delete handlers clear the preview and the command field. Saving posts the command, then reloads
 * the CSS and the page so the new branding is shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Shared.Components.Administration;
using Velvobex.Portal.Blazor.Shared.Components.Displays;
using Velvobex.Portal.Blazor.Shared.Components.Inputs;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Command;
using Velvobex.Portal.ServiceModel;
using Velvobex.Portal.ServiceModel.Domain.Customer.Commands;
using Velvobex.Portal.ServiceModel.Domain.Customer.Models;
using Velvobex.Portal.ServiceModel.Domain.Customer.Queries;
using Velvobex.Portal.ServiceModel.Domain.Security.Models;
using ServiceStack;

namespace Velvobex.Portal.Blazor.Modals.Administration.Customer
{
    /// <summary>
    /// Registers the modal with its name, category, icon and Large size, and lists three role
    /// names.
    /// </summary>
    [AdministrationModal(
        name: "Branding",
        category: "Customer", 
        icon: "sitemap", 
        ModalSize.Large,
          roles: new[]
              {nameof(SecurityRoles.GodMode), nameof(SecurityRoles.KingMode), nameof(SecurityRoles.Administrator)})]
    public class BrandingModal : AdministrationComponent
    {
        // Cascaded from the enclosing modal; OnParametersSetAsync hands it the edit context.
        [CascadingParameter]
        private ModalInstance ModalInstance { get; set; }

        #region members
        // The only payload posted on save; the colour inputs and logo handlers write into it, and
        // it starts as a copy of the loaded model.
        private readonly UpdateCustomerBranding _command = new UpdateCustomerBranding();
        private EditContext _editContext;
        #endregion
        // Stays null until GetCustomerBranding returns, and BuildRenderTree checks it before
        // rendering the tabs.
        private CustomerBrandingModel _model;

        // Passed as AcceptedFileTypes to every FileUpload, so all three logo rows accept the same
        // two extensions.
        readonly List<string> _acceptedImageFileTypes = new()
        {
            ".png", ".svg"           
        };

        private FileUpload _logoFileUploadComponent;
        // Preview strings are compared with string.Empty, not null, in RenderLogoRow, so an empty
        // value shows the placeholder icon and they must never be set to null.
        private string _uploadedLogoPicBase64 = string.Empty;
        
        private FileUpload _largeLogoFileUploadComponent;
        private string _uploadedLargeLogoPicBase64 = string.Empty;
       
        private FileUpload _reportLogoFileUploadComponent;
        private string _uploadedReportLogoPicBase64 = string.Empty;
        
        private ElementReference _deleteLogoPicButton;
        private ElementReference _deleteLargeLogoPicButton;
        private ElementReference _deleteReportLogoPicButton;
        private ErrorSummary _errorSummary;

        // The first render can happen while OnInitializedAsync is still awaiting the fetch, so
        // only the Block and ErrorSummary are built until _model is set; both are captured so
        // handlers can use them later.
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");

            builder.OpenComponent<Block>(1);
            builder.AddAttribute(2, "ShowOnLoad", false);
            builder.AddComponentReferenceCapture(3, value => Block = (Block)value);
            builder.CloseComponent();

            builder.OpenComponent<ErrorSummary>(4);
            builder.AddComponentReferenceCapture(5, value => _errorSummary = (ErrorSummary)value);
            builder.CloseComponent();

            if (_model != null)
            {
                builder.OpenComponent<TabContainer>(6);
                builder.AddAttribute(7, "Tabs", (RenderFragment)RenderTabs);
                builder.CloseComponent();
            }

            builder.CloseElement();
        }

        // Each tab gets a method group as its RenderFragment, so its content is built only when
        // the tab itself renders.
        private void RenderTabs(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Tab>(0);
            builder.AddAttribute(1, "Title", (string)T["ColourSchemeTab|Colour Scheme"]);
            builder.AddAttribute(2, "Icon", "far fa-paint-brush");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)RenderColourScheme);
            builder.CloseComponent();

            builder.OpenComponent<Tab>(4);
            builder.AddAttribute(5, "Title", (string)T["LogosTab|Logos"]);
            builder.AddAttribute(6, "Icon", "far fa-images");
            builder.AddAttribute(7, "ChildContent", (RenderFragment)RenderLogos);
            builder.CloseComponent();
        }

        private void RenderColourScheme(RenderTreeBuilder builder)
        {
            // Each region gives its RenderColourField call a separate sequence-number scope, so
            // the helper can number from 0 on every call and the two fields are not confused when
            // the tree is diffed.
            builder.OpenRegion(0);
            RenderColourField(builder, T["ForegroundColourField|Foreground Color"], _command.ForegroundColor,
                value => _command.ForegroundColor = value, () => _command.ForegroundColor);
            builder.CloseRegion();

            builder.OpenRegion(1);
            RenderColourField(builder, T["BackgroundColorField|Background Colour"], _command.BackgroundColor,
                value => _command.BackgroundColor = value, () => _command.BackgroundColor);
            builder.CloseRegion();
        }

        // The callback writes the picked value into the command. Created with this as receiver, it
        // makes the modal re-render after a change. The same expression is used as ValueExpression
        // and as the ValidationMessage's For, so messages for that property show beside its input.
        private void RenderColourField(RenderTreeBuilder builder, string label, string value,
            Action<string> valueChanged, Expression<Func<string>> valueExpression)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "form-group");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "row mt-2");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "col-sm-4");
            builder.OpenElement(6, "p");
            builder.AddAttribute(7, "class", "h6");
            builder.AddContent(8, label);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "col-sm-2");
            builder.OpenComponent<InputColor>(11);
            builder.AddAttribute(12, "class", "form-control");
            builder.AddAttribute(13, "Value", (object)value);
            builder.AddAttribute(14, "ValueChanged", EventCallback.Factory.Create<string>(this, valueChanged));
            builder.AddAttribute(15, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenComponent<ValidationMessage<string>>(16);
            builder.AddAttribute(17, "For", valueExpression);
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
        }

        // Three rows share one layout and differ only in their handlers, preview string, img id,
        // style and placeholder size variable.
        private void RenderLogos(RenderTreeBuilder builder)
        {
            builder.OpenRegion(0);
            RenderLogoRow(builder, "form-label", T["ChangeLogoLabel|Change Logo"],
                HandleUploadedLogo, OnDeleteLogo, upload => _logoFileUploadComponent = upload,
                _uploadedLogoPicBase64, "LogoPicture",
                "height: var(--logoEmpty-font-size); width: var(--logoEmpty-font-size); object-fit: contain;  border: 1px solid #555;background-color: rgba(0, 0, 0, 0.1);",
                "--logoEmpty-font-size");
            builder.CloseRegion();

            builder.OpenRegion(1);
            RenderLogoRow(builder, "form-label mt-2", T["ChangeLargeLogoLabel|Change Large Logo"],
                HandleUploadedLargeLogo, OnDeleteLargeLogo, upload => _largeLogoFileUploadComponent = upload,
                _uploadedLargeLogoPicBase64, "largelogoPicture",
                "height: var(--logoEmpty-font-size); width: var(--logoEmpty-font-size); object-fit: contain;",
                "--largeLogoEmpty-font-size");
            builder.CloseRegion();

            builder.OpenRegion(2);
            RenderLogoRow(builder, "form-label", T["ChangeReportLogoLabel|Change Report Logo"],
                HandleUploadedReportLogo, OnDeleteReportLogo, upload => _logoFileUploadComponent = upload,
                _uploadedReportLogoPicBase64, "LogoPicture",
                "height: var(--logoEmpty-font-size); width: var(--logoEmpty-font-size); object-fit: contain;",
                "--logoEmpty-font-size");
            builder.CloseRegion();
        }

        // Sequence numbers restart at 0 here; this is safe only because every caller wraps the
        // call in its own region.
        private void RenderLogoRow(RenderTreeBuilder builder, string labelClass, string label,
            Func<IReadOnlyList<IBrowserFile>, Task> onUploaded, Func<Task> onRemoved, Action<FileUpload> captureUpload,
            string pictureBase64, string pictureId, string pictureStyle, string emptyFontSizeVariable)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row mb-2");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-md-8");
            builder.OpenElement(4, "label");
            builder.AddAttribute(5, "class", labelClass);
            builder.AddContent(6, label);
            builder.AddContent(7, ":");
            builder.CloseElement();
            builder.OpenComponent<FileUpload>(8);
            // 2097152 bytes is 2 × 1024 × 1024, the size given to the component; each upload
            // handler also applies its own limit when it reads the stream.
            builder.AddAttribute(9, "MaxFileSize", 2097152L);
            builder.AddAttribute(10, "MaxAllowedFiles", 1);
            builder.AddAttribute(11, "ShowAcceptedFileTypes", true);
            builder.AddAttribute(12, "UploadedFiles", EventCallback.Factory.Create<IReadOnlyList<IBrowserFile>>(this, onUploaded));
            builder.AddAttribute(13, "AcceptedFileTypes", _acceptedImageFileTypes);
            builder.AddAttribute(14, "PreviewImages", false);
            builder.AddAttribute(15, "DocumentRemoved", EventCallback.Factory.Create<bool>(this, onRemoved));
            // Hands the created FileUpload instance to the caller's delegate, which stores it in a
            // field.
            builder.AddComponentReferenceCapture(16, value => captureUpload((FileUpload)value));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "col-md-4 text-center");
            // For example, a loaded logo gives a non-empty base64 string and renders an img; after
            // a delete handler empties the string, the placeholder icon is rendered instead.
            if (pictureBase64 != string.Empty)
            {
                builder.OpenElement(19, "i");
                builder.AddAttribute(20, "class", "fas ");
                builder.OpenElement(21, "img");
                builder.AddAttribute(22, "id", pictureId);
                // A base64 value starting with "iVBOR" gets a PNG data URI; any other content is
                // labelled as SVG, matching the two accepted extensions.
                builder.AddAttribute(23, "src", (pictureBase64.StartsWith("iVBOR") ? "data:image/png;base64," : "data:image/svg+xml;base64,") + pictureBase64);
                builder.AddAttribute(24, "style", pictureStyle);
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                // The placeholder icon is sized from the CSS variable named by the caller.
                builder.AddMarkupContent(25, $"<i class=\"fas fa-user fa-mob-user-empty\" style=\"font-size: var({emptyFontSizeVariable})\"></i>");
            }
            builder.CloseElement();

            builder.CloseElement();
        }
        
        // Blazor runs this only after OnInitializedAsync has finished, so _model is already
        // loaded. On the first render, the edit context built on an empty model is replaced with
        // one bound to the loaded model and registered with the modal instance.
        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();

            await ExecuteWithSpinner(() =>
            {
                if (isFirstRender)
                {
                    _editContext = new EditContext(_model);

                    ModalInstance.SetEditContext(_editContext);
                }             

                return Task.CompletedTask;
            });
        }

        // Only the first file is read, which matches MaxAllowedFiles of 1, and the list must hold
        // at least one file. The read is capped at 512000 bytes (500 × 1024). A larger file makes
        // OpenReadStream throw IOException, which goes to the error summary. The same byte array
        // goes to both the model and the command, and its base64 form feeds the preview.
        public async Task HandleUploadedLogo(IReadOnlyList<IBrowserFile> uploadedLogo)
        {
            // Clears earlier errors first, so only a failure from this upload is shown.
            _errorSummary.ClearErrors();
            try
            {
                await ExecuteWithSpinner(async () =>
                {
                    await using var _memoryStream = new MemoryStream();                    
                    await uploadedLogo.First().OpenReadStream(512000L).CopyToAsync(_memoryStream);
                    var logoBytes = _memoryStream.ToArray();

                    _uploadedLogoPicBase64 = Convert.ToBase64String(logoBytes);
                    _model.Logo = logoBytes;
                    _command.Logo = logoBytes;
                    StateHasChanged();
                });
            }
            catch (IOException ex)
            {
                _errorSummary.DisplayErrors(ex);
            }
        }

        // Works like HandleUploadedLogo, but allows up to 2097152 bytes, the same as the component
        // limit, and runs without the spinner wrapper.
        public async Task HandleUploadedLargeLogo(IReadOnlyList<IBrowserFile> uploadedLargeLogo)
        {
            _errorSummary.ClearErrors();

            try
            {            
                await using var _memoryStream = new MemoryStream();
                await uploadedLargeLogo.First().OpenReadStream(2097152L).CopyToAsync(_memoryStream);
                var largeLogoBytes = _memoryStream.ToArray();

                _uploadedLargeLogoPicBase64 = Convert.ToBase64String(largeLogoBytes);
                _model.LargeLogo = largeLogoBytes;
                _command.LargeLogo = largeLogoBytes;
                StateHasChanged();
            }
            catch (IOException ex)
            {
                _errorSummary.DisplayErrors(ex);
            }
        }

        // Uses the same 512000-byte cap as the small logo. An oversize file surfaces as
        // IOException and is shown in the error summary.
        public async Task HandleUploadedReportLogo(IReadOnlyList<IBrowserFile> uploadedReportLogo)
        {
            _errorSummary.ClearErrors();

            try
            {          
                await using var _memoryStream = new MemoryStream();
                await uploadedReportLogo.First().OpenReadStream(512000L).CopyToAsync(_memoryStream);
                var reportLogoBytes = _memoryStream.ToArray();

                _uploadedReportLogoPicBase64 = Convert.ToBase64String(reportLogoBytes);
                _model.ReportLogo = reportLogoBytes;
                _command.ReportLogo = reportLogoBytes;
                StateHasChanged();
            }
            catch (IOException ex)
            {
                _errorSummary.DisplayErrors(ex);
            }
        }

        // Emptying the preview string switches the row to its placeholder, and the command's Logo
        // becomes null; _model.Logo keeps the loaded bytes.
        public Task OnDeleteLogo()
        {
            _uploadedLogoPicBase64 = string.Empty;           
            _command.Logo = null;
            StateHasChanged();
            return Task.CompletedTask;
        }

        // Same as OnDeleteLogo but for the large logo's preview and command field.
        public Task OnDeleteLargeLogo()
        {
            _uploadedLargeLogoPicBase64 = string.Empty;
            _command.LargeLogo = null;
            StateHasChanged();
            return Task.CompletedTask;
        }

        // Same as OnDeleteLogo but for the report logo's preview and command field.
        public Task OnDeleteReportLogo()
        {
            _uploadedReportLogoPicBase64 = string.Empty;
            _command.ReportLogo = null;
            StateHasChanged();
            return Task.CompletedTask;
        }

        // Builds an edit context on a blank model so one exists before the fetch completes. A logo
        // that comes back null becomes an empty preview string. ServiceStack's PopulateWith then
        // copies the matching property values from the model into the command, so an unchanged
        // field is posted with its loaded value.
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            _editContext = new EditContext(new CustomerBrandingModel());          
            
            _model = await Client.GetAsync<CustomerBrandingModel>(new GetCustomerBranding());        
            
            _uploadedLogoPicBase64 = _model.Logo == null ? string.Empty : Convert.ToBase64String(_model.Logo);
            _uploadedLargeLogoPicBase64 = _model.LargeLogo == null ? string.Empty : Convert.ToBase64String(_model.LargeLogo);
            _uploadedReportLogoPicBase64 = _model.ReportLogo == null ? string.Empty : Convert.ToBase64String(_model.ReportLogo);
            
            _command.PopulateWith(_model);
        }

        // The base save logic runs first, then the command is posted with the current colours and
        // logo bytes.
        public override async Task OnSave()
        {
            await base.OnSave();
            await Client.PostAsync(_command);

            // Calls the page's ReloadCss script. NavigateTo with forceLoad set to true then
            // reloads the current URL from the server, so the whole app starts again with the
            // saved branding.
            await JSRuntime.InvokeVoidAsync("VelvobexComponent.ReloadCss");
            Navigation.NavigateTo(Navigation.Uri, true);
        }
    }
}
