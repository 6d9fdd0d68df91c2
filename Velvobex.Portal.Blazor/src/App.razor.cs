/*
 * Root component of the portal. When it initializes it asks the API for the current customer and
 * sets the list of assemblies that hold routable pages. It renders a login modal and, next to it,
 * a chain of cascading providers around a custom router: authentication state, the assembly list,
 * notifications, context menu, tour guide, services and the captured login modal. A matched route
 * renders through an authorizing route view with MainLayout. An unmatched route shows a localized
 * not-found alert inside MainLayout. With no customer loaded, both cases show plain 404 markup
 * instead.
 */
using System.Net.Http.Json;
using System.Reflection;
using System.Text.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Velvobex.Portal.Blazor.Infrastructure;
using Velvobex.Portal.Blazor.Shared;
using Velvobex.Portal.Blazor.Shared.Components.ContextMenu;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Notification;
using Velvobex.Portal.Blazor.Shared.Components.TourGuide;
using Velvobex.Portal.Blazor.Shared.Components.Widgets;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Domain.Customer.Models;
using Velvobex.Portal.ServiceModel.Domain.Customer.Queries;
using Velvobex.Portal.ServiceModel.Domain.Navigation.Queries;
using Velvobex.Portal.ServiceModel.Domain.Translation.Models;
using Velvobex.Portal.ServiceModel.Infrastructure;

namespace Velvobex.Portal.Blazor;

/// <summary>
/// Root component whose render tree is written by hand. Customer is declared as a cascading
/// parameter, but at this level OnInitializedAsync assigns it from the API response.
/// </summary>
public class App : ComponentBase
{
    /// <summary>
    /// Set by the reference capture in BuildRouter once the router has rendered, and cascaded into
    /// found and not-found content; until that first render it is null.
    /// </summary>
    private CustomRouter _router = null!;

    /// <summary>
    /// Assigned at the end of OnInitializedAsync. The same array is cascaded to descendants and
    /// handed to the router so it can find pages in each assembly.
    /// </summary>
    private Assembly[] Assemblies { get; set; }

    [Inject]
    protected NavigationManager Navigation {get;set;}

    [Inject]
    protected JsonHttpClient Client {get;set;}


    /// <summary>
    /// Filled by the reference capture in BuildRenderTree rather than by a parent. It is cascaded
    /// into the routed tree and used by BuildNotAuthorized to start a login.
    /// </summary>
    [Parameter]
    public ModalLogin? ModalLogin { get; set; }

    [CascadingParameter]
    public CustomerModel? Customer { get; set; }

    /// <summary>
    /// The login modal is rendered first, as a sibling of the provider chain, so its reference can
    /// be captured and cascaded down. Each provider then wraps the next through its ChildContent,
    /// and the innermost one renders the router.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ModalLogin>(0);
        builder.AddComponentReferenceCapture(1, value => ModalLogin = (ModalLogin)value);
        builder.CloseComponent();
        builder.AddMarkupContent(2, "\r\n\r\n");

