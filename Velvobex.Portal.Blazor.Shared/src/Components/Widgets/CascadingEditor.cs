/*
 * Blazor component that lets the user add, edit and delete navigation menu entries through modal
 * dialogs, changing the passed navigation models in place. Assigning Edit stores the mode, passes
 * it to the history service to block or allow navigation, and re-renders. AddMenu and EditMenu
 * copy the modal's NavigationContent result into the models and then force a full page load.
 * DeleteMenu only removes the entry and re-renders. Restart sends a restart request through the
 * JSON client.
 */
using Velvobex.Portal.Blazor.Infrastructure;
using Velvobex.Portal.Blazor.Shared.Components.History;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;
using Velvobex.Portal.Blazor.Shared.Components.Pages;
using Velvobex.Portal.Blazor.Shared.Components.Widgets.Services;
using Velvobex.Portal.Blazor.Shared.Models;
using Velvobex.Portal.ServiceModel.Domain.Application.Commands;
using Velvobex.Portal.ServiceModel.Domain.Navigation.Models;
using Velvobex.Portal.ServiceModel.Domain.Portal.Models;
using Velvobex.Portal.ServiceModel.Infrastructure;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using System.Reflection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Velvobex.Portal.Blazor.Shared.Components.Widgets
{
    public partial class CascadingEditor : OwningComponentBase
    {
        [Inject] public NavigationManager Navigation { get; set; }
        [Inject] public JsonHttpClient Client { get; set; }
        [Inject] public IHistoryService History { get; set; }
        [Inject] NavigationManager NavigationManager { get; set; }
        [Inject] EditorService EditorService { get; set; }

        [CascadingParameter(Name = "PageType")]
        public Type PageType { get; set; }

        [CascadingParameter]
        public CustomRouter Router { get; set; }

        [CascadingParameter]
        public IModalService Modal { get; set; }

        [CascadingParameter]
        public Assembly[] Assemblies { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        /// <summary>
        /// Backing field for Edit; Refresh reads it to decide whether navigation is blocked.
        /// </summary>
        private bool edit;
        [Parameter]
        public bool Edit
        {
            get => edit;
            set
            {
                edit = value;
                // Runs on every assignment, even when the value is unchanged, so the history
                // service and the rendered output follow the latest Edit value.
                Refresh();
            }
        }

        public event EventHandler PageAdded;

        public async Task DeleteMenu(
            NavigationModel menuItem,
            UserNavigationModel navigationModel)
        {
            // Awaiting Result suspends until the dialog closes; nothing is removed unless it was
            // confirmed.
            var modalResult = await Modal.Show<DeletePageModal>("Delete Menu", new ModalParameters()
                .Add("Id", menuItem.Id)).Result;

            if (!modalResult.Cancelled)
            {
                // Top-level entries are the default list to remove from.
                var list = navigationModel.NavigationItems;
                if (menuItem.ParentNavigationId != null)
                {
                    // The parent is searched only among top-level entries; if none matches, the
                    // top-level list stays the target.
                    var parentMenu = navigationModel.NavigationItems.FirstOrDefault(n => n.Id == menuItem.ParentNavigationId);
                    if (parentMenu != null)
                        list = parentMenu.Children;
                }

                list.Remove(menuItem);

                // InvokeAsync marshals the re-render onto the renderer's synchronization context.
                await InvokeAsync(StateHasChanged);
            }
        }

        public async Task AddMenu(
            UserNavigationModel navigationModel,
            string navigationParentId, List<NavigationModel> navigationItems)
        {
            var modalResult = await Modal.Show<AddPageModal>("Add Page", new ModalParameters()
                .Add("NavigationParentId", navigationParentId)
                .Add("NavigationItems", navigationItems)
                .Add("IsNew", true), ModalSize.Large).Result;

            if (!modalResult.Cancelled)
            {
                var newPageResult = (NavigationContent)modalResult.Data;

                // Content is optional: the navigation entry is always added, but content items and
                // the route are added only when content exists.
                if (newPageResult.ContentModel != null)
                {
                    navigationModel.ContentItems.Add(newPageResult.ContentModel);
                }
                navigationItems.Add(newPageResult.NavigationModel);
                if(newPageResult.ContentModel!=null)
                {
                    // Registering the route with the router makes the new page reachable by URL.
                    await Router.AddRoute(newPageResult.NavigationModel, newPageResult.ContentModel);
                }

                // forceLoad true reloads the whole app from the server, to the new page's Url when
                // one was returned, otherwise to the current address.
                if (!string.IsNullOrWhiteSpace(newPageResult.Url))
                    Navigation.NavigateTo(newPageResult.Url, true);
                else
                    Navigation.NavigateTo(NavigationManager.Uri, true);
            }
        }

        public async Task EditMenu(NavigationModel menuItem, 
            UserNavigationModel navigationModel)
        {
            var modalResult = await Modal.Show<AddPageModal>("Edit Page", new ModalParameters()
                .Add("NavigationModel", menuItem)
                .Add("NavigationParentId", menuItem.IsSubMenu? menuItem.Id :null)
                .Add("NavigationItems", menuItem.Children)
                .Add("IsNew", false), ModalSize.Large).Result;

            if (!modalResult.Cancelled)
            {
                var newPageResult = (NavigationContent)modalResult.Data;
                // Only Icon, Name and Key are copied back onto the existing entry; other fields
                // from the dialog result are not applied.
                menuItem.Icon = newPageResult.NavigationModel.Icon;
                menuItem.Name = newPageResult.NavigationModel.Name;
                menuItem.Key = newPageResult.NavigationModel.Key;

                await InvokeAsync(StateHasChanged);

                if (!string.IsNullOrWhiteSpace(newPageResult.Url))
                    Navigation.NavigateTo(newPageResult.Url, true);
                else
                    Navigation.NavigateTo(NavigationManager.Uri, true);
            }
        }

        public async Task Restart()
        {
            await Client.PostAsync(new RestartApplicationRequest());
        }

        async Task Refresh()
        {
            // While editing, the history service is told to prevent navigation; leaving edit mode
            // allows it again.
            History.SetPreventNavigation(edit);
            await InvokeAsync(StateHasChanged);
        }
    }
}
