/*
 * Renders a file picker made of a hidden InputFile opened through labels. It shows the chosen file
 * names, the accepted extensions, a clear button, validation errors and optional image thumbnails.
 * LoadFiles resets all display state and then checks the file count, each file's extension and
 * each file's size, stopping at the first failure with an error message. Files with an image
 * extension are read fully into memory to build base64 data URLs for previews. UploadedFiles
 * receives the files only when all checks pass. ClearFiles resets the state, raises
 * DocumentRemoved and then UploadedFiles with null.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Velvobex.Portal.Blazor.Shared.Components.Inputs
{
    public class FileUpload : ComponentBase
    {
        /// <summary>
        /// Also sets the input's multiple attribute and the limit passed to GetMultipleFiles.
        /// </summary>
        [Parameter]
        public int MaxAllowedFiles { get; set; } = 1;
        /// <summary>
        /// 25 MiB is 26,214,400 bytes; it is also the read limit given to OpenReadStream, and the
        /// error message divides by 1000 twice, so it reports 26.2144 Mb.
        /// </summary>
        [Parameter]
        public long MaxFileSize { get; set; } = 1024 * 1024 * 25;
        [Parameter]
        public bool ShowAcceptedFileTypes { get; set; } = true;
        /// <summary>
        /// Entries are compared case-insensitively with Path.GetExtension, so they need the leading
        /// dot; an empty list hides the whole picker.
        /// </summary>
        [Parameter]
        public List<string> AcceptedFileTypes { get; set; } = new() { ".pdf", ".png" };
        [Parameter]
        public bool PreviewImages { get; set; } = true;
        /// <summary>
        /// Names shown in the label; LoadFiles and ClearFiles clear this instance in place, so a
        /// list supplied by the parent is changed too.
        /// </summary>
        [Parameter]
        public List<string> SelectedFiles { get; set; } = new();

        [Parameter] public EventCallback<IReadOnlyList<IBrowserFile>> UploadedFiles { get; set; }
        [Parameter] public EventCallback<bool> DocumentRemoved { get; set; }

        private List<string> _errors = new List<string>();
        /// <summary>
        /// Stored in upper case to match the uppercased extension in LoadFiles; only matching files
        /// are read for a preview.
        /// </summary>
        private readonly List<string> _ImageExtensions = new() { ".JPG", ".JPEG", ".JPE", ".BMP", ".GIF", ".PNG", ".SVG", ".TXT" };
        private List<string> _previewPhotos = new List<string>();
        /// <summary>
        /// A per-instance id lets the labels' for attribute open this instance's hidden input.
        /// </summary>
        private Guid id = Guid.NewGuid();

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // Thumbnails appear above the picker and only when previews are enabled.
            if (_previewPhotos.Any() && PreviewImages)
            {
                foreach (var photo in _previewPhotos)
                {
                    __builder.OpenElement(0, "img");
                    __builder.AddAttribute(1, "class", "img-thumbnail float-start mb-1");
                    __builder.AddAttribute(2, "src", photo);
                    __builder.CloseElement();
                }
            }
            __builder.OpenElement(3, "div");
            __builder.AddAttribute(4, "class", "input-group");
            if (AcceptedFileTypes.Any())
            {
                __builder.OpenElement(5, "div");
                __builder.AddAttribute(6, "class", "input-group");
                __builder.OpenElement(7, "span");
                __builder.AddAttribute(8, "class", "input-group-prepend");
                __builder.OpenComponent<InputFile>(9);
                __builder.AddAttribute(10, "OnChange", (object)EventCallback.Factory.Create<InputFileChangeEventArgs>(this, LoadFiles));
                __builder.AddAttribute(11, "id", id);
                __builder.AddAttribute(12, "multiple", (object)(MaxAllowedFiles > 1));
                __builder.AddAttribute(13, "type", "file");
                __builder.AddAttribute(14, "style", "display:none;");
                // Restricts the browser's file dialog; LoadFiles still checks each extension.
                __builder.AddAttribute(15, "accept", string.Join(",", AcceptedFileTypes));
                __builder.AddAttribute(16, "size", MaxFileSize);
                __builder.CloseComponent();
                __builder.AddMarkupContent(17, "\r\n                ");
                __builder.OpenElement(18, "label");
                __builder.AddAttribute(19, "class", "input-group-text bg-primary");
                __builder.AddAttribute(20, "for", id);
                __builder.AddAttribute(21, "style", "border-top-left-radius:.5875rem;border-bottom-left-radius:.5875rem;cursor: pointer;");
                __builder.AddContent(22, (string)T["ChooseFileButtonLabel|Choose File"]);
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(23, "\r\n            ");
                __builder.OpenElement(24, "label");
                __builder.AddAttribute(25, "for", id);
                __builder.AddAttribute(26, "class", "form-control text-truncate");
                // One file shows its name, none shows the localized message, and more show a
                // count; for example, three files give "3 Files".
                __builder.AddContent(27, SelectedFiles.Count == 1
                    ? string.Join(",", SelectedFiles)
                    : SelectedFiles.Count == 0 ? (string)T["NoFileChosenMessage|No file chosen"] : $"{SelectedFiles.Count} Files");
                __builder.CloseElement();
                if (ShowAcceptedFileTypes)
                {
                    foreach (var fileType in AcceptedFileTypes)
                    {
                        __builder.OpenElement(28, "span");
                        __builder.AddAttribute(29, "class", "input-group-append");
                        __builder.OpenElement(30, "span");
                        __builder.AddAttribute(31, "class", "input-group-text");
                        __builder.AddContent(32, fileType);
                        __builder.CloseElement();
                        __builder.CloseElement();
                    }
                }
                __builder.OpenElement(33, "span");
                __builder.AddAttribute(34, "class", "input-group-append");
                __builder.OpenElement(35, "button");
                __builder.AddAttribute(36, "class", "btn btn-light");
                __builder.AddAttribute(37, "type", "button");
                __builder.AddAttribute(38, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearFiles));
                __builder.AddMarkupContent(39, "<i class=\"far fa-trash-alt text-danger\"></i>");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
            }
            // Errors are rendered even when the picker itself is hidden.
            foreach (var error in _errors)
            {
                __builder.OpenElement(40, "div");
                __builder.AddAttribute(41, "class", "mt-1");
                __builder.OpenElement(42, "p");
                __builder.AddAttribute(43, "class", "text-danger mt-2");
                __builder.AddMarkupContent(44, "<i class=\"far fa-exclamation-circle mr-2\"></i>");
                __builder.AddContent(45, error);
                __builder.CloseElement();
                __builder.CloseElement();
            }
            __builder.CloseElement();
        }

        /// <summary>
        /// Clearing first removes the previous selection's errors, names and previews before the
        /// new files are checked.
        /// </summary>
        private async Task LoadFiles(InputFileChangeEventArgs e)
        {
            _errors.Clear();
            SelectedFiles.Clear();
            _previewPhotos.Clear();

            // GetMultipleFiles throws when more files arrive than its limit allows, so this check
            // returns first with a readable error; for example, two files with a limit of one.
            if (e.FileCount > MaxAllowedFiles)
            {
                _errors.Add($"Error: Attempting to upload {e.FileCount} files, maximum upload is {MaxAllowedFiles} files");
                return;
            }

            foreach (var file in e.GetMultipleFiles(MaxAllowedFiles))
            {
                SelectedFiles.Add(file.Name);
                // One disallowed extension rejects the whole selection: names are cleared and
                // UploadedFiles is not raised.
                if (!AcceptedFileTypes.Any(ext => ext.ToUpper() == Path.GetExtension(file.Name).ToUpper()))
                {
                    SelectedFiles.Clear();
                    _errors.Add($"Error: Attempting to upload a {Path.GetExtension(file.Name)} file, this is not an accepted extension type");
                    return;
                }

                // An oversized file ends processing without raising UploadedFiles.
                if (file.Size > MaxFileSize)
                {
                    _errors.Add($"Error: File too large, maximum upload size is {MaxFileSize / 1000f / 1000f} Mb");
                    return;
                }

                // The whole file is copied into memory to build a data URL, with its content type
                // taken from the browser.
                if (_ImageExtensions.Contains(Path.GetExtension(file.Name).ToUpper()))
                {
                    using (var ms = new MemoryStream())
                    {
                        await file.OpenReadStream(MaxFileSize).CopyToAsync(ms);
                        var _image = Convert.ToBase64String(ms.ToArray());
                        _previewPhotos.Add("data:" + file.ContentType + ";base64," + _image);
                        // Re-renders after each preview so thumbnails appear as each file loads.
                        StateHasChanged();
                    }
                }
            }
            // Reached only when every file passed; the same limit keeps this second
            // GetMultipleFiles call from throwing.
            await UploadedFiles.InvokeAsync(e.GetMultipleFiles(MaxAllowedFiles));
        }

        /// <summary>
        /// Parents receive null from UploadedFiles to mean no files, after DocumentRemoved has
        /// fired.
        /// </summary>
        private async Task ClearFiles()
        {
            _errors.Clear();
            SelectedFiles.Clear();
            _previewPhotos.Clear();
            await DocumentRemoved.InvokeAsync(true);
            await UploadedFiles.InvokeAsync(null);
        }

        /// <summary>
        /// Resource keys are passed exactly as they appear in the markup.
        /// </summary>
        [Inject] IStringLocalizer<FileUpload> T { get; set; }
    }
}
