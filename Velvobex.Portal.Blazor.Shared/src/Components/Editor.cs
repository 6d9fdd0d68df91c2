/*
 * A form input built on InputTextArea that renders a plain textarea, which the CKEditorInterop
 * script turns into a rich editor on first render. The script reports edits through
 * EditorDataChanged, which writes them into CurrentValue so binding and validation pick them up.
 * Disposal asks the script to destroy the editor with the same id.
 */
#nullable enable

using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace Velvobex.Portal.Blazor.Shared.Components
{
    public class Editor : InputTextArea
    {
        /// <summary>
        /// A Guid with its hyphens removed, giving 32 lowercase hex characters. The default id is
        /// therefore "CKEditor_" followed by those 32 characters, and it stays fixed for the
        /// component's life.
        /// </summary>
        private readonly string uid = Guid.NewGuid().ToString().ToLower().Replace("-", "");
        private string? _id;
        private DotNetObjectReference<Editor>? _objRef;
        [Inject] private IJSRuntime JSRuntime { get; set; }
        /// <summary>
        /// An explicitly set Id wins; otherwise the generated default is used, and both init and
        /// destroy read the same value.
        /// </summary>
        [Parameter] public string Id { get => _id ?? $"CKEditor_{uid}"; set => _id = value; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "textarea");
            builder.AddMultipleAttributes(1, AdditionalAttributes);
            builder.AddAttribute(2, "id", Id);
            builder.AddAttribute(3, "class", CssClass);
            builder.AddAttribute(4, "value", CurrentValue);
            builder.CloseElement();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                _objRef = DotNetObjectReference.Create(this);
                await JSRuntime.InvokeVoidAsync("CKEditorInterop.init", Id, _objRef);
            }
            await base.OnAfterRenderAsync(firstRender);
        }

        [JSInvokable]
        public Task EditorDataChanged(string data)
        {
            // Setting CurrentValue goes through InputBase, which raises ValueChanged and notifies
            // the EditContext of the field change.
            CurrentValue = data;
            StateHasChanged();
            return Task.CompletedTask;
        }

        protected override void Dispose(bool disposing)
        {
            // Dispose is synchronous, so the destroy call is started but not awaited. Id must
            // still equal the value passed to init.
            _ = JSRuntime.InvokeVoidAsync("CKEditorInterop.destroy", Id);
            _objRef?.Dispose();
            base.Dispose(disposing);
        }
    }
}
