/*
 * Text area input edited through a JavaScript CKEditor bridge. After the first render it passes
 * the element and a .NET reference to CKEditorInterop.init, and script calls EditorDataChanged
 * back with the editor's data. On disposal it calls CKEditorInterop.destroy and then releases the
 * reference.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using System.Threading.Tasks;

namespace Velvobex.Portal.Blazor.Shared.Components.Inputs;

public class InputHtml : InputTextArea
{
    public InputHtml() { }

    [Inject] private IJSRuntime JsRuntime { get; set; }

    private DotNetObjectReference<InputHtml> _ref;


    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            _ref = DotNetObjectReference.Create(this);

            await JsRuntime.InvokeVoidAsync("CKEditorInterop.init", Element, _ref);
        }
    }

    [JSInvokable]
    public async Task EditorDataChanged(string data)
    {
        // Setting CurrentValue goes through InputBase's change path, so the bound value and the
        // edit context receive the editor's text.
        CurrentValue = data;
    }

    protected override void Dispose(bool disposing)
    {
        if (_ref != null)
        {
            JsRuntime.InvokeVoidAsync("CKEditorInterop.destroy", _ref);
            _ref.Dispose();
        }

        base.Dispose(disposing);
    }
}
