/*
 * Renders the portal's top navigation bar by building the render tree by hand. It produces a
 * collapsible mobile menu and a desktop menu with account actions, impersonation controls, a
 * customer switcher and designer tools. OnInitializedAsync fills private fields with the
 * authentication state, current customer, signed-in user and, for admins, the customer list, and
 * BuildRenderTree reads those fields on every pass. Sign-in, sign-out, registration, settings and
 * password reset are handed to the cascaded ModalLogin. Impersonation changes post a request and
 * then force a full page reload. AddMenuLink wraps each clickable item in a NavLink and uses four
 * sequence numbers per call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Claims;
using System.Security.Principal;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;

using Velvobex.Portal.Blazor.Modals.Security;
using Velvobex.Portal.Blazor.Shared.Components.Inputs;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;
using Velvobex.Portal.Blazor.Shared.Components.Widgets;
using Velvobex.Portal.Blazor.Shared.Extensions;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Commands;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Queries;
using Velvobex.Portal.ServiceModel.Domain.Customer.Commands;
using Velvobex.Portal.ServiceModel.Domain.Customer.Models;
using Velvobex.Portal.ServiceModel.Domain.Customer.Queries;
using Velvobex.Portal.ServiceModel.Infrastructure;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.Blazor.Shared;

[StringLocalizerKey("NavHeader")]
public class NavHeader : ComponentBase
{
    [CascadingParameter(Name = "PageType")]
    public Type PageType { get; set; }

    /// <summary>
    /// The login, logout, register, settings and reset handlers call this without a null check, so
    /// an ancestor must cascade a ModalLogin before any of those items is clicked.
    /// </summary>
    [CascadingParameter]
    public ModalLogin? ModalLogin { get; set; }


    /// <summary>
    /// Serves as the model of the designer EditForm and supplies the Edit flag and the Restart
    /// action; it is read only when _isDesigner is true.
    /// </summary>
    [CascadingParameter]
    public CascadingEditor Editor { get; set; }

    [Inject] private IModalService Modal { get; set; }
    [Inject] private IWebAssemblyHostEnvironment HostEnvironment { get; set; }
    [Inject] private IStringLocalizer<NavHeader> T { get; set; }
    [Inject] private AuthenticationStateProvider AuthenticationStateProvider { get; set; }
    [Inject] private JsonHttpClient Client { get; set; }
    [Inject] private NavigationManager NavigationManager { get; set; }
    [Inject] private IJSRuntime JSRuntime { get; set; }

    /// <summary>
    /// Set during initialization and again by the authentication-changed handler; it gates the
    /// account actions in both menus and the admin section of the desktop menu.
    /// </summary>
    private bool _isAuthenticated;
    /// <summary>
    /// True for the "Portal Designer" role or when IsVelvobexAdmin holds; it is computed only once,
    /// during initialization.
    /// </summary>
    private bool _isDesigner;
    private IIdentity _identity;
    private AuthenticationState? _authenticationState;
    /// <summary>
    /// Starts as an empty model so the render's lookup by CustomerId has an object to read. Each
    /// render replaces it with the matching list entry or a placeholder.
    /// </summary>
    private CustomerModel _selectedCustomer = new CustomerModel();
    /// <summary>
    /// Shown only inside the GodMode/KingMode section of the desktop menu; every new customer
    /// selection clears it.
    /// </summary>
    private string _errorMessage = "";

    /// <summary>
    /// Stays null unless the user is an admin or partner admin, and a null list hides the customer
    /// switcher.
    /// </summary>
    private List<CustomerModel> _customers;
    /// <summary>
    /// Remains null when GetCustomer throws a WebServiceException, so every render path that uses
    /// it checks for null first or sits behind _currentUser impersonation flags.
    /// </summary>
    private CustomerModel _currentCustomer;

    /// <summary>
    /// Null until LoadCurrentUser completes; both menus test it before they render any account
    /// item.
    /// </summary>
    private AuthenticatedUserModel _currentUser;

    /// <summary>
    /// Taken from the full-name claim when authenticated, so a user without that claim gets a null
    /// name and the header shows no text beside the user icon.
    /// </summary>
    private string Name { get; set; }
    private string Version { get; set; }

    /// <summary>
    /// Loads auth state and the current customer for every visitor. Signed-in users also get their
    /// user record, the designer flag and, for Velvobex or partner admins, the customer list for
    /// the switcher.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        Version = Program.Version;

        // Subscribing before the first state read means any sign-in or sign-out after this point
        // re-renders the header.
        AuthenticationStateProvider.AuthenticationStateChanged += OnAuthenticationStateChanged;

        _authenticationState = await AuthenticationStateProvider.GetAuthenticationStateAsync();
        // A null state or a null Identity both count as not authenticated, so later code can
        // dereference _authenticationState safely whenever this flag is true.
        _isAuthenticated = _authenticationState?.User.Identity != null &&
                           _authenticationState.User.Identity.IsAuthenticated;

        // Fetched whether or not anyone is signed in; null where there is no customer (the database
        // update page opens without one). The render checks it for null before use.
        try
        {
            _currentCustomer = await Client.GetAsync<CustomerModel>(new GetCustomer());
        }
        catch (ServiceStack.WebServiceException)
        {
        }

        if (_isAuthenticated)
        {
            // Runs after GetCustomer because LoadCurrentUser copies _currentCustomer into the
            // switcher selection.
            await LoadCurrentUser();

            _identity = _authenticationState.User.Identity;
            // FindFirst returns the first claim of that type or null, so the null-conditional
            // leaves Name null when the claim is absent.
            Name = _authenticationState.User.FindFirst(c => c.Type == "http://velvobex.com/ws/2020/10/identity/claims/fullName")?.Value;

            _isDesigner = _authenticationState.User.IsInRole("Portal Designer") ||
                          _authenticationState.User.IsVelvobexAdmin();

            // Only these roles load the customer list, which is what makes the switcher appear.
            if (_authenticationState.User.IsVelvobexAdmin() || _authenticationState.User.IsPartnerAdmin())
            {
                _customers = await Client.GetAsync<List<CustomerModel>>(new GetCustomers());
            }
        }
        else
        {
            Name = "Not Logged In";
        }
    }

    /// <summary>
    /// Also resets the switcher. While impersonating a customer, the current customer becomes the
    /// selection so the dropdown shows it. Otherwise a blank model is used, which the render turns
    /// into the placeholder entry.
    /// </summary>
    private async Task LoadCurrentUser()
    {
        _currentUser = await Client.GetAsync<AuthenticatedUserModel>(new GetAuthenticatedUser());
        _selectedCustomer = _currentUser.IsImpersonatingCustomer ? _currentCustomer : new CustomerModel();
    }

    /// <summary>
    /// Awaits the supplied state and refreshes only the flag and display name; _currentUser,
    /// _customers and _isDesigner keep their values from initialization. StateHasChanged is needed
    /// because this runs from a provider event rather than a component event callback.
    /// </summary>
    private async void OnAuthenticationStateChanged(Task<AuthenticationState> task)
    {
        _authenticationState = await task;
        _isAuthenticated = _authenticationState?.User.Identity != null &&
                           _authenticationState.User.Identity.IsAuthenticated;
        if (_isAuthenticated)
        {
            Name = _authenticationState.User.FindFirst(c => c.Type == "http://velvobex.com/ws/2020/10/identity/claims/fullName")?.Value;
        }

        StateHasChanged();
    }


    /// <summary>
    /// Each of these returns Task&lt;bool&gt;, which still fits AddMenuLink's Func&lt;Task&gt;
    /// parameter because Task&lt;bool&gt; derives from Task; the false result is never read there.
    /// </summary>
    protected async Task<bool> LogOut()
    {
        await ModalLogin.LogOut();
        return false;
    }

    protected async Task<bool> LogIn()
    {
        await ModalLogin.Login();
        return false;
    }

    protected async Task<bool> Register()
    {
        await ModalLogin.Register();
        return false;
    }

    protected async Task<bool> Settings()
    {
        await ModalLogin.Settings();
        return false;
    }

    protected async Task<bool> ResetPassword()
    {
        await ModalLogin.ResetPassword();
        return false;
    }

    protected async Task<bool> RegisterTwoFactor()
    {
        // The modal's result reports whether a two-factor registration finished.
        var message = await Modal.Show<RegisterTwoFactorModal>("Display Report Modal").Result;

        // The user is reloaded only when the modal closed without cancelling and returned true.
        // That makes HasTwoFactor current so the Register 2FA items disappear on the next render.
        if (message is not null && !message.Cancelled && message.Data is not null && (bool) message.Data)
        {
            await LoadCurrentUser();
        }
        return false;
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        if (firstRender)
        {
            // Runs only after the first render, because the navbar elements must exist in the DOM
            // before the script can size the sidebar against them.
            await JSRuntime.InvokeVoidAsync("_sidebarMainResize");
        }
    }

    protected async Task OnCustomerSelected(CustomerModel model)
    {
        // Cleared up front so a message from an earlier failed switch does not linger after a new
        // attempt.
        _errorMessage = null;

        _selectedCustomer = model;
        // A blank or whitespace id makes no server call; the chosen model stays as the selection.
        if (string.IsNullOrWhiteSpace(_selectedCustomer.CustomerId))
        {
            return;
        }
        try
        {
            await Client.GetAsync<ScalarResponse<string>>(new ImpersonateCustomer
            {
                SelectedCustomerId = _selectedCustomer.CustomerId
            });
            // forceLoad true reloads the whole app, so every component reinitializes under the
            // newly impersonated customer.
            NavigationManager.NavigateTo(NavigationManager.BaseUri, true);
        }
        catch (Exception ex)
        {
            _errorMessage = ex.Message;
            // Resetting to a blank model makes the next render fall back to the placeholder entry
            // in the switcher.
            _selectedCustomer = new CustomerModel();
        }
        StateHasChanged();
    }

    protected async Task OnStopCustomerImpersonation()
    {
        await Client.PostAsync(new RemoveCustomerImpersonation());
        // A full reload is needed because the customer context held in this and other components
        // was loaded before impersonation ended.
        NavigationManager.NavigateTo(NavigationManager.BaseUri, true);
    }

    protected async Task OnStopUserImpersonation()
    {
        await Client.PostAsync(new RemoveUserImpersonation());
        NavigationManager.NavigateTo(NavigationManager.BaseUri, true);
    }

    /// <summary>
    /// Sequence numbers are fixed per source position so the renderer can diff successive passes.
    /// Every number passed to AddMenuLink reserves that value and the next three. This method also
    /// rewrites _selectedCustomer while rendering the switcher.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "main-navbar navbar navbar-expand-md navbar-dark bg-primary-700");
        builder.AddMarkupContent(2, "<button class=\"navbar-toggler sidebar-mobile-main-toggle\" type=\"button\"><i class=\"fad fa-bars\"></i></button>\r\n    ");

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "navbar-brand");
        builder.OpenComponent<NavLink>(5);
        builder.AddAttribute(6, "href", (object)"/");
        builder.AddAttribute(7, "class", (object)"d-inline-block");
        // The logo image is served by the customer API endpoint rather than a static file.
        builder.AddAttribute(8, "ChildContent", (RenderFragment)(logo => logo.AddMarkupContent(9, "<img src=\"/api/Customer/GetLogo\" alt>")));
        builder.CloseComponent();
        builder.CloseElement();

        builder.AddMarkupContent(10, "\r\n\r\n    ");
        builder.AddMarkupContent(11, "<div class=\"d-md-none\"><button class=\"navbar-toggler\" type=\"button\" data-toggle=\"collapse\" data-target=\"#navbar-mobile\"><i class=\"far fa-user fa-1x\"></i></button></div>\r\n\r\n    ");

        // Mobile menu
        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "collapse");
        builder.AddAttribute(14, "id", "navbar-mobile");
        builder.OpenElement(15, "ul");
        builder.AddAttribute(16, "class", "navbar-nav mr-md-auto");
        builder.OpenElement(17, "li");
        builder.AddAttribute(18, "class", "nav-item");

        builder.OpenElement(19, "span");
        builder.AddAttribute(20, "class", "dropdown-item text-white");
        builder.AddMarkupContent(21, "<i class=\"far fa-user fa-1x\"></i> ");
        builder.AddContent(22, Name);
        builder.CloseElement();

        // The mobile menu lists the same account actions as the desktop dropdown, once the
        // signed-in user has been read.
        if (_isAuthenticated && _currentUser != null)
        {
            // This mobile 2FA item depends only on HasTwoFactor, while the desktop one also
            // requires the customer's Enable2FA feature.
            if (!_currentUser.HasTwoFactor)
            {
                // AddMenuLink uses 23 through 26, so the child fragment's own numbers start at 27;
                // later calls follow the same four-number gap.
                AddMenuLink(builder, 23, "dropdown-item", RegisterTwoFactor, content =>
                {
                    content.AddMarkupContent(27, "<i class=\"fas fa-key\"></i>");
                    content.AddContent(28, T["Global_RegisterTwoFactor|Register 2FA"].Value);
                });
            }

            AddMenuLink(builder, 29, "dropdown-item", ResetPassword, content =>
            {
                content.AddMarkupContent(33, "<i class=\"fas fa-key\"></i>");
                content.AddContent(34, T["Global_ResetPassword|Reset Password"].Value);
            });
            builder.AddMarkupContent(35, "\r\n                    ");
            AddMenuLink(builder, 36, "dropdown-item", LogOut, content =>
            {
                content.AddMarkupContent(40, "<i class=\"fas fa-sign-out-alt\"></i> ");
                content.AddContent(41, T["Global_SignOut|Sign Out"].Value);
            });

            // In the mobile menu the stop-impersonation items appear for any user with the
            // matching flag, with no role check.
            if (_currentUser.IsImpersonatingCustomer)
            {
                AddMenuLink(builder, 42, "dropdown-item", OnStopCustomerImpersonation, content =>
                {
                    content.AddMarkupContent(46, "<i class=\"fas fa-sign-out-alt\"></i>Stop Impersonating Customer: ");
                    content.AddContent(47, _currentCustomer.Name);
                });
            }

            if (_currentUser.IsImpersonatingUser)
            {
                AddMenuLink(builder, 48, "dropdown-item", OnStopUserImpersonation, content =>
                {
                    content.AddMarkupContent(52, "<i class=\"fas fa-sign-out-alt\"></i>Stop Impersonating User: ");
                    content.AddContent(53, _currentUser.FullName);
                });
            }
        }
        else
        {
            AddMenuLink(builder, 54, "dropdown-item", LogIn, content =>
            {
                content.AddMarkupContent(58, "<i class=\"fas fa-sign-in-alt mr-3\"></i> ");
                content.AddContent(59, T["Global_SignIn|Sign In"].Value);
            });
        }

        // The divider and the version–environment line appear whether or not anyone is signed in.
        builder.AddMarkupContent(60, "<div class=\"dropdown-divider\"></div>\r\n                ");
        builder.OpenElement(61, "a");
        builder.AddAttribute(62, "href", "#");
        builder.AddAttribute(63, "class", "dropdown-item disabled");
        builder.AddMarkupContent(64, "<i class=\"fas fa-info\"></i> ");
        builder.AddContent(65, Program.Version);
        builder.AddContent(66, " - ");
        builder.AddContent(67, HostEnvironment.Environment);
        builder.CloseElement();

        // Closes the li, the ul and the collapse div opened for the mobile menu.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(68, "\r\n\r\n    ");

        // Desktop menu
        builder.OpenElement(69, "div");
        builder.AddAttribute(70, "class", "collapse navbar-collapse");
        builder.AddMarkupContent(71, "<ul class=\"navbar-nav mr-md-auto\"><li class=\"nav-item\"><a href=\"#\" class=\"navbar-nav-link sidebar-control sidebar-main-toggle d-none d-md-block\"><i class=\"fad fa-bars\"></i></a></li></ul>\r\n\r\n        ");
        builder.OpenElement(72, "ul");
        builder.AddAttribute(73, "class", "navbar-nav");

        // The stop-user button is shown to anyone being impersonated, but only once both the
        // customer and the user have loaded.
        if (_currentCustomer != null && _currentUser != null && _currentUser.IsImpersonatingUser)
        {
            builder.OpenElement(74, "li");
            builder.AddAttribute(75, "class", "nav-item mr-2 mt-1");
            builder.OpenElement(76, "div");
            builder.AddAttribute(77, "type", "button");
            builder.AddAttribute(78, "class", "btn btn-danger");
            builder.AddAttribute(79, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(OnStopUserImpersonation)));
            builder.AddMarkupContent(80, "<i class=\"fas fa-user-slash\"></i>\r\n                        ");
            builder.OpenElement(81, "span");
            builder.AddAttribute(82, "class", "ml-2");
            builder.AddContent(83, "Stop Impersonating User: ");
            builder.AddContent(84, _currentUser.FullName);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        // _isAuthenticated is tested first so that _authenticationState is known to be non-null
        // before its roles are read.
        if (_isAuthenticated &&
            (_authenticationState.User.IsInRole("GodMode") || _authenticationState.User.IsInRole("KingMode")))
        {
            if (_currentCustomer != null && _currentUser != null && _currentUser.IsImpersonatingCustomer)
            {
                builder.OpenElement(85, "li");
                builder.AddAttribute(86, "class", "nav-item mr-2 mt-1");
                builder.OpenElement(87, "div");
                builder.AddAttribute(88, "type", "button");
                builder.AddAttribute(89, "class", "btn btn-danger");
                builder.AddAttribute(90, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(OnStopCustomerImpersonation)));
                builder.AddMarkupContent(91, "<i class=\"fas fa-user-slash\"></i>\r\n                            ");
                builder.OpenElement(92, "span");
                builder.AddAttribute(93, "class", "ml-2");
                builder.AddContent(94, "Stop Impersonating Customer: ");
                builder.AddContent(95, _currentCustomer.Name);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            if (!string.IsNullOrWhiteSpace(_errorMessage))
            {
                builder.OpenElement(96, "li");
                builder.AddAttribute(97, "class", "nav-item mt-1");
                builder.OpenElement(98, "p");
                builder.AddAttribute(99, "class", "text-danger mt-2 mr-2");
                builder.AddMarkupContent(100, "<i class=\"far fa-exclamation-circle mr-1\"></i>");
                builder.AddContent(101, _errorMessage);
                builder.CloseElement();
                builder.CloseElement();
            }

            if (_customers != null)
            {
                // The selection is re-resolved on every render so DynamicSelect receives the very
                // instance held in Items. For example, after a failed switch the blank model's
                // null id matches nothing, so the localized "Switch Customer..." placeholder with
                // an empty-Guid id is shown instead.
                _selectedCustomer = _customers.FirstOrDefault(c => c.CustomerId == _selectedCustomer.CustomerId) ??
                                    new CustomerModel
                                    {
                                        CustomerId = Guid.Empty.ToString(),
                                        Name = T["SwitchCustomer|Switch Customer..."].Value
                                    };

                builder.OpenElement(102, "li");
                builder.AddAttribute(103, "class", "nav-item mt-1 mr-2");
                builder.AddAttribute(104, "style", " min-width:250px;");
                builder.OpenComponent<DynamicSelect<CustomerModel>>(105);
                builder.AddAttribute(106, "FieldName", (object)"CustomerModel");
                builder.AddAttribute(107, "SelectedItem", (object)_selectedCustomer);
                builder.AddAttribute(108, "Items", (object)(IEnumerable<CustomerModel>)_customers);
                builder.AddAttribute(109, "OnSelectedItemChanged", (object)EventCallback.Factory.Create<CustomerModel>(this, OnCustomerSelected));
                // Matching is case-insensitive because both sides are upper-cased, and customers
                // with a blank name never match any search text.
                builder.AddAttribute(110, "SearchFilter", (object)new Func<CustomerModel, string, bool>((item, text) =>
                    !string.IsNullOrWhiteSpace(item.Name) && item.Name.ToUpper().Contains(text.ToUpper())));
                // The null-conditional lets the template render an empty entry for a null item
                // instead of throwing.
                builder.AddAttribute(111, "Item", (RenderFragment<CustomerModel>)(customer => content => content.AddContent(112, customer?.Name)));
                builder.CloseComponent();
                builder.CloseElement();
            }
        }

        if (_isDesigner)
        {
            builder.OpenElement(113, "li");
            builder.AddAttribute(114, "class", "nav-item mt-1");
            builder.OpenComponent<EditForm>(115);
            // Editor serves as the form model. The InputSwitch is wired by hand through Value,
            // ValueChanged and ValueExpression, the three attributes that @bind-Value would
            // otherwise generate.
            builder.AddAttribute(116, "Model", (object)Editor);
            builder.AddAttribute(117, "ChildContent", (RenderFragment<EditContext>)(context => form =>
            {
                form.OpenComponent<InputSwitch>(118);
                form.AddAttribute(119, "OnText", (object)T["View"].Value);
                form.AddAttribute(120, "OffText", (object)T["Design"].Value);
                form.AddAttribute(121, "Value", (object)Editor.Edit);
                form.AddAttribute(122, "ValueChanged", (object)EventCallback.Factory.Create<bool>(this, value => { Editor.Edit = value; }));
                form.AddAttribute(123, "ValueExpression", (object)(Expression<Func<bool>>)(() => Editor.Edit));
                form.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.AddMarkupContent(124, "\r\n                ");
            builder.OpenElement(125, "li");
            builder.AddAttribute(126, "class", "nav-item");
            // Sequence 127 uses 127 through 130, leaving 131 and 132 for the icon and the label
            // shown on small screens.
            AddMenuLink(builder, 127, "navbar-nav-link", Editor.Restart, content =>
            {
                content.AddMarkupContent(131, "<i class=\"fas fa-power-off\"></i>\r\n\t\t\t\t\t\t");
                content.AddMarkupContent(132, "<span class=\"d-md-none ml-2\">Restart</span>");
            });
            builder.CloseElement();
        }

        builder.OpenElement(133, "li");
        builder.AddAttribute(134, "class", "nav-item dropdown dropdown-user");
        builder.OpenElement(135, "a");
        builder.AddAttribute(136, "href", "#");
        builder.AddAttribute(137, "class", "navbar-nav-link d-flex align-items-center");
        builder.AddAttribute(138, "data-toggle", "dropdown");
        builder.OpenElement(139, "span");
        builder.AddMarkupContent(140, "<i class=\"far fa-user fa-1x mr-1\"></i> ");
        // Shows the same display name as the mobile menu: the claim value or "Not Logged In".
        builder.AddContent(141, Name);
        builder.AddMarkupContent(142, " <i class=\"far fa-chevron-down fa-1x ml-1\"></i>");
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(143, "\r\n                ");
        builder.OpenElement(144, "div");
        builder.AddAttribute(145, "class", "dropdown-menu dropdown-menu-right");

        if (_isAuthenticated && _currentUser != null)
        {
            // The null-conditional and null check let a missing customer or a missing Features
            // object simply hide the item.
            if (!_currentUser.HasTwoFactor && _currentCustomer?.Features != null && _currentCustomer.Features.Enable2FA)
            {
                AddMenuLink(builder, 146, "dropdown-item", RegisterTwoFactor, content =>
                {
                    content.AddMarkupContent(150, "<i class=\"fas fa-shield-check\"></i>");
                    content.AddContent(151, T["Global_RegisterTwoFactor|Register 2FA"].Value);
                });
            }

            AddMenuLink(builder, 152, "dropdown-item", ResetPassword, content =>
            {
                content.AddMarkupContent(156, "<i class=\"fas fa-key\"></i> ");
                content.AddContent(157, T["Global_ResetPassword|Reset Password"].Value);
            });
            builder.AddMarkupContent(158, "\r\n                        ");
            AddMenuLink(builder, 159, "dropdown-item", LogOut, content =>
            {
                content.AddMarkupContent(163, "<i class=\"fas fa-sign-out-alt\"></i> ");
                content.AddContent(164, T["Global_SignOut|Sign Out"].Value);
            });
        }
        else
        {
            AddMenuLink(builder, 165, "dropdown-item", LogIn, content =>
            {
                content.AddMarkupContent(169, "<i class=\"fas fa-sign-in-alt mr-3\"></i> ");
                content.AddContent(170, T["Global_SignIn|Sign In"].Value);
            });
        }

        builder.AddMarkupContent(171, "<div class=\"dropdown-divider\"></div>\r\n                    ");
        builder.OpenElement(172, "a");
        builder.AddAttribute(173, "href", "#");
        builder.AddAttribute(174, "class", "dropdown-item disabled");
        builder.AddMarkupContent(175, "<i class=\"fas fa-info\"></i> ");
        builder.AddContent(176, Program.Version);
        builder.AddContent(177, " - ");
        builder.AddContent(178, HostEnvironment.Environment);
        builder.CloseElement();

        // Closes, in order, the dropdown menu, the user li, the desktop ul, the collapse div and
        // the root navbar div.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Emits a NavLink whose class, click handler and content are set through sequence+1 to
    /// sequence+3, so callers must not reuse those numbers. EventCallback.Factory is given this
    /// component as receiver, so the header re-renders after the awaited handler finishes.
    /// </summary>
    private void AddMenuLink(RenderTreeBuilder builder, int sequence, string cssClass, Func<Task> onClick, RenderFragment content)
    {
        builder.OpenComponent<NavLink>(sequence);
        builder.AddAttribute(sequence + 1, "class", (object)cssClass);
        builder.AddAttribute(sequence + 2, "onclick", (object)EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        builder.AddAttribute(sequence + 3, "ChildContent", content);
        builder.CloseComponent();
    }
}
