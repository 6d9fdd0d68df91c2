/*
 * Acts as the root layout, cascading the logged-in identity and the server configuration to every
 * page. The Loader and NavigationHelper are always rendered. Then either the bare page body is
 * rendered (Integrated environment or kiosk mode), or the header, menu and body. OnParametersSet
 * reads the isKiosk query flag on each navigation. OnInitializedAsync hooks authentication and
 * password-expiry events, then loads the identity and configuration through members from the base
 * class. Authentication changes refresh the identity and re-render. Password expiry opens a
 * change-password modal.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Domain.Configuration.Models;
using Velvobex.Portal.ServiceModel.Domain.Configuration.Queries;
using Velvobex.Portal.ServiceModel.Utility;
using System;
using System.Threading.Tasks;
using Velvobex.Portal.Blazor.Modals.Security;
using Microsoft.Extensions.Primitives;
using Microsoft.AspNetCore.WebUtilities;

namespace Velvobex.Portal.Blazor.Shared
{
    public class MainLayout : VelvobexLayoutComponentBase
        {
            [Inject] private IWebAssemblyHostEnvironment HostEnvironment { get; set; }
            [Inject] private NavigationManager NavigationManager { get; set; }

            private AuthenticationState _authenticationState;
            private ConfigurationModel Configuration { get; set; }
            private VelvobexIdentity LoggedInUser { get; set; }
            [CascadingParameter] public ModalLogin ModalLogin { get; set; }
            /// <summary>
            /// Set only from a parseable isKiosk query value; otherwise it keeps its previous
            /// value.
            /// </summary>
            public bool IsKiosk { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Identity is the outer cascade and configuration the inner. Both may be null on the
            // first render, which happens before OnInitializedAsync's awaits complete.
            builder.OpenComponent<CascadingValue<VelvobexIdentity>>(0);
            builder.AddAttribute(1, "Value", LoggedInUser);
            builder.AddAttribute(2, "ChildContent", new RenderFragment(userContent =>
            {
                userContent.OpenComponent<CascadingValue<ConfigurationModel>>(3);
                userContent.AddAttribute(4, "Value", Configuration);
                userContent.AddAttribute(5, "ChildContent", new RenderFragment(RenderPage));
                userContent.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderPage(RenderTreeBuilder builder)
        {
            // Rendered before the layout branch, so the spinner also works in body-only mode.
            builder.OpenComponent<Loader>(6);
            builder.CloseComponent();
            builder.OpenComponent<NavigationHelper>(8);
            builder.CloseComponent();

            // The environment name comparison is exact and case-sensitive.
            var bodyOnly = HostEnvironment.Environment == "Integrated" || IsKiosk;
            if (bodyOnly)
            {
                builder.AddContent(9, Body);
                return;
            }

            builder.OpenComponent<NavHeader>(10);
            builder.CloseComponent();
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "page-content");
            builder.OpenComponent<NavMenu>(13);
            builder.CloseComponent();
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "content-wrapper");
            builder.AddContent(17, Body);
            builder.CloseElement();
            builder.CloseElement();
        }


        protected override void OnParametersSet()
            {
                // ParseQuery accepts the leading '?' that Uri.Query includes.
                var query = QueryHelpers.ParseQuery(NavigationManager.ToAbsoluteUri(NavigationManager.Uri).Query);

                // bool.TryParse ignores case, so "?isKiosk=True" sets true, while "?isKiosk=1"
                // fails and leaves IsKiosk unchanged.
                if (query.TryGetValue("isKiosk", out StringValues idValue) && bool.TryParse(idValue.ToString(), out var id))
                {
                    IsKiosk = id;

                }
            }







        protected override async Task OnInitializedAsync() {
                await base.OnInitializedAsync();

            // Handlers are attached before the state is awaited, so a change raised during loading
            // is still seen. The next cast throws InvalidCastException unless the provider is a
            // HostAuthenticationStateProvider.
            AuthenticationStateProvider.AuthenticationStateChanged += OnAuthenticationStateChanged;

            ((HostAuthenticationStateProvider)AuthenticationStateProvider).PasswordExpired += OnPasswordExpired;

            _authenticationState = await AuthenticationStateProvider.GetAuthenticationStateAsync();
                // The as-cast yields null for any identity that is not a VelvobexIdentity.
                LoggedInUser = _authenticationState?.User.Identity as VelvobexIdentity;

                // The configuration is fetched after the identity. Its arrival triggers the
                // re-render that follows OnInitializedAsync.
                Configuration = await Client.GetAsync(new GetConfiguration());
            }

            /// <summary>
            /// The provider supplies a task, which is awaited before the identity is replaced.
            /// StateHasChanged then pushes the new cascading value to descendants.
            /// </summary>
            private async void OnAuthenticationStateChanged(Task<AuthenticationState> task) {
                _authenticationState = await task;
                LoggedInUser = _authenticationState?.User.Identity as VelvobexIdentity;
                StateHasChanged();
            }

        private async void OnPasswordExpired(object sender, EventArgs e)
        {
            // DisableBackgroundCancel is set, and the modal gets a tuple of a null string and true
            // as its parameter.
            await ShowModal<ChangePasswordModal>(((string)null, true), true,
                new ModalOptions { DisableBackgroundCancel = true });
        }
    }
    }
