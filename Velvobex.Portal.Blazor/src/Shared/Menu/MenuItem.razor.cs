/*
 * Renders one navigation menu entry as an li holding a UrlWidget link with icon and name. Submenus
 * get a nested ul of MenuItem children, so the tree renders recursively. In edit mode entries get
 * edit and delete buttons, submenus get a drop zone for moving or adding content into them, and
 * entries can be dragged. Drag feedback lives in each instance, while the dragged entry sits in
 * one static field shared by every MenuItem. A completed drop posts a ReorderPageCommand and then
 * has NavMenu reload the whole menu.
 */
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Velvobex.Portal.Blazor.Shared.Components.Widgets;
using Velvobex.Portal.Blazor.Shared.Extensions;
using Velvobex.Portal.ServiceModel.Domain.Content.Commands;
using Velvobex.Portal.ServiceModel.Domain.Content.Models;
using Velvobex.Portal.ServiceModel.Domain.Navigation.Commands;
using Velvobex.Portal.ServiceModel.Domain.Navigation.Models;
using Velvobex.Portal.ServiceModel.Domain.Portal.Models;
using Velvobex.Portal.ServiceModel.Infrastructure;

namespace Velvobex.Portal.Blazor.Shared.Menu
{
    public class MenuItem : ComponentBase
    {
        [CascadingParameter]
        public CascadingEditor Editor { get; set; }
        [CascadingParameter]
        public AuthenticationState AuthenticationState { get; set; }
        [Inject]
        AuthenticationStateProvider AuthenticationStateProvider { get; set; }
        [Inject]
        JsonHttpClient Client { get; set; }
        [Parameter]
        public NavMenu NavMenu { get; set; }
        [Parameter]
        public NavigationModel NavigationItem { get; set; }
        [Parameter]
        public ContentModel ContentItem { get; set; }
        [Parameter]
        public UserNavigationModel NavigationModel { get; set; }

