namespace Velvobex.Portal.Blazor.Shared.Components.Draggable.Services
{
    /// <summary>The item being dragged between or within Dropzones of T, and the list it came from.</summary>
    public class DragDropService<T>
    {
        public T ActiveItem { get; set; }

        public IList<T> Items { get; set; }

        public void Reset()
        {
            ActiveItem = default;
            Items = null;
        }
    }
}