        builder.OpenComponent<CascadingAuthenticationState>(3);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(authBuilder =>
        {
            authBuilder.OpenComponent<CascadingValue<Assembly[]>>(5);
            authBuilder.AddAttribute(6, "Value", Assemblies);
            authBuilder.AddAttribute(7, "ChildContent", (RenderFragment)(assembliesBuilder =>
            {
                assembliesBuilder.OpenComponent<CascadingNotification>(8);
                assembliesBuilder.AddAttribute(9, "ChildContent", (RenderFragment)(notificationBuilder =>
                {
                    notificationBuilder.OpenComponent<CascadingContextMenu>(10);
                    notificationBuilder.AddAttribute(11, "ChildContent", (RenderFragment)(contextMenuBuilder =>
                    {
                        contextMenuBuilder.OpenComponent<CascadingTourGuide>(12);
                        contextMenuBuilder.AddAttribute(13, "ChildContent", (RenderFragment)(tourGuideBuilder =>
                        {
                            tourGuideBuilder.OpenComponent<CascadingServices>(14);
                            tourGuideBuilder.AddAttribute(15, "ChildContent", (RenderFragment)(servicesBuilder =>
                            {
                                // Cascades whatever modal reference has been captured at the time
                                // this fragment runs.
                                servicesBuilder.OpenComponent<CascadingValue<ModalLogin>>(16);
                                servicesBuilder.AddAttribute(17, "Value", ModalLogin);
                                servicesBuilder.AddAttribute(18, "ChildContent", (RenderFragment)BuildRouter);
                                servicesBuilder.CloseComponent();
                            }));
                            tourGuideBuilder.CloseComponent();
                        }));
                        contextMenuBuilder.CloseComponent();
                    }));
                    notificationBuilder.CloseComponent();
                }));
                assembliesBuilder.CloseComponent();
            }));
            authBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Sequence numbers 46 and 66 skip past the ranges used inside BuildFound (22–45) and
    /// BuildNotFound (47–65). This keeps every literal in the component distinct and fixed to its
    /// call site, which the renderer needs to match frames between renders.
    /// </summary>
    private void BuildRouter(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CustomRouter>(19);
        builder.AddAttribute(20, "Assemblies", (IEnumerable<Assembly>)Assemblies);
        // Wraps BuildFound so the router gets a fresh fragment for each RouteData it matches.
        builder.AddAttribute(21, "Found", (RenderFragment<RouteData>)(routeData => foundBuilder => BuildFound(foundBuilder, routeData)));
        builder.AddAttribute(46, "NotFound", (RenderFragment)BuildNotFound);
        builder.AddComponentReferenceCapture(66, value => _router = (CustomRouter)value);
        builder.CloseComponent();
    }

    private void BuildFound(RenderTreeBuilder builder, RouteData routeData)
    {
        // The DatabaseUpdate page is exempt from the customer check. Example: with Customer null
        // and a URI ending in "/DatabaseUpdate", rendering falls through to normal routing; with
        // any other URI, only the 404 markup is emitted.
        if (Customer == null && !Navigation.Uri.EndsWith("/DatabaseUpdate"))
        {
            builder.AddMarkupContent(22, "<div class=\"page-content\"><div class=\"content-wrapper\"><div class=\"content d-flex justify-content-center align-items-center\"><div class=\"flex-fill\"><div class=\"text-center mb-3\"><h1 class=\"error-title\">404</h1>\r\n                                                            <h5>Oops, an error has occurred. Customer not found!</h5></div></div></div></div></div>");
            return;
        }

        builder.OpenComponent<CascadingValue<CustomRouter>>(23);
        // Lets routed pages reach the router instance; this can be null if the fragment renders
        // before the capture in BuildRouter has fired.
        builder.AddAttribute(24, "Value", _router);
        builder.AddAttribute(25, "ChildContent", (RenderFragment)(routerBuilder =>
        {
            routerBuilder.OpenComponent<CascadingValue<Type>>(26);
            routerBuilder.AddAttribute(27, "Value", routeData.PageType);
            // Named cascade, so a consumer must request the value by the name "PageType" to
            // receive the matched page's type.
            routerBuilder.AddAttribute(28, "Name", "PageType");
            routerBuilder.AddAttribute(29, "ChildContent", (RenderFragment)(pageTypeBuilder =>
            {
                pageTypeBuilder.OpenComponent<CascadingEditor>(30);
                pageTypeBuilder.AddAttribute(31, "ChildContent", (RenderFragment)(editorBuilder =>
                {
                    editorBuilder.OpenComponent<CustomAuthorizeRouteView>(32);
                    editorBuilder.AddAttribute(33, "RouteData", routeData);
                    editorBuilder.AddAttribute(34, "DefaultLayout", typeof(MainLayout));
                    // Runs when the route view denies access, passing in the current
                    // authentication state.
                    editorBuilder.AddAttribute(35, "NotAuthorized", (RenderFragment<AuthenticationState>)(context => notAuthorizedBuilder => BuildNotAuthorized(notAuthorizedBuilder, context)));
                    editorBuilder.CloseComponent();
                }));
                pageTypeBuilder.CloseComponent();
            }));
            routerBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void BuildNotAuthorized(RenderTreeBuilder builder, AuthenticationState context)
    {
        // A null state, a null identity or IsAuthenticated false counts as signed out: the login
        // modal is opened and nothing is rendered. A signed-in user who is still denied gets the
        // alert below.
        if (context?.User.Identity == null || !context.User.Identity.IsAuthenticated)
        {
            // Called during rendering and depends on the modal reference captured in
            // BuildRenderTree.
            ModalLogin.Login();
            return;
        }

        builder.OpenElement(36, "div");
        builder.AddAttribute(37, "class", "content d-flex justify-content-center align-items-center");
        builder.OpenElement(38, "div");
        builder.AddAttribute(39, "class", "col-6");
        builder.OpenElement(40, "div");
        builder.AddAttribute(41, "class", "alert alert-danger");
        builder.AddAttribute(42, "role", "alert");
        builder.OpenElement(43, "p");
        builder.AddAttribute(44, "class", "text-center mb-0");
        // The text comes from IStringLocalizer<App>, whose factory is registered in Program with
        // translations fetched at startup.
        builder.AddContent(45, T["UnauthorizedMessage|You are not authorized to access this resource."].Value);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    private void BuildNotFound(RenderTreeBuilder builder)
    {
        // Unlike BuildFound, this has no DatabaseUpdate exception, so any unmatched URI without a
        // customer gets the bare 404.
        if (Customer == null)
        {
            builder.AddMarkupContent(47, "<div class=\"page-content\"><div class=\"content-wrapper\"><div class=\"content d-flex justify-content-center align-items-center\"><div class=\"flex-fill\"><div class=\"text-center mb-3\"><h1 class=\"error-title\">404</h1>\r\n                                                            <h5>Oops, an error has occurred. Page not found!</h5></div></div></div></div></div>");
            return;
        }

        builder.OpenComponent<CascadingValue<CustomRouter>>(48);
        builder.AddAttribute(49, "Value", _router);
        builder.AddAttribute(50, "ChildContent", (RenderFragment)(routerBuilder =>
        {
            routerBuilder.OpenComponent<CascadingEditor>(51);
            routerBuilder.AddAttribute(52, "ChildContent", (RenderFragment)(editorBuilder =>
            {
                // LayoutView supplies MainLayout itself, because no route view runs on this path
                // to apply the default layout.
                editorBuilder.OpenComponent<LayoutView>(53);
                editorBuilder.AddAttribute(54, "Layout", typeof(MainLayout));
                editorBuilder.AddAttribute(55, "ChildContent", (RenderFragment)(layoutBuilder =>
                {
                    layoutBuilder.OpenElement(56, "div");
                    layoutBuilder.AddAttribute(57, "class", "content d-flex justify-content-center align-items-center");
                    layoutBuilder.OpenElement(58, "div");
                    layoutBuilder.AddAttribute(59, "class", "col-6");
                    layoutBuilder.OpenElement(60, "div");
                    layoutBuilder.AddAttribute(61, "class", "alert alert-danger");
                    layoutBuilder.AddAttribute(62, "role", "alert");
                    layoutBuilder.OpenElement(63, "p");
                    layoutBuilder.AddAttribute(64, "class", "text-center mb-0");
                    layoutBuilder.AddContent(65, T["NotFoundMessage|Sorry, the page you are requesting cannot be found."].Value);
                    layoutBuilder.CloseElement();
                    layoutBuilder.CloseElement();
                    layoutBuilder.CloseElement();
                    layoutBuilder.CloseElement();
                }));
                editorBuilder.CloseComponent();
            }));
            routerBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// The customer request is awaited before Assemblies is set. Assemblies is assigned whether the
    /// request succeeded or threw.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        try
        {
            // The result becomes Customer, which decides between real content and the 404 markup
            // in BuildFound and BuildNotFound.
            Customer = await Client.GetAsync(new GetCustomer());

        }
        catch (Exception e)
        {
            // Failures are only written to the console. Customer keeps its previous value, which
            // is null on first load, so the user sees the "Customer not found" page.
            System.Console.WriteLine("Error getting customerId. " + e.Message);
        }

        // The three assemblies are the app itself, the shared component library and the workflow
        // library, so pages defined in any of them can be routed.
        Assemblies = new[]
        {
           typeof(Program).Assembly,
            typeof(VelvobexComponentBase).Assembly,
            typeof(Velvobex.Workflow.Blazor.Modals.Administration.Workflow.WorkflowsModal).Assembly,
        };
    }

    /// <summary>
    /// Supplies the alert texts for the not-authorized and not-found messages.
    /// </summary>
    [Inject]
    private IStringLocalizer<App> T { get; set; }

}
