namespace Velvobex.Portal.Blazor.Shared.Components.Modal
{
    /// <summary>
    /// UI configuration options for <see cref="Modal"/> component
    /// </summary>
    public class ModalOptions
    {
        /// <summary>
        /// Indicates whether to show scrollbar or not, 
        /// </summary>
        public bool? ContentScrollable { get; set; }
        /// <summary>
        /// Change modal size.
        /// </summary>
        public ModalSize? Size { get; set; }
        /// <summary>
        /// Prevent closing modal when clicking outside the window area
        /// </summary>
        public bool? DisableBackgroundCancel { get; set; }
    }
}