        /// <summary>
        /// Set by HandleDragEnter. It is true while the drag is over this submenu's add-subfolder
        /// zone, which moves dropClass from the outer li to that zone.
        /// </summary>
        private bool isChild;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "li");
            // The dropzone class appears only in edit mode on entries with a positive Order.
            // dropClass goes on the outer li unless isChild has moved it to the inner zone.
            builder.AddAttribute(1, "class", "nav-item " + (NavigationItem.IsSubMenu ? "nav-item-submenu" : "") + " " + (Editor.Edit && NavigationItem.Order > 0 ? "dropzone" : "") + " " + (isChild ? "" : dropClass));
            // Only edit mode and entries with a positive Order can be dragged, and only if the
            // entry has a CustomerId or the user is a Velvobex admin.
            builder.AddAttribute(2, "draggable", Editor.Edit && NavigationItem.Order > 0 && (!string.IsNullOrWhiteSpace(NavigationItem.CustomerId) || AuthenticationState != null && AuthenticationState.User.IsVelvobexAdmin()) ? "true" : "false");
            // HTML drag and drop fires drop only on an element whose dragover default is
            // cancelled, so without this no entry would accept a drop.
            builder.AddAttribute(3, "ondragover", "event.preventDefault();");
            // Only root entries that are not submenus get their name as a tooltip; all others get
            // a blank title.
            builder.AddAttribute(4, "title", " " + (NavigationItem.IsRoot && !NavigationItem.IsSubMenu ? NavigationItem.Name : "") + " ");
            builder.AddAttribute(5, "ondragstart", EventCallback.Factory.Create<DragEventArgs>(this, e => HandleDragStart(e, NavigationItem)));
            builder.AddAttribute(6, "ondrop", EventCallback.Factory.Create<DragEventArgs>(this, e => HandleDrop(e, NavigationItem, false)));
            builder.AddAttribute(7, "ondragenter", EventCallback.Factory.Create<DragEventArgs>(this, e => HandleDragEnter(e, NavigationItem, false)));
            builder.AddAttribute(8, "ondragleave", EventCallback.Factory.Create<DragEventArgs>(this, e => HandleDragLeave(e, NavigationItem)));
            builder.AddAttribute(59, "ondragend", EventCallback.Factory.Create<DragEventArgs>(this, e => HandleDragEnd(e)));
            builder.OpenComponent<UrlWidget>(9);
            builder.AddAttribute(10, "NavigationItem", NavigationItem);
            builder.AddAttribute(11, "ContentItem", ContentItem);
            builder.AddAttribute(12, "ChildContent", new RenderFragment(itemBuilder =>
            {
                // An explicit Icon such as "folder" becomes "fas fa-folder". Without one,
                // top-level entries get a location arrow and nested entries get no icon.
                if (!string.IsNullOrWhiteSpace(NavigationItem.Icon))
                {
                    itemBuilder.OpenElement(13, "i");
                    itemBuilder.AddAttribute(14, "class", "fas fa-" + NavigationItem.Icon);
                    itemBuilder.CloseElement();
                }
                else if (NavigationItem.ParentNavigationId == null)
                {
                    itemBuilder.AddMarkupContent(15, "<i class=\"fas fa-location-arrow\"></i>");
                }
                itemBuilder.OpenElement(16, "span");
                // Content that exists but is not visible shows its name in italics; a null
                // ContentItem shows the name plainly.
                if (ContentItem != null && !ContentItem.IsVisible)
                {
                    itemBuilder.OpenElement(17, "i");
                    itemBuilder.AddContent(18, NavigationItem.Name);
                    itemBuilder.CloseElement();
                }
                else
                {
                    itemBuilder.AddContent(19, NavigationItem.Name);
                }
                itemBuilder.CloseElement();
                // The edit and delete buttons need edit mode plus either a CustomerId on the entry
                // or the GodMode role. This differs from the admin check used for dragging.
                if (Editor.Edit && (!string.IsNullOrWhiteSpace(NavigationItem.CustomerId) || AuthenticationState != null && AuthenticationState.User.IsInRole("GodMode")))
                {
                    itemBuilder.OpenElement(20, "button");
                    itemBuilder.AddAttribute(21, "type", "button");
                    itemBuilder.AddAttribute(22, "class", "btn btn-primary text-white btn-icon position-absolute btn-nav-edit");
                    itemBuilder.AddAttribute(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Editor.EditMenu(NavigationItem, NavigationModel)));
                    // Keeps the click from bubbling to the enclosing UrlWidget link, whose onclick
                    // would navigate as well.
                    itemBuilder.AddEventStopPropagationAttribute(24, "onclick", true);
                    itemBuilder.AddMarkupContent(25, "<i class=\"fas fa-pencil m-0\"></i>");
                    itemBuilder.CloseElement();
                    itemBuilder.OpenElement(27, "button");
                    itemBuilder.AddAttribute(28, "type", "button");
                    itemBuilder.AddAttribute(29, "class", "btn btn-danger text-white btn-icon position-absolute btn-nav-delete");
                    itemBuilder.AddAttribute(30, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Editor.DeleteMenu(NavigationItem, NavigationModel)));
                    itemBuilder.AddEventStopPropagationAttribute(31, "onclick", true);
                    itemBuilder.AddMarkupContent(32, "<i class=\"fas fa-trash m-0\"></i>");
                    itemBuilder.CloseElement();
                }
            }));
            builder.CloseComponent();
            // The child list renders when HasContent finds content below the submenu in
            // NavigationModel.ContentItems, or in any case in edit mode so that empty submenus
            // still show their drop zone.
            if (NavigationItem.IsSubMenu && (NavigationItem.HasContent(NavigationModel.ContentItems) || Editor.Edit))
            {
                builder.OpenElement(33, "ul");
                builder.AddAttribute(34, "class", "nav nav-group-sub");
                builder.AddAttribute(35, "data-submenu-title", NavigationItem.Name);
                foreach (var child in NavigationItem.Children)
                {
                    // childContent is null when no item matches the child's ContentId. The child
                    // is then still shown if HasContent finds content beneath it.
                    var childContent = NavigationModel.ContentItems.FirstOrDefault(c => c.Id == child.ContentId);
                    if (Editor.Edit || childContent != null || child.HasContent(NavigationModel.ContentItems))
                    {
                        // The child gets NavigationModel and NavMenu passed on, while Editor and
                        // AuthenticationState reach it as cascading values.
                        builder.OpenComponent<MenuItem>(36);
                        builder.AddAttribute(37, "NavigationItem", child);
                        builder.AddAttribute(38, "ContentItem", childContent);
                        builder.AddAttribute(39, "NavigationModel", NavigationModel);
                        builder.AddAttribute(40, "NavMenu", NavMenu);
                        builder.CloseComponent();
                    }
                }
                // Edit mode adds a trailing li whose drops use isChild true, meaning "move into
                // this submenu". It also holds the button that adds content under this submenu.
                if (Editor.Edit)
                {
                    builder.OpenElement(41, "li");
                    builder.AddAttribute(42, "class", "nav-item  " + (Editor.Edit ? "dropzone" : "") + " " + (isChild ? dropClass : ""));
                    builder.AddAttribute(43, "draggable", "false");
                    builder.AddAttribute(44, "ondragover", "event.preventDefault();");
                    // Stopping these events keeps them from bubbling to this component's outer li.
                    // That handler would otherwise run next with isChild false and take the
                    // highlight back. Drop is not stopped.
                    builder.AddEventStopPropagationAttribute(45, "ondragenter", true);
                    builder.AddEventStopPropagationAttribute(46, "ondragleave", true);
                    builder.AddAttribute(47, "ondrop", EventCallback.Factory.Create<DragEventArgs>(this, e => HandleDrop(e, NavigationItem, true)));
                    builder.AddAttribute(48, "ondragenter", EventCallback.Factory.Create<DragEventArgs>(this, e => HandleDragEnter(e, NavigationItem, true)));
                    builder.AddAttribute(49, "ondragleave", EventCallback.Factory.Create<DragEventArgs>(this, e => HandleDragLeave(e, NavigationItem)));
                    builder.OpenElement(50, "div");
                    builder.AddAttribute(51, "class", "nav-link");
                    builder.AddMarkupContent(52, "<span>Add Subfolder Content &nbsp;</span>");
                    builder.OpenElement(53, "button");
                    builder.AddAttribute(54, "type", "button");
                    builder.AddAttribute(55, "class", "btn btn-success text-white btn-icon position-absolute btn-nav-delete");
                    builder.AddEventStopPropagationAttribute(56, "onclick", true);
                    // Passes this submenu's id as the parent for new content, together with its
                    // current children.
                    builder.AddAttribute(57, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Editor.AddMenu(NavigationModel, NavigationItem.IsSubMenu ? NavigationItem.Id : null, NavigationItem.Children)));
                    builder.AddMarkupContent(58, "<i class=\"fas fa-plus m-0\"></i>");
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();
        }

        /// <summary>
        /// CSS class for the current drop feedback: "can-drop", "cannot-drop" or empty.
        /// </summary>
        private string dropClass = "";
        /// <summary>
        /// Set on dragenter and read by HandleDrop, so a drop is carried out only when the last
        /// enter judged the target valid.
        /// </summary>
        private bool canDrop;
        /// <summary>
        /// Counts dragenter minus dragleave, because both also fire as the pointer crosses the li's
        /// child elements. Feedback is cleared only when the count is back at 0.
        /// </summary>
        private int dragCounter;
        /// <summary>
        /// Static so that every MenuItem sees the dragged entry, since a drag starts in one
        /// instance and is entered and dropped on others.
        /// </summary>
        static NavigationModel draggedModel;

        private void HandleDragStart(DragEventArgs e, NavigationModel target)
        {
            // dragstart bubbles from a nested entry up to each parent MenuItem's li. The innermost
            // handler runs first, and this check keeps the parents from replacing its entry with
            // their own.
            if (draggedModel == null)
            {
                draggedModel = target;
            }
        }

        private void HandleDragEnd(DragEventArgs e)
        {
            // A drag that ends without a drop in this menu must not leave its entry behind.
            draggedModel = null;
        }

        private void HandleDragEnter(DragEventArgs e, NavigationModel drop, bool isChild = false)
        {
            if (draggedModel == null)
            {
                dropClass = "";
                return;
            }
            this.isChild = isChild;
            dragCounter++;
            // A target is rejected when its Order is negative, when it is the dragged entry
            // itself, or when it is the dragged entry's current parent. For example, with entry 7
            // under parent 3 dragged over 3, canDrop is false but dropClass is empty. Over 7
            // itself the class is cannot-drop.
            if (drop.Order < 0 || drop.Id == draggedModel.Id || (draggedModel.ParentNavigationId != null && draggedModel.ParentNavigationId == drop.Id))
            {
                dropClass = "cannot-drop";
                if (draggedModel.ParentNavigationId != null && draggedModel.ParentNavigationId == drop.Id)
                {
                    dropClass = "";
                }
                canDrop = false;
            }
            else
            {
                dropClass = "can-drop";
                canDrop = true;
            }
        }

        private void HandleDragLeave(DragEventArgs e, NavigationModel drop)
        {
            // Balances the count from HandleDragEnter. canDrop is reset along with the class, so a
            // drop after fully leaving does nothing.
            dragCounter--;
            if (dragCounter == 0)
            {
                dropClass = "";
                canDrop = false;
            }
        }

        private async Task HandleDrop(DragEventArgs e, NavigationModel target, bool isChild)
        {
            // The dragged entry is read before the shared state is cleared. Clearing comes before
            // the canDrop check, so a rejected drop still ends the drag. A drop on a nested entry
            // bubbles to its parents after the drag was ended there: they have nothing to move.
            var subTarget = draggedModel;
            dragCounter = 0;
            dropClass = "";
            draggedModel = null;
            if (!canDrop || subTarget == null)
            {
                return;
            }
            canDrop = false;

            // The same parent on an ordinary entry, not the add zone, means reordering within one
            // list. Top-level entries qualify because both parents are null. The target is sent as
            // ReplaceNavigationId.
            if (subTarget.ParentNavigationId == target.ParentNavigationId && !isChild)
            {
                await Client.PostAsync(new ReorderPageCommand
                {
                    Id = subTarget.Id,
                    ReplaceNavigationId = target.Id
                });
            }
            else
            {
                // Otherwise the entry changes parent. For example, entry 7 dropped on submenu 5's
                // add zone sends Replace null and Parent 5. Dropped on entry 9 under parent 4, it
                // sends Replace 9 and Parent 4.
                await Client.PostAsync(new ReorderPageCommand
                {
                    Id = subTarget.Id,
                    ReplaceNavigationId = isChild ? null : target.Id,
                    ParentNavigationId = isChild ? target.Id : target.ParentNavigationId
                });
            }
            // The menu is rebuilt from the server after the move instead of being patched locally.
            await NavMenu.ReloadMenu();
        }
    }
}
