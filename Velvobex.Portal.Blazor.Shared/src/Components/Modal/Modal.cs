using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;

namespace Velvobex.Portal.Blazor.Shared.Components.Modal
{
    /// <summary>
    /// The host of the modals that ModalService opens: it renders each open modal, newest on top,
    /// over one backdrop, and on a close request removes the modal and hands its result on. Its
    /// parameters are the defaults for modals whose options leave them unset.
    /// </summary>
    public class Modal : ComponentBase, IDisposable
    {
        private readonly List<ModalReference> _modals = new();
        private string _address;

        [Inject] private IModalService ModalService { get; set; }
        [Inject] private NavigationManager Navigation { get; set; }

        [Parameter] public ModalSize? Size { get; set; }
        [Parameter] public bool? ContentScrollable { get; set; }
        [Parameter] public bool? DisableBackgroundCancel { get; set; }

        protected override void OnInitialized()
        {
            if (ModalService is ModalService service)
            {
                service.OnModalInstanceAdded += OnModalInstanceAdded;
                service.OnModalCloseRequested += OnModalCloseRequested;
            }
            _address = Navigation.Uri;
            Navigation.LocationChanged += OnLocationChanged;
        }

        /// <summary>
        /// A dialog that navigates to a page is not left open over it; the same address set again
        /// from outside the app (as the older site's frame does when it loads) leaves the dialogs open.
        /// </summary>
        private void OnLocationChanged(object sender, Microsoft.AspNetCore.Components.Routing.LocationChangedEventArgs e)
        {
            if (e.IsNavigationIntercepted && e.Location == _address)
                return;
            _address = e.Location;
            foreach (var modal in _modals.ToList())
                OnModalCloseRequested(modal, ModalResult.Cancel());
        }

        private void OnModalInstanceAdded(ModalReference modal)
        {
            _modals.Add(modal);
            InvokeAsync(StateHasChanged);
        }

        private void OnModalCloseRequested(ModalReference modal, ModalResult result)
        {
            _modals.Remove(modal);
            modal.Dismiss(result);
            InvokeAsync(StateHasChanged);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (_modals.Count == 0)
                return;

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "modal-backdrop fade show");
            builder.CloseElement();
            builder.OpenComponent<CascadingValue<Modal>>(2);
            builder.AddAttribute(3, "Value", this);
            builder.AddAttribute(4, "IsFixed", true);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(content =>
            {
                foreach (var modal in _modals)
                {
                    content.OpenElement(6, "div");
                    content.SetKey(modal.Id);
                    content.AddContent(7, modal.ModalInstance);
                    content.CloseElement();
                }
            }));
            builder.CloseComponent();
        }

        public void Dispose()
        {
            if (ModalService is ModalService service)
            {
                service.OnModalInstanceAdded -= OnModalInstanceAdded;
                service.OnModalCloseRequested -= OnModalCloseRequested;
            }
            Navigation.LocationChanged -= OnLocationChanged;
        }
    }
}
