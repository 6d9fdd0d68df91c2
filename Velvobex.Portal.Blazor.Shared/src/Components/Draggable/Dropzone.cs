using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Velvobex.Portal.Blazor.Shared.Components.Draggable.Services;

namespace Velvobex.Portal.Blazor.Shared.Components.Draggable
{
    /// <summary>
    /// Shows Items in order; while Edit is on, an item can be dragged onto another to take its
    /// place in the list (the list itself is reordered). OnItemDrop then reports the moved item.
    /// </summary>
    public class Dropzone<T> : ComponentBase
    {
        [Inject] private DragDropService<T> DragDropService { get; set; }

        [Parameter] public IList<T> Items { get; set; }
        [Parameter] public bool Edit { get; set; }
        [Parameter] public EventCallback<T> OnItemDrop { get; set; }
        [Parameter] public RenderFragment<T> ChildContent { get; set; }

        private void OnDragStart(T item)
        {
            DragDropService.ActiveItem = item;
            DragDropService.Items = Items;
        }

        private async Task OnDrop(T target)
        {
            var item = DragDropService.ActiveItem;
            var fromThisList = ReferenceEquals(DragDropService.Items, Items);
            DragDropService.Reset();
            if (!fromThisList || item == null || Equals(item, target))
                return;

            // Taking the target's index before the removal puts a dragged-down item after the
            // target and a dragged-up one before it.
            var index = Items.IndexOf(target);
            Items.Remove(item);
            Items.Insert(index, item);
            await OnItemDrop.InvokeAsync(item);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dropzone");
            foreach (var item in Items ?? Array.Empty<T>())
            {
                builder.OpenElement(2, "div");
                builder.SetKey(item);
                builder.AddAttribute(3, "class", "draggable");
                builder.AddAttribute(4, "draggable", Edit ? "true" : "false");
                if (Edit)
                {
                    builder.AddAttribute(5, "ondragstart", EventCallback.Factory.Create<DragEventArgs>(this, () => OnDragStart(item)));
                    builder.AddAttribute(6, "ondragover", EventCallback.Factory.Create<DragEventArgs>(this, () => { }));
                    builder.AddEventPreventDefaultAttribute(7, "ondragover", true);
                    builder.AddAttribute(8, "ondrop", EventCallback.Factory.Create<DragEventArgs>(this, () => OnDrop(item)));
                }
                builder.AddContent(9, ChildContent?.Invoke(item));
                builder.CloseElement();
            }
            builder.CloseElement();
        }
    }
}
