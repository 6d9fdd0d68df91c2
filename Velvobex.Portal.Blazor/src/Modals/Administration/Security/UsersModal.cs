/*
 * Lets administrators manage portal users from one modal: it loads the caller's authentication
 * state and the customer's 2FA flag, then renders a QueryGrid of UserModel rows that can also show
 * each user as a card. The search box, the status buttons and the role dropdown all work on the
 * grid's FilterContext, and the grid runs the single GetUsers query held in _query. Each row and
 * each card has an action menu whose items call small handlers. These post a command through
 * Client, catch WebServiceException into an error notification, and refresh through the captured
 * _queryGrid, so they rely on the grid having rendered once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Velvobex.Portal.Blazor.Modals.Security;
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Shared.Components.Administration;
using Velvobex.Portal.Blazor.Shared.Components.Buttons;
using Velvobex.Portal.Blazor.Shared.Components.Displays;
using Velvobex.Portal.Blazor.Shared.Components.Grids;
using Velvobex.Portal.Blazor.Shared.Components.Grids.Columns;
using Velvobex.Portal.Blazor.Shared.Components.Menus;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Command;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;
using Velvobex.Portal.Blazor.Shared.Components.Modals;
using Velvobex.Portal.Blazor.Shared.Components.Notification.Interfaces;
using Velvobex.Portal.Blazor.Shared.Extensions;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Commands;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Queries;
using Velvobex.Portal.ServiceModel.Domain.Authorisation.Models;
using Velvobex.Portal.ServiceModel.Domain.Authorisation.Queries;
using Velvobex.Portal.ServiceModel.Domain.Customer.Models;
using Velvobex.Portal.ServiceModel.Domain.Customer.Queries;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;

namespace Velvobex.Portal.Blazor.Modals.Administration.Security;

/// <summary>
/// Admin modal that lists users as a grid or as cards. The modal attribute and Authorize name the
/// same four roles, so a role added to one belongs in the other.
/// </summary>
[StringLocalizerKey("Users")]
[AdministrationModal("Users", "Administration", "user", ModalSize.Large, true, new string[] { "Administrator", "GodMode", "User Manager", "KingMode" }, true, false,
    Size = ModalSize.ExtraLarge,
    HasSaveButton = false
)]
[Authorize(Roles = "Administrator,GodMode,User Manager,KingMode")]
[ModelsModal(typeof(UserModel), "/Settings/Users")]
public class UsersModal : AdministrationComponent
{
    // Starts as a placeholder and is replaced by the reference capture at the end of the grid.
    // FilterContext and Refresh in the handlers reach the real grid only after the first render.
    private QueryGrid<UserModel> _queryGrid = new();
    // Null until OnInitializedAsync has finished; BuildRenderTree guards on it.
    private AuthenticationState _authenticationState;
    // Used only by OnImpersonateUser, for its full reload. OnSendUserPasswordReset builds its
    // activation link from Navigation, a member not declared in this class, and not from this
    // property.
    [Inject] private NavigationManager NavigationManager { get; set; }

    // Holds the role last passed to OnRoleSelected. SetGridFilters swaps it for a blank RoleModel
    // at the same time as it clears the query's RoleFilter, so the two are reset together.
    private RoleModel _selectedRole = new();
    // The one GetUsers request object for this modal. Because the field is readonly, the grid's
    // Query parameter keeps pointing at this instance for the component's lifetime. SetGridFilters
    // and OnRoleSelected change its RoleFilter in place rather than building a new query.
    private readonly GetUsers _query = new();
    // Replaced by the GetRoles result each time OnParametersSetAsync runs. Until that first call
    // returns, the role dropdown reads Results from this empty-constructed instance.
    private QueryList<RoleModel> _roles = new();

    // Receives the Name of each role in _roles.Results, appended in result order, every time
    // OnParametersSetAsync runs.
    private List<string> _roleFilters = new();

    // The customer-level 2FA feature flag. It shows Set 2FA in both menus and is passed to
    // UserModal on edit.
    private bool _enable2FA;

    // Renders a Block for the base class and, once the authentication state is known, the user
    // grid with its columns, filter bar and card template. Sequence numbers stay fixed per source
    // position because the renderer's diffing relies on them.
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // The Block is emitted on every render, both before and after the authentication state is
        // known, with ShowOnLoad set to false.
        __builder.OpenComponent<Block>(0);
        __builder.AddAttribute(1, "ShowOnLoad", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(false));
        __builder.AddComponentReferenceCapture(2, delegate (object __value)
        {
            // Stores the rendered Block in the inherited Block property.
            Block = (Block)__value;
        }
        );
        __builder.CloseComponent();
        // _authenticationState stays null until OnInitializedAsync has awaited it, and the nested
        // fragments read _authenticationState.User without a check. So only the Block is rendered
        // before that.
        if (_authenticationState?.User != null)
        {
            // Everything from here to the matching CloseComponent is a parameter of this one grid;
            // the reference capture just before that close assigns the rendered grid to
            // _queryGrid.
            __builder.OpenComponent<QueryGrid<UserModel>>(3);
            // The grid gets this same GetUsers instance, so a RoleFilter set on _query later is
            // visible to it.
            __builder.AddAttribute(4, "Query", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<object>((object)_query));
            // Sorts by display name, with 100 rows per page from the start.
            __builder.AddAttribute(5, "DefaultSort", (object)"DisplayName");
            // DefaultPageSize and PageSize are both 100, so the starting page size and the current
            // page size agree on the first load.
            __builder.AddAttribute(6, "DefaultPageSize", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(100));
            __builder.AddAttribute(7, "PageSize", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(100));
            // The default row action opens the editor, the same as clicking a card.
            __builder.AddAttribute(8, "DefaultAction", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback<UserModel>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, (UserModel i) => OnEditUser(i))));
            // The grid starts in its tabular view. The Card fragment further down supplies the
            // alternative card layout for the same rows.
            __builder.AddAttribute(9, "DefaultGridView", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(true));
            // A filter reset calls SetGridFilters, which puts the Enabled filter back.
            __builder.AddAttribute(10, "ResetFilters", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback<QueryGrid<UserModel>>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<QueryGrid<UserModel>>(this, _ => SetGridFilters())));
            // Each column below is bound by an expression over UserModel, and Size sets its width
            // relative to the others. Columns with InitialVisible false are defined but start
            // hidden, whereas a column left out by an if is not defined at all for that render.
            __builder.AddAttribute(11, "Columns", (RenderFragment)(__builder2 =>
            {
                // A narrow column named Edit, Size 1, that carries the per-row action menu instead
                // of a data value.
                __builder2.OpenComponent<MenuColumn<UserModel>>(12);
                __builder2.AddAttribute(13, "Name", (object)"Edit");
                __builder2.AddAttribute(14, "Size", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(1));
                // The row menu comes from RenderUserMenu, which uses sequence numbers 16 to 84;
                // that is why this fragment jumps from 15 to 85.
                __builder2.AddAttribute(15, "Menu", (RenderFragment<UserModel>)((UserModel i) => (RenderUserMenu(i))));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(85, "\r\n            \r\n            ");
                // Full name and email columns, each Size 5, with no Name or InitialVisible set
                // here.
                __builder2.OpenComponent<PropertyColumn<UserModel, string>>(86);
                __builder2.AddAttribute(87, "Property", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<UserModel, string>>>((System.Linq.Expressions.Expression<System.Func<UserModel, string>>)(t => t.FullName)));
                __builder2.AddAttribute(88, "Size", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(5));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(89, "\r\n            ");
                __builder2.OpenComponent<PropertyColumn<UserModel, string>>(90);
                __builder2.AddAttribute(91, "Property", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<UserModel, string>>>((System.Linq.Expressions.Expression<System.Func<UserModel, string>>)(t => t.EmailAddress)));
                __builder2.AddAttribute(92, "Size", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(5));
                __builder2.CloseComponent();
                // The Legacy Login column, showing the user's Name, is added only when
                // IsVelvobexOrPartnerAdmin passes. For everyone else it is absent from the grid,
                // not merely hidden.
                if (_authenticationState.User.IsVelvobexOrPartnerAdmin())
                {
                    // This column is emitted only inside the if, so for other users the numbers 93
                    // to 96 simply do not appear in the output. The numbers stay tied to this
                    // source position, so the renderer can still match the surrounding columns
                    // when the check changes.
                    __builder2.OpenComponent<PropertyColumn<UserModel, string>>(93);
                    __builder2.AddAttribute(94, "Property", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<UserModel, string>>>((System.Linq.Expressions.Expression<System.Func<UserModel, string>>)(t => t.Name)));
                    __builder2.AddAttribute(95, "Name", (object)"Legacy Login");
                    __builder2.AddAttribute(96, "Size", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(5));
                    __builder2.CloseComponent();
                }
                // ExternalId is a narrow column, Size 2, that starts hidden.
                __builder2.OpenComponent<PropertyColumn<UserModel, string>>(97);
                __builder2.AddAttribute(98, "Property", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<UserModel, string>>>((System.Linq.Expressions.Expression<System.Func<UserModel, string>>)(t => t.ExternalId)));
                __builder2.AddAttribute(99, "Size", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(2));
                __builder2.AddAttribute(100, "InitialVisible", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(false));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(101, "\r\n            ");
                // Of the property columns, this one and the Legacy Login column set Name here.
                // This one takes its header text from the localizer; the full name, email and
                // ExternalId columns set no Name in this code.
                __builder2.OpenComponent<PropertyColumn<UserModel, string>>(102);
                __builder2.AddAttribute(103, "Property", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<UserModel, string>>>((System.Linq.Expressions.Expression<System.Func<UserModel, string>>)(t => t.SsoIdentity)));
                __builder2.AddAttribute(104, "Size", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(5));
                // Labels here use a "Key|Text" string with T; new labels should follow the same
                // form.
                __builder2.AddAttribute(105, "Name", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>((string)T["SSOIdentityFieldLabel|SSO Identity"]));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(106, "\r\n\r\n            ");
                // Binds PasswordChangeDate as the column's Property but draws the cell itself
                // through the Custom fragment below.
                __builder2.OpenComponent<CustomColumn<UserModel, DateTimeOffset?>>(107);
                __builder2.AddAttribute(108, "Property", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<UserModel, DateTimeOffset?>>>((System.Linq.Expressions.Expression<System.Func<UserModel, DateTimeOffset?>>)(t => t.PasswordChangeDate)));
                __builder2.AddAttribute(109, "Size", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(4));
                __builder2.AddAttribute(110, "Custom", (RenderFragment<UserModel>)((UserModel userModel) => (__builder3 =>
                {
                    // A null PasswordChangeDate leaves the cell empty: no span and no tooltip are
                    // emitted for that row.
                    if (userModel.PasswordChangeDate.HasValue)
                    {
                        __builder3.OpenElement(111, "span");
                        // .DateTime keeps the offset's own clock time, with no conversion to the
                        // browser's zone. The "/" and ":" in the pattern are replaced by the
                        // current culture's date and time separators.
                        __builder3.AddAttribute(112, "title", userModel.PasswordChangeDate.Value.DateTime.ToString("dd/MM/yyyy HH:mm"));
                        __builder3.AddContent(113, userModel.PasswordChangeDate.Value.DateTime.ToString("dd/MM/yyyy HH:mm"));
                        __builder3.CloseElement();
                    }
                })));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(114, "\r\n\r\n            ");
                // Status column, Size 2. Its cell is the badge that RenderDisabledStatus builds
                // for the row.
                __builder2.OpenComponent<CustomColumn<UserModel, DateTimeOffset?>>(115);
                // Disabled holds when the account was disabled, and null means enabled. The badges
                // and both menus decide on this alone.
                __builder2.AddAttribute(116, "Property", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<UserModel, DateTimeOffset?>>>((System.Linq.Expressions.Expression<System.Func<UserModel, DateTimeOffset?>>)(t => t.Disabled)));
                __builder2.AddAttribute(117, "Size", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(2));
                // RenderDisabledStatus uses sequence numbers 119 to 131, which is why the next
                // number here is 132.
                __builder2.AddAttribute(118, "Custom", (RenderFragment<UserModel>)((UserModel u) => (RenderDisabledStatus(u))));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(132, "\r\n\r\n            ");
                // Two-factor column, visible from the start and centred. True shows a shield-check
                // in the success colour, and false shows a plain shield in the danger colour, the
                // same pair the card icon uses.
                __builder2.OpenComponent<BoolIconColumn<UserModel>>(133);
                __builder2.AddAttribute(134, "Property", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<UserModel, bool>>>((System.Linq.Expressions.Expression<System.Func<UserModel, bool>>)(t => t.TwoFactorSet)));
                __builder2.AddAttribute(135, "Size", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(2));
                __builder2.AddAttribute(136, "InitialVisible", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(true));
                __builder2.AddAttribute(137, "TrueIcon", (object)"shield-check");
                __builder2.AddAttribute(138, "FalseIcon", (object)"shield");
                __builder2.AddAttribute(139, "TrueColour", (object)"success");
                __builder2.AddAttribute(140, "FalseColour", (object)"danger");
                __builder2.AddAttribute(141, "Css", (object)"text-center");
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(142, "\r\n\r\n            ");
                // PasswordChangeRequired starts hidden. True shows a warning triangle in the
                // warning colour, and false shows a times icon in the danger colour.
                __builder2.OpenComponent<BoolIconColumn<UserModel>>(143);
                __builder2.AddAttribute(144, "Property", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<UserModel, bool>>>((System.Linq.Expressions.Expression<System.Func<UserModel, bool>>)(t => t.PasswordChangeRequired)));
                __builder2.AddAttribute(145, "Size", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(3));
                __builder2.AddAttribute(146, "InitialVisible", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(false));
                __builder2.AddAttribute(147, "TrueIcon", (object)"exclamation-triangle");
                __builder2.AddAttribute(148, "FalseIcon", (object)"times");
                __builder2.AddAttribute(149, "TrueColour", (object)"warning");
                __builder2.AddAttribute(150, "FalseColour", (object)"danger");
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(151, "\r\n            ");
                // PasswordNeverExpires starts hidden. True shows a check in the success colour,
                // and false shows a times icon in the danger colour.
                __builder2.OpenComponent<BoolIconColumn<UserModel>>(152);
                __builder2.AddAttribute(153, "Property", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<UserModel, bool>>>((System.Linq.Expressions.Expression<System.Func<UserModel, bool>>)(t => t.PasswordNeverExpires)));
                __builder2.AddAttribute(154, "Size", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(3));
                __builder2.AddAttribute(155, "InitialVisible", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(false));
                __builder2.AddAttribute(156, "TrueIcon", (object)"check");
                __builder2.AddAttribute(157, "FalseIcon", (object)"times");
                __builder2.AddAttribute(158, "TrueColour", (object)"success");
                __builder2.AddAttribute(159, "FalseColour", (object)"danger");
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(160, "\r\n\r\n            ");
                // ExpirationDate column, Size 4, drawn by the Custom fragment below. As with the
                // password change column, a null value leaves the cell empty.
                __builder2.OpenComponent<CustomColumn<UserModel, DateTimeOffset?>>(161);
                __builder2.AddAttribute(162, "Property", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<UserModel, DateTimeOffset?>>>((System.Linq.Expressions.Expression<System.Func<UserModel, DateTimeOffset?>>)(t => t.ExpirationDate)));
                __builder2.AddAttribute(163, "Size", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(4));
                __builder2.AddAttribute(164, "Custom", (RenderFragment<UserModel>)((UserModel userModel) => (__builder3 =>
                {
                    if (userModel.ExpirationDate.HasValue)
                    {
                        __builder3.OpenElement(165, "span");
                        // A DateTimeOffset formats its own clock time, so this matches the
                        // password column in both format and zone handling.
                        __builder3.AddAttribute(166, "title", userModel.ExpirationDate.Value.ToString("dd/MM/yyyy HH:mm"));
                        __builder3.AddContent(167, userModel.ExpirationDate.Value.ToString("dd/MM/yyyy HH:mm"));
                        __builder3.CloseElement();
                    }
                })));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(168, "\r\n\r\n            ");
                // InvalidLoginAttempts is a nullable count shown as a plain property column that
                // starts hidden.
                __builder2.OpenComponent<PropertyColumn<UserModel, int?>>(169);
                __builder2.AddAttribute(170, "Property", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<UserModel, int?>>>((System.Linq.Expressions.Expression<System.Func<UserModel, int?>>)(t => t.InvalidLoginAttempts)));
                __builder2.AddAttribute(171, "Size", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(3));
                __builder2.AddAttribute(172, "InitialVisible", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(false));
                __builder2.CloseComponent();
            }));
            // The filter bar is rebuilt from the grid's FilterContext f on every render. Button
            // states and the search text are read back from f rather than from fields of this
            // component, so they always show what the grid holds.
            __builder.AddAttribute(173, "Filter", (RenderFragment<FilterContext<UserModel>>)((FilterContext<UserModel> f) => (__builder2 =>
            {
                // A single navbar list laid out as a row. In order, it holds the search box, one
                // status button per UserDisabled value, the role dropdown and the Add User button.
                __builder2.OpenElement(174, "ul");
                __builder2.AddAttribute(175, "class", "navbar-nav w-100");
                __builder2.AddAttribute(176, "style", "flex-direction: row;");
                __builder2.OpenElement(177, "li");
                __builder2.AddAttribute(178, "class", "nav-item m-1 ml-3 w-auto");
                __builder2.OpenElement(179, "div");
                __builder2.AddAttribute(180, "class", "form-check form-check-inline form-check-light mb-0 form-group-feedback form-group-feedback-left ");
                // Free-text search box. Its text is stored in one filter entry of f, keyed by the
                // combined field list below, and not in _query directly.
                __builder2.OpenElement(181, "input");
                __builder2.AddAttribute(182, "type", "search");
                __builder2.AddAttribute(183, "class", "form-control wmin-xl-200");
                __builder2.AddAttribute(184, "placeholder", (string)T["Global_SearchFilterLabel|Type to filter..."]);
                // The key lists the query's Contains fields, separated by commas, and addresses a
                // single filter entry. The value, the binder's setter and the binder's current
                // value must all use this identical string, or the box and the filter drift apart.
                __builder2.AddAttribute(185, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(f["FullNameContains,NameContains,EmailAddressContains,SsoIdentityContains,ExternalIdContains"].Filter));
                // The binder is attached to oninput rather than onchange, so the filter entry is
                // written on every keystroke, not only when the box loses focus.
                __builder2.AddAttribute(186, "oninput", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => f["FullNameContains,NameContains,EmailAddressContains,SsoIdentityContains,ExternalIdContains"].Filter = __value, f["FullNameContains,NameContains,EmailAddressContains,SsoIdentityContains,ExternalIdContains"].Filter));
                // Tells the renderer that the oninput binder updates "value", so the typed text is
                // kept when the box is re-diffed.
                __builder2.SetUpdatesAttributeName("value");
                __builder2.CloseElement();
                __builder2.AddMarkupContent(187, "\r\n                        ");
                __builder2.AddMarkupContent(188, "<div class=\"form-control-feedback\"><i class=\"far fa-search text-muted font-size-base\"></i></div>");
                __builder2.CloseElement();
                __builder2.CloseElement();
                // One status button per UserDisabled value, in the enum's declared order. The
                // toggle key is the member name, so renaming a member changes the key that
                // SetGridFilters and OnClickDisabledFilter use.
                foreach (var filter in Enum.GetValues(typeof(UserDisabled)).Cast<UserDisabled>().ToList())
                {
                    // Each status button is wrapped in a div inside the list, while the search
                    // box, role dropdown and Add User button are wrapped in li elements.
                    __builder2.OpenElement(189, "div");
                    __builder2.AddAttribute(190, "class", "nav-item m-1");
                    __builder2.OpenComponent<FilterButton>(191);
                    // The colour comes from GetHtmlColor for this UserDisabled value. The card
                    // badges and RenderDisabledStatus ask the same helper for Enabled and
                    // Disabled, so a button and its matching badge share a colour.
                    __builder2.AddAttribute(192, "Colour", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(GetHtmlColor<UserDisabled>(filter)));
                    // The button is marked active while f's DisabledFilter entry holds this
                    // value's member name as a toggle; otherwise the class is an empty string.
                    __builder2.AddAttribute(193, "CustomClass", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(f["DisabledFilter"].HasToggleFilter(filter.ToString())
                            ? "active"
                            : ""));
                    // Each foreach iteration has its own filter variable, so every button's
                    // callback keeps its own value.
                    __builder2.AddAttribute(194, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, () => OnClickDisabledFilter(filter))));
                    __builder2.AddAttribute(195, "ChildContent", (RenderFragment)(__builder3 =>
                    {
                        // For a member whose description is D, the lookup is
                        // "UserDisabledStatusD|D".
                        __builder3.AddContent(196, (string)T[$"UserDisabledStatus{filter.ToDescription()}|{filter.ToDescription()}"]);
                    }));
                    __builder2.CloseComponent();
                    __builder2.CloseElement();
                }
                // Role dropdown item. Its menu button is marked active while the RoleFilter entry
                // of f has any filter set.
                __builder2.OpenElement(197, "li");
                __builder2.AddAttribute(198, "class", "nav-item m-1 ml-2 w-auto");
                __builder2.OpenElement(199, "div");
                __builder2.AddAttribute(200, "class", "d-none d-md-flex justify-content-between align-items-center d-md-none");
                __builder2.OpenComponent<FilterButtonDropdownMenu>(201);
                __builder2.AddAttribute(202, "Colour", (object)"primary");
                __builder2.AddAttribute(203, "Title", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck((string)T["RoleFilterButtonLabel|Role"]));
                __builder2.AddAttribute(204, "KeepOpen", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(true));
                __builder2.AddAttribute(205, "Class", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(f["RoleFilter"].HasFilters()
                        ? "active"
                        : ""));
                __builder2.AddAttribute(206, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
                {
                    // SearchFilter below gets each role and the typed text t. For t "adm" and a
                    // role named Administrator, both sides are upper-cased, so ADMINISTRATOR is
                    // tested for ADM and the role matches.
                    __builder3.OpenComponent<FilterButtonDropdownItems<RoleModel>>(207);
                    __builder3.AddAttribute(208, "Items", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(_roles.Results));
                    __builder3.AddAttribute(209, "CustomStyle", (object)"min-width: 300px;");
                    // Case-insensitive contains match on the role name; a role with a blank name
                    // never matches.
                    __builder3.AddAttribute(210, "SearchFilter", (Func<RoleModel, string, bool>)((RoleModel i, string t) => !string.IsNullOrWhiteSpace(i.Name) && i.Name.ToUpper().Contains(t.ToUpper())));
                    __builder3.AddAttribute(211, "Item", (Microsoft.AspNetCore.Components.RenderFragment<RoleModel>)((RoleModel r) => (__builder4 =>
                    {
                        // One toggle button per role. CustomClass is active while that role's name
                        // is toggled on in f's RoleFilter entry, and the label goes through T.
                        __builder4.OpenComponent<FilterButton>(212);
                        __builder4.AddAttribute(213, "Class", (object)"mr-2 py-0 text-left");
                        __builder4.AddAttribute(214, "Colour", (object)"primary");
                        __builder4.AddAttribute(215, "CustomClass", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(f["RoleFilter"].HasToggleFilter(r.Name)
                                            ? "active"
                                            : ""));
                        // Role filters toggle by name, so several roles can be active at once. The
                        // dropdown button shows as active while any of them is set.
                        __builder4.AddAttribute(216, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, () => f["RoleFilter"].ToggleFilter(r.Name))));
                        __builder4.AddAttribute(217, "ChildContent", (RenderFragment)(__builder5 =>
                        {
                            // The per-role label key is "Role" followed by the role name, with the
                            // raw name as its text.
                            __builder5.AddContent(218, (string)T[$"Role{r.Name}|{r.Name}"]);
                        }));
                        __builder4.CloseComponent();
                    })));
                    __builder3.CloseComponent();
                }));
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(219, "\r\n\r\n                ");
                // ml-auto on this list item pushes the Add User button to the right-hand end of
                // the row.
                __builder2.OpenElement(220, "li");
                __builder2.AddAttribute(221, "class", "navbar-nav m-1 w-auto ml-auto");
                __builder2.OpenElement(222, "button");
                __builder2.AddAttribute(223, "type", "button");
                // d-none d-md-inline hides the Add User button below the md breakpoint.
                __builder2.AddAttribute(224, "class", "btn btn-primary d-none d-md-inline");
                __builder2.AddAttribute(225, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => OnCreateUser()));
                __builder2.AddMarkupContent(226, "<i class=\"far fa-plus mr-2\"></i>");
                __builder2.AddContent(227, T["AddUserButton|Add User"]);
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
            })));
            // CardHeader is set to an empty fragment, so the card view gets no header content from
            // this component.
            __builder.AddAttribute(228, "CardHeader", (RenderFragment<HeaderContext<UserModel>>)((HeaderContext<UserModel> context) => (__builder2 =>
            {
            })));
            // Shown when the grid has no rows to show. The td spans the full width through col-12,
            // and the message goes through T.
            __builder.AddAttribute(229, "NoRows", (RenderFragment)(__builder2 =>
            {
                __builder2.OpenElement(230, "td");
                __builder2.AddAttribute(231, "class", "d-inline-block col-12");
                __builder2.AddContent(232, T["Global_NoDataFoundMessage|No Data Found"]);
                __builder2.CloseElement();
            }));
            // Card layout for one user. By its column classes it is full width on small screens,
            // two per row from md and three per row from xl.
            __builder.AddAttribute(233, "Card", (RenderFragment<UserModel>)((UserModel i) => (__builder2 =>
            {
                __builder2.OpenElement(234, "div");
                __builder2.AddAttribute(235, "class", "col-sm-12 col-md-6 col-xl-4");
                __builder2.OpenElement(236, "div");
                __builder2.AddAttribute(237, "class", "card card-body cursor-pointer");
                // Clicking anywhere on the card opens the editor.
                __builder2.AddAttribute(238, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => OnEditUser(i)));
                __builder2.OpenElement(239, "div");
                __builder2.AddAttribute(240, "class", "d-flex row");
                __builder2.OpenElement(241, "div");
                __builder2.AddAttribute(242, "class", "col-10");
                // The name heading is truncated with an ellipsis, and the full name is repeated in
                // title so the whole name can still be read on hover.
                __builder2.OpenElement(243, "h6");
                __builder2.AddAttribute(244, "class", "text-truncate");
                __builder2.AddAttribute(245, "title", i.FullName);
                __builder2.AddContent(246, i.FullName);
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(247, "\r\n                    ");
                __builder2.OpenElement(248, "div");
                __builder2.AddAttribute(249, "class", "col-2");
                __builder2.AddAttribute(250, "style", "text-align: end;");
                __builder2.OpenElement(251, "div");
                __builder2.AddAttribute(252, "class", "row justify-content-end align-items-center");
                __builder2.OpenElement(253, "i");
                // The icon class is built by concatenation. With TwoFactorSet true it reads "ml-1
                // fas fa-shield-check text-success", and with false "ml-1 fas fa-shield
                // text-danger".
                __builder2.AddAttribute(254, "class", "ml-1 fas fa-" + (i.TwoFactorSet ? "shield-check" : "shield") + " text-" + (i.TwoFactorSet ? "success" : "danger"));
                // This tooltip text is a fixed English string and is not passed through T.
                __builder2.AddAttribute(255, "title", i.TwoFactorSet ? "2FA Enabled" : "2FA Disabled");
                __builder2.CloseElement();
                // A null Disabled timestamp means the user is enabled. Any value means disabled,
                // and that value becomes the tooltip below.
                if (!i.Disabled.HasValue)
                {
                    // Enabled badge, coloured by GetHtmlColor for UserDisabled.Enabled and titled
                    // with fixed English text.
                    __builder2.OpenComponent<StatusBadge>(256);
                    __builder2.AddAttribute(257, "class", (object)"ml-1");
                    __builder2.AddAttribute(258, "Colour", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(GetHtmlColor<UserDisabled>(UserDisabled.Enabled)));
		  __builder2.AddAttribute(259, "Title", "User Enabled");
		  __builder2.AddAttribute(260, "ChildContent", (RenderFragment)(__builder3 =>
                    {
                        __builder3.AddMarkupContent(261, "<span title=\"enabled\">Enabled</span>");
                    }));
                    __builder2.CloseComponent();
                }
                else
                {
                    __builder2.OpenComponent<StatusBadge>(262);
                    __builder2.AddAttribute(263, "class", (object)"ml-1");
                    __builder2.AddAttribute(264, "Colour", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(GetHtmlColor<UserDisabled>(UserDisabled.Disabled)));
		  __builder2.AddAttribute(265, "Title", "User Disabled");
		  __builder2.AddAttribute(266, "ChildContent", (RenderFragment)(__builder3 =>
                    {
                        __builder3.OpenElement(267, "span");
                        __builder3.AddAttribute(268, "title", i.Disabled);
                        __builder3.AddContent(269, "Disabled");
                        __builder3.CloseElement();
                    }));
                    __builder2.CloseComponent();
                }
                // Per-card action menu, opened from a bars icon toward the left. Its items match
                // RenderUserMenu one for one and call the same handlers with this card's user.
                __builder2.OpenComponent<DropdownMenu>(270);
                __builder2.AddAttribute(271, "Icon", (object)"bars");
                __builder2.AddAttribute(272, "DropdownDirection", (object)"left");
                __builder2.AddAttribute(273, "ChildContent", (RenderFragment)(__builder3 =>
                {
                    // Impersonation is offered only to GodMode. The other roles allowed by the
                    // class attributes still see the rest of the menu.
                    if (_authenticationState.User.IsInRole("GodMode"))
                    {
                        // Impersonate passes only the user's Id. On success OnImpersonateUser
                        // reloads the whole app, so nothing after the click is expected to render
                        // in this modal.
                        __builder3.OpenComponent<DropdownItem>(274);
                        __builder3.AddAttribute(275, "Icon", (object)"user-secret");
                        __builder3.AddAttribute(276, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, () => OnImpersonateUser(i.Id))));
                        __builder3.AddAttribute(277, "IconColour", (object)"purple");
                        __builder3.AddAttribute(278, "ChildContent", (RenderFragment)(__builder4 =>
                        {
                            __builder4.AddContent(279, (string)T["ImpersonateOptionLabel|Impersonate"]);
                        }));
                        __builder3.CloseComponent();
                        __builder3.AddMarkupContent(280, "\r\n                                    <div class=\"dropdown-divider\"></div>");
                    }
                    // Exactly one of Disable and Enable appears, chosen by whether Disabled is
                    // null. Both call OnEnableDisableUser, with the disable flag true or false.
                    if (!i.Disabled.HasValue)
                    {
                        __builder3.OpenComponent<DropdownItem>(281);
                        __builder3.AddAttribute(282, "Icon", (object)"ban");
                        __builder3.AddAttribute(283, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, () => OnEnableDisableUser(i, true))));
                        __builder3.AddAttribute(284, "IconColour", (object)"danger");
                        __builder3.AddAttribute(285, "ChildContent", (RenderFragment)(__builder4 =>
                        {
                            __builder4.AddContent(286, (string)T["DisableOptionLabel|Disable"]);
                        }));
                        __builder3.CloseComponent();
                    }
                    else
                    {
                        __builder3.OpenComponent<DropdownItem>(287);
                        __builder3.AddAttribute(288, "Icon", (object)"check-circle");
                        __builder3.AddAttribute(289, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, () => OnEnableDisableUser(i, false))));
                        __builder3.AddAttribute(290, "IconColour", (object)"success");
                        __builder3.AddAttribute(291, "ChildContent", (RenderFragment)(__builder4 =>
                        {
                            __builder4.AddContent(292, (string)T["EnableOptionLabel|Enable"]);
                        }));
                        __builder3.CloseComponent();
                    }
                    if (i.TwoFactorSet)
                    {
                        __builder3.OpenComponent<DropdownItem>(293);
                        __builder3.AddAttribute(294, "Icon", (object)"lock");
                        __builder3.AddAttribute(295, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, () => OnResetUserTwoFactor(i))));
                        __builder3.AddAttribute(296, "IconColour", (object)"primary");
                        __builder3.AddAttribute(297, "ChildContent", (RenderFragment)(__builder4 =>
                        {
                            __builder4.AddContent(298, (string)T["ResetTwoFactorOptionLabel|Reset 2FA"]);
                        }));
                        __builder3.CloseComponent();
                    }
                    // Set 2FA depends only on the customer's feature flag, not on whether this
                    // user already has 2FA. Reset 2FA above depends on the user's TwoFactorSet.
                    if (_enable2FA)
                    {
                        __builder3.OpenComponent<ButtonDropdownItem>(299);
                        __builder3.AddAttribute(300, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, () => OnSetTwoFactor(i))));
                        __builder3.AddAttribute(301, "Icon", (object)"shield");
                        __builder3.AddAttribute(302, "IconColour", (object)"primary");
                        __builder3.AddAttribute(303, "ChildContent", (RenderFragment)(__builder4 =>
                        {
                            __builder4.AddContent(304, (string)T["SetTwoFactor|Set 2FA"]);
                        }));
                        __builder3.CloseComponent();
                    }
                    // From here on the items are unconditional: Reset Login Attempts, Send
                    // Password Reset Link and Force Password Reset, then a divider, Edit and
                    // Delete.
                    __builder3.OpenComponent<DropdownItem>(305);
                    __builder3.AddAttribute(306, "Icon", (object)"undo");
                    __builder3.AddAttribute(307, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, () => OnResetUserLoginAttempts(i))));
                    __builder3.AddAttribute(308, "IconColour", (object)"primary");
                    __builder3.AddAttribute(309, "ChildContent", (RenderFragment)(__builder4 =>
                    {
                        __builder4.AddContent(310, (string)T["ResetLoginAttemptsOptionLabel|Reset Login Attempts"]);
                    }));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(311, "\r\n                                ");
                    __builder3.OpenComponent<DropdownItem>(312);
                    __builder3.AddAttribute(313, "Icon", (object)"envelope");
                    __builder3.AddAttribute(314, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, () => OnSendUserPasswordReset(i))));
                    __builder3.AddAttribute(315, "IconColour", (object)"primary");
                    __builder3.AddAttribute(316, "ChildContent", (RenderFragment)(__builder4 =>
                    {
                        __builder4.AddContent(317, (string)T["SendPasswordResetLinkOptionLabel|Send Password Reset Link"]);
                    }));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(318, "\r\n                                ");
                    __builder3.OpenComponent<DropdownItem>(319);
                    __builder3.AddAttribute(320, "Icon", (object)"lock");
                    __builder3.AddAttribute(321, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, () => OnForceUserPasswordChange(i))));
                    __builder3.AddAttribute(322, "IconColour", (object)"primary");
                    __builder3.AddAttribute(323, "ChildContent", (RenderFragment)(__builder4 =>
                    {
                        __builder4.AddContent(324, (string)T["Force Password ResetOptionLabel|Force Password Reset"]);
                    }));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(325, "\r\n                                <div class=\"dropdown-divider\"></div>\r\n                            ");
                    __builder3.OpenComponent<DropdownItem>(326);
                    __builder3.AddAttribute(327, "Icon", (object)"edit");
                    __builder3.AddAttribute(328, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, () => OnEditUser(i))));
                    __builder3.AddAttribute(329, "IconColour", (object)"warning");
                    __builder3.AddAttribute(330, "ChildContent", (RenderFragment)(__builder4 =>
                    {
                        __builder4.AddContent(331, (string)T["EditOptionLabel|Edit"]);
                    }));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(332, "\r\n                                ");
                    // Delete goes through OnDeleteUser, which asks for confirmation before
                    // anything is posted.
                    __builder3.OpenComponent<DropdownItem>(333);
                    __builder3.AddAttribute(334, "Icon", (object)"trash-alt");
                    __builder3.AddAttribute(335, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, () => OnDeleteUser(i))));
                    __builder3.AddAttribute(336, "IconColour", (object)"danger");
                    __builder3.AddAttribute(337, "ChildContent", (RenderFragment)(__builder4 =>
                    {
                        __builder4.AddContent(338, (string)T["DeleteOptionLabel|Delete"]);
                    }));
                    __builder3.CloseComponent();
                }));
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
                // Below the separator, the card lists email, SSO identity and password change
                // date, each truncated with its full value in title.
                __builder2.AddMarkupContent(339, "\r\n                <hr class=\"mt-1 mb-1\">\r\n                ");
                __builder2.OpenElement(340, "span");
                __builder2.AddAttribute(341, "class", "text-muted text-truncate");
                __builder2.AddAttribute(342, "title", i.EmailAddress);
                // The captions in the card body are fixed English strings, written as separate
                // content ahead of each value.
                __builder2.AddContent(343, "Email Address: ");
                __builder2.AddContent(344, i.EmailAddress);
                __builder2.CloseElement();
                __builder2.AddMarkupContent(345, "\r\n                ");
                __builder2.OpenElement(346, "span");
                __builder2.AddAttribute(347, "class", "text-muted text-truncate");
                __builder2.AddAttribute(348, "title", i.SsoIdentity);
                __builder2.AddContent(349, "SSO Identity: ");
                __builder2.AddContent(350, i.SsoIdentity);
                __builder2.CloseElement();
                __builder2.AddMarkupContent(351, "\r\n                ");
                __builder2.OpenElement(352, "span");
                __builder2.AddAttribute(353, "class", "text-muted text-truncate");
                // Shows the date only, in the current culture's short date pattern, unlike the
                // grid column, which adds hours and minutes. Shows an empty string when no change
                // date is recorded.
                __builder2.AddAttribute(354, "title", i.PasswordChangeDate.HasValue ? i.PasswordChangeDate.Value.Date.ToShortDateString() : "");
                __builder2.AddMarkupContent(355, "\r\n                        Password Change Date: ");
                __builder2.AddContent(356, i.PasswordChangeDate.HasValue ? i.PasswordChangeDate.Value.Date.ToShortDateString() : "");
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
            }))
            );
            // The reference capture comes after all of the grid's attributes, which the builder
            // requires, and before the component is closed.
            __builder.AddComponentReferenceCapture(357, delegate (object __value)
                    {
                        // Replaces the placeholder from the field initialiser; every handler that
                        // refreshes or filters goes through this reference.
                        _queryGrid = (QueryGrid<UserModel>)__value;
                    });
            __builder.CloseComponent();
        }
    }

    // Loads what the render tree depends on. A render can occur while this method is still
    // awaiting, and the null check in BuildRenderTree keeps that render to the Block.
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // Read once per component instance; the role checks in the render tree all use this
        // snapshot.
        _authenticationState = await AuthenticationStateProvider.GetAuthenticationStateAsync();
        // The customer record is fetched only to read its Enable2FA flag. An exception from this
        // call is not caught here and ends initialisation before _enable2FA is set, and the next
        // line expects Features to be present.
        var customer = await Client.GetAsync(new GetCustomer());
        // False until the customer has loaded, so the Set 2FA entries appear only after that.
        _enable2FA = customer.Features.Enable2FA;
    }

    // Runs after OnInitializedAsync and again whenever parameters change, reloading the roles each
    // time.
    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
        // The role dropdown renders whatever this call last returned.
        _roles = await Client.GetAsync(new GetRoles());
        // Walks the returned roles in order and records each name in _roleFilters.
        foreach (var r in _roles.Results)
        {
            _roleFilters.Add(r.Name);
        }
    }

    // Runs when the grid resets its filters. It clears the role filter on the query, then
    // reapplies the Enabled status toggle so the reset view lists enabled users again.
    private async Task SetGridFilters()
    {
        // An empty string, not null, is the cleared RoleFilter value carried by the query from
        // here on.
        _query.RoleFilter = string.Empty;
        _selectedRole = new RoleModel();

        // Being a toggle, this turns Enabled on only if it is off at the moment of the call.
        await _queryGrid.FilterContext["DisabledFilter"].ToggleFilter(UserDisabled.Enabled.ToString());
    }

    // Catches every exception, not only WebServiceException, so any failure ends in the same
    // notification and no navigation.
    private async Task OnImpersonateUser(string userId)
    {
        try
        {
            // ImpersonateUser carries only the selected user's id and is sent with GET. The
            // response is awaited but not read.
            var query = new ImpersonateUser() {SelectedUserId = userId};
            await Client.GetAsync(query);
            // forceLoad reloads the whole app from the base URI, discarding the WebAssembly state
            // built before the impersonation call.
            NavigationManager.NavigateTo(NavigationManager.BaseUri, true);
        }
        catch
        {
            NotificationService.ShowNotification(NotificationType.Error, "Failed To Impersonate");
        }
    }

    // Passes a fresh Guid as UserId, so the modal opens with a new id. The grid refreshes only
    // when the modal was not cancelled.
    private async Task OnCreateUser()
    {
        // The anonymous object holds only Id, so unlike OnEditUser no Enable2FA value is passed.
        // Awaiting Result waits until the modal closes.
        var result = await Modal.Show<UserModal>(
            "UserCreateUpdate",
            new { Id =  Guid.NewGuid().ToString()},
            new ModalOptions
            {
                Size = ModalSize.Large
            }
        ).Result;

        if (!result.Cancelled)
        {
            await _queryGrid.Refresh();
        }
    }

    // Opens the same UserModal as create, with the existing id. The grid refreshes only when the
    // modal was not cancelled.
    private async Task OnEditUser(UserModel userModel)
    {
        // Passes the user's Id and the customer 2FA flag read in OnInitializedAsync, so the editor
        // receives the same flag that decides whether Set 2FA is shown here.
        var result = await Modal.Show<UserModal>(
            "UsersCreateUpdate",
            new { Id = userModel.Id, Enable2FA = _enable2FA},
            new ModalOptions
            {
                Size = ModalSize.Large
            }
        ).Result;

         if (!result.Cancelled)
        {
            await _queryGrid.Refresh();
        }
    }

    // Asks for confirmation first. A cancelled dialog does nothing, and a confirmed one has its
    // Data cast to bool, so ConfirmModal must return a bool there.
    private async Task OnDeleteUser(UserModel userModel)
    {
        // The localized strings are read through Value, so the modal receives plain strings for
        // Title and Message.
        var confirmed = await Modal.Show<ConfirmModal>(
            "Confirm Cancellation",
            new
            {
                Title = T["DeleteUserWarning|Are you sure you want to do this?"].Value,
                Message = T["DeleteUserWarningMessage|This will be permanently deleted and cannot be recovered"].Value,
                UseStandardModal = true
            }
        ).Result;

        if (!confirmed.Cancelled)
        {
            // Cancelled is checked before Data is cast. A result that is not cancelled but has
            // Data false also leaves the user untouched and skips the refresh.
            if ((bool)confirmed.Data)
            {
                try
                {
                    // Only WebServiceException is caught. Any other exception from the post leaves
                    // this method before the refresh line is reached.
                    await Client.PostAsync(new DeleteUser() { SelectedUserId = userModel.Id});
                }
                catch (WebServiceException)
                {
                    NotificationService.ShowNotification(NotificationType.Error, "Failed To Delete user");
                }
                // Runs after both success and a failed call, so the grid is reloaded either way.
                await _queryGrid.Refresh();
            }
        }
    }

    // singleUser defaults to true, and every caller shown relies on that default. Passing false
    // skips the refresh and leaves it to the caller. The methods below follow the same pattern.
    private async Task OnEnableDisableUser(UserModel userModel, bool disable, bool singleUser = true)
    {
        try
        {
            // The command carries the user id and the disable flag: true asks for the account to
            // be disabled, false for it to be enabled.
            await Client.PostAsync(new DisableEnableUser() { SelectedUserId = userModel.Id, Disable = disable });
            // The refresh sits inside the try after the post, so it runs only when the post
            // succeeds. A caught failure shows a notification and leaves the grid as it was. The
            // other command handlers below behave the same way.
            if (singleUser)
            {
                await _queryGrid.Refresh();
            }

        }
        catch (WebServiceException)
        {
            // The failure message follows the requested action, not the user's state as shown in
            // the grid.
            if (disable)
            {
                NotificationService.ShowNotification(NotificationType.Error, "Failed To Disable user");
            }
            else
            {
                NotificationService.ShowNotification(NotificationType.Error, "Failed To Enable user");
            }
        }
    }

    // Offered only when the user's TwoFactorSet is true.
    private async Task OnResetUserTwoFactor(UserModel userModel, bool singleUser = true)
    {
        try
        {
            // ResetUserTwoFactor carries only the user id.
            await Client.PostAsync(new ResetUserTwoFactor() { SelectedUserId = userModel.Id });
            if (singleUser)
            {
                await _queryGrid.Refresh();
            }
        }
        catch (WebServiceException)
        {
            NotificationService.ShowNotification(NotificationType.Error, "Failed To Reset User 2FA");
        }
    }

    // Opens RegisterTwoFactorModal for the chosen user, with a localized title. Nothing here
    // catches an exception from showing the modal.
    private async Task OnSetTwoFactor(UserModel userModel)
    {
        // Only true triggers a refresh, whether or not the modal was cancelled.
        var result = await Modal.Show<RegisterTwoFactorModal>(T["Register2FA|Register Two Factor Modal"].Value, new {UserId = userModel.Id}).Result;
        if (result.Data is true)
        {
            await _queryGrid.Refresh();
        }
    }

    // Posts ResetUserLoginAttempts with only the user id, then refreshes the grid on success.
    private async Task OnResetUserLoginAttempts(UserModel userModel, bool singleUser = true)
    {
        try
        {
            await Client.PostAsync(new ResetUserLoginAttempts() { SelectedUserId = userModel.Id});
            if (singleUser)
            {
                await _queryGrid.Refresh();
            }
        }
        catch (WebServiceException)
        {
            NotificationService.ShowNotification(NotificationType.Error, "Failed To Reset User Login Attempts");
        }
    }

    // Asks the service to send a password reset for this user right away; unlike delete, no
    // confirmation is asked first.
    private async Task OnSendUserPasswordReset(UserModel userModel, bool singleUser = true)
    {
        try
        {
            // The reset is addressed by email address rather than by user id. Navigation.BaseUri
            // always ends with a slash, so "Account/Activate" is appended directly.
            // NewRegistration is false here.
            await Client.PostAsync(new PasswordResetRequest()
            {
                EmailAddress = userModel.EmailAddress, ActivationUrl = Navigation.BaseUri + "Account/Activate", NewRegistration = false
            });
            if (singleUser)
            {
                await _queryGrid.Refresh();
            }

        }
        catch (WebServiceException)
        {
            NotificationService.ShowNotification(NotificationType.Error, "Failed To Send User Password Reset");
        }
    }

    // Posts ForcePasswordChange for the user id; the refresh that follows lets the
    // PasswordChangeRequired column show the result.
    private async Task OnForceUserPasswordChange(UserModel userModel, bool singleUser = true)
    {
        try
        {
            await Client.PostAsync(new ForcePasswordChange() {SelectedUserId = userModel.Id});
            if (singleUser)
            {
                await _queryGrid.Refresh();
            }
        }
        catch (WebServiceException)
        {
            NotificationService.ShowNotification(NotificationType.Error, "Failed To Force User Password Change");
        }
    }

    // Applies one role through the query itself, not through the FilterContext, then reloads.
    // SetGridFilters undoes both assignments.
    private async Task OnRoleSelected(RoleModel role)
    {
        _query.RoleFilter = role.Name;
        _selectedRole = role;
        await _queryGrid.Refresh();
    }

    // Keeps Enabled and Disabled mutually exclusive: picking one first removes the other, then
    // toggles the one picked. With Enabled active, clicking Disabled leaves only Disabled;
    // clicking Disabled again leaves neither. Any other UserDisabled value toggles without
    // touching these two.
    private async Task OnClickDisabledFilter(UserDisabled filter)
    {
        // Example: with Disabled active and Enabled clicked, this block toggles Disabled off and
        // the last line toggles Enabled on, leaving only Enabled.
        if (filter == UserDisabled.Enabled)
        {
            if (_queryGrid.FilterContext["DisabledFilter"].HasToggleFilter(UserDisabled.Disabled.ToString()))
            {
                await _queryGrid.FilterContext["DisabledFilter"].ToggleFilter(UserDisabled.Disabled.ToString());
            }
        }

        if (filter == UserDisabled.Disabled)
        {
            if (_queryGrid.FilterContext["DisabledFilter"].HasToggleFilter(UserDisabled.Enabled.ToString()))
            {
                await _queryGrid.FilterContext["DisabledFilter"].ToggleFilter(UserDisabled.Enabled.ToString());
            }
        }

        // Each ToggleFilter call is awaited in turn, so removing the opposite value finishes
        // before the clicked value is toggled.
        await _queryGrid.FilterContext["DisabledFilter"].ToggleFilter(filter.ToString());
    }

     // Row menu for the grid view. It mirrors the card menu in the Card fragment item for item, so
     // keep both in step when adding or removing actions.
     private RenderFragment RenderUserMenu(UserModel i) => (__builder3 =>
                {
                    // Each item uses the same handler, label key and icon as its counterpart in
                    // the card menu, with this fragment's own sequence numbers.
                    __builder3.OpenComponent<DropdownMenu>(16);
                    __builder3.AddAttribute(17, "Icon", (object)"bars");
                    __builder3.AddAttribute(18, "DropdownDirection", (object)"left");
                    __builder3.AddAttribute(19, "ChildContent", (RenderFragment)(__builder4 =>
                    {
                        // Same rule as the card menu: impersonation only for GodMode.
                        if (_authenticationState.User.IsInRole("GodMode"))
                        {
                            __builder4.OpenComponent<DropdownItem>(20);
                            __builder4.AddAttribute(21, "Icon", (object)"user-secret");
                            __builder4.AddAttribute(22, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, () => OnImpersonateUser(i.Id))));
                            __builder4.AddAttribute(23, "IconColour", (object)"purple");
                            __builder4.AddAttribute(24, "ChildContent", (RenderFragment)(__builder5 =>
                            {
                                __builder5.AddContent(25, (string)T["ImpersonateOptionLabel|Impersonate"]);
                            }));
                            __builder4.CloseComponent();
                            __builder4.AddMarkupContent(26, "\r\n                            <div class=\"dropdown-divider\"></div>");
                        }
                        // As on the card, Disable appears for users with no Disabled timestamp,
                        // and Enable appears for the rest.
                        if (!i.Disabled.HasValue)
                        {
                            __builder4.OpenComponent<DropdownItem>(27);
                            __builder4.AddAttribute(28, "Icon", (object)"ban");
                            __builder4.AddAttribute(29, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, () => OnEnableDisableUser(i, true))));
                            __builder4.AddAttribute(30, "IconColour", (object)"danger");
                            __builder4.AddAttribute(31, "ChildContent", (RenderFragment)(__builder5 =>
                            {
                                __builder5.AddContent(32, (string)T["DisableOptionLabel|Disable"]);
                            }));
                            __builder4.CloseComponent();
                        }
                        else
                        {
                            __builder4.OpenComponent<DropdownItem>(33);
                            __builder4.AddAttribute(34, "Icon", (object)"check-circle");
                            __builder4.AddAttribute(35, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, () => OnEnableDisableUser(i, false))));
                            __builder4.AddAttribute(36, "IconColour", (object)"success");
                            __builder4.AddAttribute(37, "ChildContent", (RenderFragment)(__builder5 =>
                            {
                                __builder5.AddContent(38, (string)T["EnableOptionLabel|Enable"]);
                            }));
                            __builder4.CloseComponent();
                        }
                        if (i.TwoFactorSet)
                        {
                            __builder4.OpenComponent<DropdownItem>(39);
                            __builder4.AddAttribute(40, "Icon", (object)"lock");
                            __builder4.AddAttribute(41, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, () => OnResetUserTwoFactor(i))));
                            __builder4.AddAttribute(42, "IconColour", (object)"primary");
                            __builder4.AddAttribute(43, "ChildContent", (RenderFragment)(__builder5 =>
                            {
                                __builder5.AddContent(44, (string)T["ResetTwoFactorOptionLabel|Reset 2FA"]);
                            }));
                            __builder4.CloseComponent();
                        }
                        // Gated like the card menu: the customer flag for Set 2FA, the user's
                        // TwoFactorSet for Reset 2FA.
                        if (_enable2FA)
                        {
                            __builder4.OpenComponent<ButtonDropdownItem>(45);
                            __builder4.AddAttribute(46, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, () => OnSetTwoFactor(i))));
                            __builder4.AddAttribute(47, "Icon", (object)"shield");
                            __builder4.AddAttribute(48, "IconColour", (object)"primary");
                            __builder4.AddAttribute(49, "ChildContent", (RenderFragment)(__builder5 =>
                            {
                                __builder5.AddContent(50, (string)T["SetTwoFactor|Set 2FA"]);
                            }));
                            __builder4.CloseComponent();
                        }
                        // From Reset Login Attempts on, every item is shown for every user,
                        // whatever the caller's role or the user's state.
                        __builder4.OpenComponent<DropdownItem>(51);
                        __builder4.AddAttribute(52, "Icon", (object)"undo");
                        __builder4.AddAttribute(53, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, () => OnResetUserLoginAttempts(i))));
                        __builder4.AddAttribute(54, "IconColour", (object)"primary");
                        __builder4.AddAttribute(55, "ChildContent", (RenderFragment)(__builder5 =>
                        {
                            __builder5.AddContent(56, (string)T["ResetLoginAttemptsOptionLabel|Reset Login Attempts"]);
                        }));
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(57, "\r\n                        ");
                        __builder4.OpenComponent<DropdownItem>(58);
                        __builder4.AddAttribute(59, "Icon", (object)"envelope");
                        __builder4.AddAttribute(60, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, () => OnSendUserPasswordReset(i))));
                        __builder4.AddAttribute(61, "IconColour", (object)"primary");
                        __builder4.AddAttribute(62, "ChildContent", (RenderFragment)(__builder5 =>
                        {
                            __builder5.AddContent(63, (string)T["SendPasswordResetLinkOptionLabel|Send Password Reset Link"]);
                        }));
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(64, "\r\n                        ");
                        __builder4.OpenComponent<DropdownItem>(65);
                        __builder4.AddAttribute(66, "Icon", (object)"lock");
                        __builder4.AddAttribute(67, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, () => OnForceUserPasswordChange(i))));
                        __builder4.AddAttribute(68, "IconColour", (object)"primary");
                        __builder4.AddAttribute(69, "ChildContent", (RenderFragment)(__builder5 =>
                        {
                            __builder5.AddContent(70, (string)T["Force Password ResetOptionLabel|Force Password Reset"]);
                        }));
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(71, "\r\n                        <div class=\"dropdown-divider\"></div>\r\n                        ");
                        __builder4.OpenComponent<DropdownItem>(72);
                        __builder4.AddAttribute(73, "Icon", (object)"edit");
                        __builder4.AddAttribute(74, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, () => OnEditUser(i))));
                        __builder4.AddAttribute(75, "IconColour", (object)"warning");
                        __builder4.AddAttribute(76, "ChildContent", (RenderFragment)(__builder5 =>
                        {
                            __builder5.AddContent(77, (string)T["EditOptionLabel|Edit"]);
                        }));
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(78, "\r\n                        ");
                        __builder4.OpenComponent<DropdownItem>(79);
                        __builder4.AddAttribute(80, "Icon", (object)"trash-alt");
                        __builder4.AddAttribute(81, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, () => OnDeleteUser(i))));
                        __builder4.AddAttribute(82, "IconColour", (object)"danger");
                        __builder4.AddAttribute(83, "ChildContent", (RenderFragment)(__builder5 =>
                        {
                            __builder5.AddContent(84, (string)T["DeleteOptionLabel|Delete"]);
                        }));
                        __builder4.CloseComponent();
                    }));
                    __builder3.CloseComponent();
                });


     // Status badge for the grid column. A null Disabled means enabled; when it is set, the
     // timestamp becomes the tooltip of the Disabled label.
     private RenderFragment RenderDisabledStatus(UserModel u) => (__builder3 =>
                {
                    // Both branches give the inner span a font size of .8125rem, and the
                    // StatusBadge Title is a fixed English word rather than a T lookup.
                    if (!u.Disabled.HasValue)
                    {
                        __builder3.OpenComponent<StatusBadge>(119);
                        __builder3.AddAttribute(120, "Colour", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(GetHtmlColor<UserDisabled>(UserDisabled.Enabled)));
                        __builder3.AddAttribute(121, "Title", "Enabled");
                        __builder3.AddAttribute(122, "ChildContent", (RenderFragment)(__builder4 =>
                            {
                                __builder4.AddMarkupContent(123, "<span title=\"enabled\" style=\"font-size: .8125rem;\">Enabled</span>");
                            }));
                        __builder3.CloseComponent();
                    }
                    else
                    {
                        __builder3.OpenComponent<StatusBadge>(124);
                        __builder3.AddAttribute(125, "Colour", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(GetHtmlColor<UserDisabled>(UserDisabled.Disabled)));
                        __builder3.AddAttribute(126, "Title", "Disabled");
                        __builder3.AddAttribute(127, "ChildContent", (RenderFragment)(__builder4 =>
                        {
                            __builder4.OpenElement(128, "span");
                            __builder4.AddAttribute(129, "title", u.Disabled);
                            __builder4.AddAttribute(130, "style", "font-size: .8125rem;");
                            __builder4.AddContent(131, "Disabled");
                            __builder4.CloseElement();
                        }));
                        __builder3.CloseComponent();
                    }
                });
}
