/*
 * Shows the navigation tree to signed-in users and lets them add root-level items that either link
 * to content or open a submenu. On load it fetches the full content list once and then the
 * navigation roots. Two flags pick which add form is open, and CancelEdit keeps at most one of
 * them set. HandleAddItem posts the command for the open form, closes the form, reloads the roots
 * and then awaits AppState.ChangeMenu.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Velvobex.Portal.ServiceModel.Domain.Navigation.Models;
using Velvobex.Portal.ServiceModel.Infrastructure;
using Velvobex.Portal.ServiceModel.Domain.Navigation.Commands;
using Velvobex.Portal.ServiceModel.Domain.Content.Models;
using Velvobex.Portal.ServiceModel.Domain.Content.Queries;
using Velvobex.Portal.ServiceModel.Domain.Navigation.Queries;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.Blazor.Pages.Navigation
{
    [Authorize]
    [Route("/Portal/Navigation")]
    public partial class Navigation : ComponentBase
    {
        [Inject]
        IJSRuntime JSRuntime { get; set; }

        [Inject]
        JsonHttpClient Client { get; set; }

        [Inject]
        Velvobex.Portal.Blazor.Shared.Infrastructure.ApplicationStateContainer AppState { get; set; }

        List<NavigationModel> Roots { get; set; }

        List<ContentModel> AllContent { get; set; }

        List<ContentModel> ContentOptions { get; set; }

        bool ShowAddContent { get; set; }

        bool ShowAddSubmenu { get; set; }

        public string NameForAdd { get; set; }

        public string ContentIdForAdd { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // AllContent is fetched only here; RefreshView does not reload it after an add.
            AllContent = (await Client.GetAsync<GetContent, QueryList<ContentModel>>()).Results;

            await RefreshView();
        }

        async Task RefreshView()
        {
            // Replaces Roots with a fresh list from the server, so each add is followed by a full
            // reload rather than a local insert.
            Roots = (await Client.GetAsync<GetNavigationFull, QueryList<NavigationModel>>()).Results;
        }

        async Task HandleShowAddContent()
        {
            // Closing any open form first keeps at most one of the two flags true.
            CancelEdit();
            // Options are requested with no parent id.
            var options = await Client.GetAsync<GetAddContentOptions, QueryList<ContentModel>>(new GetAddContentOptions() { ParentId = null });
            ContentOptions = options.Results;
            // The select shows its first option while bound to null, so that option is preset,
            // as NavigationSet does.
            ContentIdForAdd = ContentOptions.FirstOrDefault()?.Id;
            ShowAddContent = true;
        }

        void HandleShowAddSubmenu()
        {
            CancelEdit();
            ShowAddSubmenu = true;
        }
        
        void CancelEdit()
        {
            // Only the flags are reset, so NameForAdd and ContentIdForAdd keep their last values
            // into the next form.
            ShowAddContent = ShowAddSubmenu = false;
        }
        
        async Task HandleAddItem()
        {
            // Anything other than ShowAddContent, including neither form being open, posts a
            // submenu.
            if (ShowAddContent)
            {
                await Client.PostAsync(new CreateContentNavigationCommand()
                {
                    Id = null,
                    Name = NameForAdd,
                    ContentId =  ContentIdForAdd,
                });
                CancelEdit();
                await RefreshView();
                await AppState.ChangeMenu();
            }
            else 
            {
                await Client.PostAsync(new CreateSubmenuNavigationCommand()
                {
                    Id = null,
                    Name = NameForAdd,
                });
                CancelEdit();
                await RefreshView();
                await AppState.ChangeMenu();
            }
        }
    }
}
