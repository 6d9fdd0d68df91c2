/*
 * Renders a page footer with optional caller content above a row of up to three icon buttons: log
 * out, open the current building's page, and go to task management. The button styles depend on
 * whether child content is present and on which buttons are shown together. Each button is a
 * NavLink whose click runs a handler on this component. The navigation handlers move within the
 * app through the injected NavigationManager. Logout first posts an Authenticate request through
 * the injected JsonHttpClient, then forces a full reload at the app root.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Velvobex.Portal.ServiceModel.Infrastructure;
using ServiceStack;

namespace Velvobex.Portal.Blazor.Shared
{
    public class Footer : ComponentBase
    {
      
        [Parameter] public string BuildingId { get; set; }

        [Parameter] public bool ShowLogout { get; set; }
        [Parameter] public bool ShowBuilding { get; set; }
        [Parameter] public bool ShowLanding { get; set; }

        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // When no flag is set, the button row is skipped, and the child content row drops its
            // bottom margin.
            var hasActions = ShowLogout || ShowBuilding || ShowLanding;
            // Buttons get the light style when caller content sits above them, and the primary
            // white-text style otherwise.
            var buttonClass = ChildContent != null
                ? "btn btn-light btn-block"
                : "btn btn-primary text-white btn-block";

            // Each call uses seven consecutive sequence numbers, from sequence to sequence+6, so
            // callers start at 12, 19 and 26 to keep the ranges from overlapping.
            void RenderAction(int sequence, string cssClass, Func<Task> onClick, string icon)
            {
                builder.OpenElement(sequence, "div");
                builder.AddAttribute(sequence + 1, "class", "col pr-1 pl-1");
                builder.OpenComponent<NavLink>(sequence + 2);
                builder.AddAttribute(sequence + 3, "class", cssClass);
                // EventCallback.Factory.Create with this as receiver lets the component re-render
                // after the awaited handler finishes.
                builder.AddAttribute(sequence + 4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
                builder.AddAttribute(sequence + 5, "ChildContent", new RenderFragment(content =>
                    content.AddMarkupContent(sequence + 6, $"<i class=\"far {icon}\"></i>")));
                builder.CloseComponent();
                builder.CloseElement();
            }

            // The fixed numbers 0–11 and the separate ranges for the optional blocks keep each
            // frame's sequence stable when flags toggle between renders.
            builder.OpenElement(0, "footer");
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "container pt-2 pb-4");

            if (ChildContent != null)
            {
                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "class", "col-12");
                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", hasActions ? "row ml-1 mr-1 mb-2" : "row ml-1 mr-1");
                builder.AddContent(7, ChildContent);
                builder.CloseElement();
                builder.CloseElement();
            }

            if (hasActions)
            {
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "col-12");
                builder.OpenElement(10, "div");
                builder.AddAttribute(11, "class", "row ml-1 mr-1");

                if (ShowLogout)
                {
                    RenderAction(12, buttonClass, LogOut, "fa-sign-out");
                }

                if (ShowBuilding)
                {
                    RenderAction(19, buttonClass, NavigateToMyBuilding, "fa-home");
                }

                if (ShowLanding)
                {
                    // When the building button is hidden, the landing button matches the others.
                    // For example, with ShowBuilding true and no ChildContent, it becomes
                    // secondary while the other buttons stay primary.
                    var landingClass = !ShowBuilding
                        ? buttonClass
                        : ChildContent == null
                            ? "btn btn-secondary btn-block text-white"
                            : "btn btn-light btn-block";
                    RenderAction(26, landingClass, NavigateHome, "fa-building");
                }

                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
        }


        /// <summary>
        /// A null BuildingId interpolates to "ClientRequest/Building/". The returned false is a
        /// completed task that nothing reads.
        /// </summary>
        protected Task<bool> NavigateToMyBuilding()
        {
            var nextUri = $"ClientRequest/Building/{BuildingId}";
            // forceLoad and replace are both false, so this is a client-side route change that
            // adds a history entry.
            NavigationManager.NavigateTo(nextUri,false, false);

            return Task.FromResult(false);
        }

        protected Task<bool> NavigateHome()
        {
            NavigationManager.NavigateTo("TaskManagement",false, false);

            return Task.FromResult(false);
        }


        /// <summary>
        /// Navigation waits for the logout POST. If that call throws, the user stays on the page.
        /// </summary>
        protected async Task<bool> LogOut()
        {
            await Client.PostAsync<Authenticate>(new Authenticate()
            {
                provider = "logout"
            });
        
            // forceLoad true reloads the whole app at the base URI, so client-side state is
            // rebuilt from scratch.
            NavigationManager.NavigateTo("", true);
            return false;
         }


        [Inject] private JsonHttpClient Client { get; set; }
        [Inject] private NavigationManager NavigationManager { get; set; }
    }
}
