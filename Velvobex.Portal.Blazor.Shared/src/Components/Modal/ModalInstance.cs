using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using ServiceStack;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;

namespace Velvobex.Portal.Blazor.Shared.Components.Modal
{
    /// <summary>
    /// One open modal: the dialog frame around its content, which it cascades itself to. Closing
    /// asks before unsaved changes are dropped (see SetHasChanges); ForceCloseAsync does not ask.
    /// A click beside the dialog cancels it unless DisableBackgroundCancel is set.
    /// </summary>
    public class ModalInstance : ComponentBase, IHandleEvent
    {
        private EditContext _editContext;

        [Inject] private IJSRuntime JSRuntime { get; set; }

        /// <summary>The host, whose parameters apply where Options leaves a setting unset.</summary>
        [CascadingParameter] private Modal Host { get; set; }

        [Parameter] public ModalOptions Options { get; set; }
        [Parameter] public string Title { get; set; }
        [Parameter] public RenderFragment Content { get; set; }
        [Parameter] public Guid Id { get; set; }

        public ModalReference ModalReference { get; set; }

        public bool IsClosed { get; internal set; }

        /// <summary>True once the content has changes that closing would drop.</summary>
        public bool HasChanges { get; private set; }

        public void SetHasChanges() => HasChanges = true;

        public void ResetHasChanges() => HasChanges = false;

        /// <summary>Counts every field change of the form as an unsaved change, from now on.</summary>
        public void SetEditContext(EditContext editContext)
        {
            if (_editContext != null)
                _editContext.OnFieldChanged -= OnFieldChanged;
            _editContext = editContext;
            ResetHasChanges();
            if (_editContext != null)
                _editContext.OnFieldChanged += OnFieldChanged;
        }

        private void OnFieldChanged(object sender, FieldChangedEventArgs e) => SetHasChanges();

        public Task CloseAsync() => CloseAsync(ModalResult.Ok<object>(null));

        /// <summary>Closes with the result, unless there are unsaved changes and the user keeps them.</summary>
        public async Task CloseAsync(ModalResult result)
        {
            if (HasChanges && !await JSRuntime.InvokeAsync<bool>("confirm", "You have unsaved changes. Close and lose them?"))
                return;
            await ForceCloseAsync(result);
        }

        public Task CancelAsync() => CloseAsync(ModalResult.Cancel());

        public Task ForceCloseAsync(ModalResult result)
        {
            if (!IsClosed)
            {
                IsClosed = true;
                ModalReference?.Close(result);
            }
            return Task.CompletedTask;
        }

        /// <summary>True while the last press was the primary button's beside the dialog, not in it.</summary>
        private bool _pressedOnBackground;

        private void OnBackgroundPress(MouseEventArgs e) => _pressedOnBackground = e.Button == 0;

        /// <summary>
        /// A click lands on the background also when it was pressed in the dialog and released beside
        /// it (a button that moved under the pointer): only one pressed on the background cancels.
        /// </summary>
        private Task OnBackgroundClick()
        {
            var pressed = _pressedOnBackground;
            _pressedOnBackground = false;
            return !pressed || (Options?.DisableBackgroundCancel ?? Host?.DisableBackgroundCancel ?? false) ? Task.CompletedTask : CancelAsync();
        }

        /// <summary>
        /// Its handlers only mark a press or close through the host, which renders: an event redraws
        /// neither the dialog nor, through it, its content (which would be handed its parameters again).
        /// </summary>
        Task IHandleEvent.HandleEventAsync(EventCallbackWorkItem callback, object arg) => callback.InvokeAsync(arg);

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            var size = (Options?.Size ?? Host?.Size ?? ModalSize.Default).ToDescription();
            var scrollable = Options?.ContentScrollable ?? Host?.ContentScrollable ?? false ? "modal-dialog-scrollable" : "";

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "modal fade show d-block");
            builder.AddAttribute(2, "id", "modal-" + Id);
            builder.AddAttribute(3, "tabindex", "-1");
            builder.AddAttribute(4, "role", "dialog");
            builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnBackgroundClick));
            builder.AddAttribute(5, "onmousedown", EventCallback.Factory.Create<MouseEventArgs>(this, OnBackgroundPress));
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", $"modal-dialog {size} {scrollable}".Trim());
            builder.AddAttribute(8, "role", "document");
            builder.AddEventStopPropagationAttribute(9, "onclick", true);
            builder.AddAttribute(9, "onmousedown", EventCallback.Factory.Create<MouseEventArgs>(this, () => _pressedOnBackground = false));
            builder.AddEventStopPropagationAttribute(9, "onmousedown", true);
            builder.OpenComponent<CascadingValue<ModalInstance>>(10);
            builder.AddAttribute(11, "Value", this);
            builder.AddAttribute(12, "IsFixed", true);
            builder.AddAttribute(13, "ChildContent", Content);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
