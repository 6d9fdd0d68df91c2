using Microsoft.AspNetCore.Components;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;

namespace Velvobex.Portal.Blazor.Shared.Components.Modal
{
    /// <summary>
    /// An open modal: its id, the fragment that renders its ModalInstance, and the result that
    /// completes when the Modal host closes it.
    /// </summary>
    public class ModalReference : IModalReference
    {
        private readonly TaskCompletionSource<ModalResult> _result = new(TaskCreationOptions.RunContinuationsAsynchronously);
        private readonly ModalService _modalService;

        public ModalReference(Guid id, RenderFragment modalInstance, ModalService modalService)
        {
            Id = id;
            ModalInstance = modalInstance;
            _modalService = modalService;
        }

        public Guid Id { get; }

        public RenderFragment ModalInstance { get; }

        /// <summary>The rendered ModalInstance, set when it is created.</summary>
        public ModalInstance ModalInstanceRef { get; set; }

        public Task<ModalResult> Result => _result.Task;

        public void Close() => _modalService.Close(this);

        public void Close(ModalResult result) => _modalService.Close(this, result);

        /// <summary>Called by the host once the modal is gone: hands the result to whoever waits.</summary>
        internal void Dismiss(ModalResult result)
        {
            if (ModalInstanceRef != null)
                ModalInstanceRef.IsClosed = true;
            _result.TrySetResult(result);
        }
    }
}
