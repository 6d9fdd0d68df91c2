/*
 * Renders a role list as a Blazor query grid with a text search, system-role toggle filters, and
 * create, edit, assign and delete actions whose visibility depends on the signed-in user's roles.
 * BuildRenderTree assembles the grid and hands it render fragments built by the other Build
 * methods, which read the permission flags that OnParametersSetAsync computes from the
 * authentication state. Create, edit and assign open RoleModal through the inherited ShowModal and
 * refresh the grid unless the dialog was cancelled. Delete asks for confirmation first, then posts
 * a DeleteRole request and refreshes. The grid reference captured during rendering is what every
 * handler uses for Refresh and FilterContext.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Velvobex.Portal.Blazor.Shared.Components.Administration;
using Velvobex.Portal.Blazor.Shared.Components.Buttons;
using Velvobex.Portal.Blazor.Shared.Components.Grids;
using Velvobex.Portal.Blazor.Shared.Components.Grids.Columns;
using Velvobex.Portal.Blazor.Shared.Components.Menus;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Command;
using Velvobex.Portal.Blazor.Shared.Components.Modals;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Commands;
using Velvobex.Portal.ServiceModel.Domain.Authorisation.Models;
using Velvobex.Portal.ServiceModel.Domain.Authorisation.Queries;
using ServiceStack;

namespace Velvobex.Portal.Blazor.Modals.Administration.Security
{
    /// <summary>
    /// The role modal
    /// </summary>
    [ModelsModal(typeof(RoleModel), "/Settings/Roles")]
    [AdministrationModal("Roles", "Administration", "user-tag", ModalSize.ExtraLarge, true, new[] { "GodMode", "KingMode", "User Manager", "Administrator", "Role Manager" }, true, false, HasSaveButton = false)]
    [StringLocalizerKey("Roles")]
    [Authorize(Roles = "GodMode,KingMode,User Manager,Administrator,Role Manager")]
    public class RolesModal : Shared.Components.Modal.Command.AdministrationComponent
    {
        // Supplies the current user, whose role claims decide which actions and buttons are
        // rendered.
        [Inject]
        private AuthenticationStateProvider AuthenticationStateProvider { get; set; }

        // Localizer for every visible label; keys follow the "Key|Text" form used throughout this
        // component.
        [Inject]
        private IStringLocalizer<RolesModal> T { get; set; }

        // Set by OnEditRole just before its Id is passed to RoleModal; nothing else reads it.
        private RoleModel _selectedRole;
        // The initializer instance is replaced by the rendered grid through the reference capture
        // in BuildRenderTree, so the handlers work with the grid actually on screen.
        private QueryGrid<RoleModel> _queryGrid = new();
        private AuthenticationState _authenticationState;
        // True for Role Manager, Administrator, GodMode or KingMode; enables edit and delete on
        // non-system roles and the Add Role buttons.
        private bool _canManageRoles;
        // True only for GodMode; enables edit and delete on system roles as well.
        private bool _canManageSystemRoles;

        // Sequence numbers must stay unique and constant per code position so the renderer can
        // diff; the gaps (11 to 55, 94 to 98, 98 to 142) leave room for the numbers used inside
        // the fragments built by the helper methods.
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Shared.Components.Block>(0);
            builder.AddAttribute(1, "ShowOnLoad", false);
            // Stores the rendered Block in the inherited Block property; ShowOnLoad is false, so
            // it is not shown when first rendered.
            builder.AddComponentReferenceCapture(2, value => Block = (Shared.Components.Block)value);
            builder.CloseComponent();
            builder.AddMarkupContent(3, "\r\n");
            builder.OpenComponent<QueryGrid<RoleModel>>(4);
            // The grid is fed by the GetRoles query, sorted by Name, 50 rows per page; clicking a
            // row triggers OnEditRole.
            builder.AddAttribute(5, "Query", typeof(GetRoles));
            builder.AddAttribute(6, "DefaultSort", "Name");
            builder.AddAttribute(7, "PageSize", 50);
            builder.AddAttribute(8, "DefaultPageSize", 50);
            builder.AddAttribute(9, "DefaultGridView", true);
            builder.AddAttribute(10, "DefaultAction", EventCallback.Factory.Create<RoleModel>(this, OnEditRole));
            builder.AddAttribute(11, "Columns", (RenderFragment)BuildColumns);
            // The grid passes its FilterContext into this fragment, so the filter controls read
            // and write the grid's own filter state.
            builder.AddAttribute(55, "Filter", (RenderFragment<FilterContext<RoleModel>>)(f => filterBuilder => BuildFilter(filterBuilder, f)));
            // Empty header fragment: card view renders nothing above the cards.
            builder.AddAttribute(93, "CardHeader", (RenderFragment<HeaderContext<RoleModel>>)(context => headerBuilder => { }));
            builder.AddAttribute(94, "NoRows", (RenderFragment)BuildNoRows);
            builder.AddAttribute(98, "Card", (RenderFragment<RoleModel>)(role => cardBuilder => BuildCard(cardBuilder, role)));
            builder.AddComponentReferenceCapture(142, value => _queryGrid = (QueryGrid<RoleModel>)value);
            builder.CloseComponent();
        }

        // Four columns with widths 1, 2, 8 and 10: row menu, system flag icon, name and
        // description.
        private void BuildColumns(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MenuColumn<RoleModel>>(12);
            builder.AddAttribute(13, "Name", T["Global_ButtonEdit|Edit"].Value);
            builder.AddAttribute(14, "Size", 1);
            builder.AddAttribute(15, "Menu", (RenderFragment<RoleModel>)(role => menuBuilder => BuildRowMenu(menuBuilder, role)));
            builder.CloseComponent();
            builder.AddMarkupContent(39, "\r\n        ");
            builder.OpenComponent<BoolIconColumn<RoleModel>>(40);
            // The flag icon is coloured success for system roles and muted otherwise, matching the
            // icon drawn on each card.
            builder.AddAttribute(41, "Property", (Expression<Func<RoleModel, bool>>)(t => t.IsSystem));
            builder.AddAttribute(42, "Size", 2);
            builder.AddAttribute(43, "Icon", "flag");
            builder.AddAttribute(44, "TrueColour", "success");
            builder.AddAttribute(45, "FalseColour", "muted");
            builder.AddAttribute(46, "Name", T["IsSystemFieldLabel|System"].Value);
            builder.CloseComponent();
            builder.AddMarkupContent(47, "\r\n        ");
            builder.OpenComponent<PropertyColumn<RoleModel, string>>(48);
            builder.AddAttribute(49, "Property", (Expression<Func<RoleModel, string>>)(t => t.Name));
            builder.AddAttribute(50, "Size", 8);
            builder.CloseComponent();
            builder.AddMarkupContent(51, "\r\n        ");
            builder.OpenComponent<PropertyColumn<RoleModel, string>>(52);
            builder.AddAttribute(53, "Property", (Expression<Func<RoleModel, string>>)(t => t.Description));
            builder.AddAttribute(54, "Size", 10);
            builder.CloseComponent();
        }

        // Wraps the per-row actions in a left-opening dropdown; the items depend on the role and
        // the permission flags.
        private void BuildRowMenu(RenderTreeBuilder builder, RoleModel role)
        {
            builder.OpenComponent<DropdownMenu>(16);
            builder.AddAttribute(17, "Icon", "bars");
            builder.AddAttribute(18, "DropdownDirection", "left");
            builder.AddAttribute(19, "ChildContent", (RenderFragment)(itemsBuilder => BuildRowMenuItems(itemsBuilder, role)));
            builder.CloseComponent();
        }

        private void BuildRowMenuItems(RenderTreeBuilder builder, RoleModel role)
        {
            // && binds tighter than ||, so this reads (can manage and not system) or can manage
            // system roles. Example: an Administrator on a system role gives true && false ||
            // false = false, so only "Assign Users" appears; a GodMode user gets edit and delete
            // on every role.
            if (_canManageRoles && !role.IsSystem || _canManageSystemRoles)
            {
                builder.OpenComponent<DropdownItem>(20);
                builder.AddAttribute(21, "Icon", "edit");
                builder.AddAttribute(22, "OnClick", EventCallback.Factory.Create(this, () => OnEditRole(role)));
                builder.AddAttribute(23, "IconColour", "warning");
                builder.AddAttribute(24, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(25, T["GridEdit|Edit"].Value)));
                builder.CloseComponent();
                builder.AddMarkupContent(26, "\r\n                        ");
                builder.OpenComponent<DropdownItem>(27);
                builder.AddAttribute(28, "Icon", "trash-alt");
                builder.AddAttribute(29, "OnClick", EventCallback.Factory.Create(this, () => OnDeleteRole(role)));
                builder.AddAttribute(30, "IconColour", "danger");
                builder.AddAttribute(31, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(32, T["GridDelete|Delete"].Value)));
                builder.CloseComponent();
                // Returning here keeps the "Assign Users" item out of the menu whenever edit and
                // delete are shown.
                return;
            }

            // Fallback for users without edit rights on this role, such as User Manager, which
            // passes the class's Authorize roles but is not counted in _canManageRoles. It still
            // opens the same RoleModal through OnEditRole.
            builder.OpenComponent<DropdownItem>(33);
            builder.AddAttribute(34, "Icon", "edit");
            builder.AddAttribute(35, "OnClick", EventCallback.Factory.Create(this, () => OnEditRole(role)));
            builder.AddAttribute(36, "IconColour", "success");
            builder.AddAttribute(37, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(38, T["GridAssignUsers|Assign Users"].Value)));
            builder.CloseComponent();
        }

        // Builds the filter bar as one ul: a search box, one toggle button per SystemRoleFlag
        // value, and, for role managers, the Add Role buttons pushed right by ml-auto.
        private void BuildFilter(RenderTreeBuilder builder, FilterContext<RoleModel> f)
        {
            builder.OpenElement(56, "ul");
            builder.AddAttribute(57, "class", "navbar-nav w-100");
            builder.AddAttribute(58, "style", "flex-direction: row;");
            builder.OpenElement(59, "li");
            builder.AddAttribute(60, "class", "nav-item m-1 ml-3 w-auto");
            builder.OpenElement(61, "div");
            builder.AddAttribute(62, "class", "form-check form-check-inline form-check-light mb-0 form-group-feedback form-group-feedback-left ");
            builder.OpenElement(63, "input");
            builder.AddAttribute(64, "type", "search");
            builder.AddAttribute(65, "class", "form-control wmin-xl-200");
            builder.AddAttribute(66, "placeholder", T["Global_SearchFilterLabel|Type to filter..."].Value);
            // Two-way binding on the filter entry keyed "NameContains,DescriptionContains": the
            // value is read from it, each input event writes back to it, and
            // SetUpdatesAttributeName tells the renderer the DOM value changes with that event.
            // The key string must match in all three places.
            builder.AddAttribute(67, "value", BindConverter.FormatValue(f["NameContains,DescriptionContains"].Filter));
            builder.AddAttribute<ChangeEventArgs>(68, "oninput", EventCallback.Factory.CreateBinder(this, value => f["NameContains,DescriptionContains"].Filter = value, f["NameContains,DescriptionContains"].Filter));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.AddMarkupContent(69, "\r\n                    ");
            builder.AddMarkupContent(70, "<div class=\"form-control-feedback\"><i class=\"far fa-search text-muted font-size-base\"></i></div>");
            builder.CloseElement();
            builder.CloseElement();

            // One button per enum value. The loop reuses sequence numbers 71 to 78 on each pass,
            // which Blazor allows inside a loop.
            foreach (var filter in Enum.GetValues(typeof(SystemRoleFlag)).Cast<SystemRoleFlag>().ToList())
            {
                builder.OpenElement(71, "div");
                builder.AddAttribute(72, "class", "nav-item m-1");
                builder.OpenComponent<FilterButton>(73);
                builder.AddAttribute(74, "Colour", GetHtmlColor<SystemRoleFlag>(filter));
                // A button shows as active while the SystemRoleFilter toggle holds that flag's
                // name, and the same name string is what OnClickSystemRoleFilter toggles.
                builder.AddAttribute(75, "CustomClass", f["SystemRoleFilter"].HasToggleFilter(filter.ToString()) ? "active" : "");
                builder.AddAttribute(76, "OnClick", EventCallback.Factory.Create(this, () => OnClickSystemRoleFilter(filter)));
                // The label key is built from the flag's description, for example "SystemRole" +
                // description + "|" + description.
                builder.AddAttribute(77, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(78, T["SystemRole" + filter.ToDescription() + "|" + filter.ToDescription()].Value)));
                builder.CloseComponent();
                builder.CloseElement();
            }

            // Two Add Role buttons with the same handler: the text button is shown from the md
            // breakpoint up and the icon-only one below it, through Bootstrap display classes.
            if (_canManageRoles)
            {
                builder.OpenElement(79, "li");
                builder.AddAttribute(80, "class", "navbar-nav m-1 w-auto ml-auto");
                builder.OpenElement(81, "button");
                builder.AddAttribute(82, "type", "button");
                builder.AddAttribute(83, "class", "btn btn-primary d-none d-md-inline");
                builder.AddAttribute(84, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCreateRole));
                builder.AddMarkupContent(85, "<i class=\"far fa-plus mr-2\"></i>");
                builder.AddContent(86, T["AddRoleButton|Add Role"].Value);
                builder.CloseElement();
                builder.AddMarkupContent(87, "\r\n                    ");
                builder.OpenElement(88, "button");
                builder.AddAttribute(89, "type", "button");
                builder.AddAttribute(90, "class", "btn btn-primary d-inline d-md-none");
                builder.AddAttribute(91, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCreateRole));
                builder.AddMarkupContent(92, "<i class=\"far fa-plus\"></i>");
                builder.CloseElement();
                builder.CloseElement();
            }

            // Closes the ul opened at the start of this method.
            builder.CloseElement();
        }

        private void BuildNoRows(RenderTreeBuilder builder)
        {
            // The empty-grid message is a td made full width with col-12.
            builder.OpenElement(95, "td");
            builder.AddAttribute(96, "class", "d-inline-block col-12");
            builder.AddContent(97, T["Global_NoDataFoundMessage|No Data Found"].Value);
            builder.CloseElement();
        }

        // Card-view counterpart of a grid row: the whole card opens OnEditRole, a flag icon shows
        // IsSystem, and an edit and delete dropdown appears under the same permission rule as the
        // row menu.
        private void BuildCard(RenderTreeBuilder builder, RoleModel role)
        {
            builder.OpenElement(99, "div");
            builder.AddAttribute(100, "class", "col-sm-12 col-md-6 col-xl-4");
            builder.OpenElement(101, "div");
            builder.AddAttribute(102, "class", "card card-body cursor-pointer");
            builder.AddAttribute(103, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnEditRole(role)));
            builder.OpenElement(104, "div");
            builder.AddAttribute(105, "class", "d-flex row");
            builder.OpenElement(106, "div");
            builder.AddAttribute(107, "class", "col-9");
            builder.OpenElement(108, "h6");
            builder.AddAttribute(109, "class", "text-truncate");
            builder.AddAttribute(110, "title", role.Name);
            builder.AddContent(111, role.Name);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(112, "\r\n                    ");
            builder.OpenElement(113, "div");
            builder.AddAttribute(114, "class", "col-3 row align-items-center ml-auto justify-content-end");
            builder.AddAttribute(115, "style", "text-align: end;");
            builder.OpenElement(116, "i");
            // Example: a system role gets class "fas fa-flag text-success mr-1", any other role
            // "fas fa-flag text-muted mr-1".
            builder.AddAttribute(117, "class", "fas fa-flag text-" + (role.IsSystem ? "success" : "muted") + " mr-1");
            builder.AddAttribute(118, "title", role.IsSystem);
            builder.CloseElement();

            // Same permission test as the row menu. When it fails, the card has no dropdown and no
            // assign item, so clicking the card is the only way in.
            if (_canManageRoles && !role.IsSystem || _canManageSystemRoles)
            {
                builder.OpenComponent<DropdownMenu>(119);
                builder.AddAttribute(120, "Icon", "bars");
                builder.AddAttribute(121, "DropdownDirection", "left");
                builder.AddAttribute(122, "ChildContent", (RenderFragment)(itemsBuilder =>
                {
                    itemsBuilder.OpenComponent<DropdownItem>(123);
                    itemsBuilder.AddAttribute(124, "Icon", "edit");
                    itemsBuilder.AddAttribute(125, "OnClick", EventCallback.Factory.Create(this, () => OnEditRole(role)));
                    itemsBuilder.AddAttribute(126, "IconColour", "warning");
                    itemsBuilder.AddAttribute(127, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(128, T["DropdownCardEdit|Edit"].Value)));
                    itemsBuilder.CloseComponent();
                    itemsBuilder.AddMarkupContent(129, "\r\n                                ");
                    itemsBuilder.OpenComponent<DropdownItem>(130);
                    itemsBuilder.AddAttribute(131, "Icon", "trash-alt");
                    itemsBuilder.AddAttribute(132, "OnClick", EventCallback.Factory.Create(this, () => OnDeleteRole(role)));
                    itemsBuilder.AddAttribute(133, "IconColour", "danger");
                    itemsBuilder.AddAttribute(134, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(135, T["DropdownCardDelete|Delete"].Value)));
                    itemsBuilder.CloseComponent();
                }));
                builder.CloseComponent();
            }

            // These two closes end the col-3 div and then the d-flex row div, before the divider
            // and description are added inside the card body.
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(136, "\r\n                <hr class=\"mt-1 mb-1\">\r\n                ");
            builder.OpenElement(137, "span");
            builder.AddAttribute(138, "class", "text-muted text-truncate");
            builder.AddAttribute(139, "title", role.Description);
            builder.AddContent(140, "Description: ");
            builder.AddContent(141, role.Description);
            builder.CloseElement();
            // Closes the card body and then the outer column div.
            builder.CloseElement();
            builder.CloseElement();
        }

        // Runs on every parameter update, so the permission flags are recomputed each time before
        // the grid fragments render with them.
        protected override async Task OnParametersSetAsync()
        {
            _authenticationState = await AuthenticationStateProvider.GetAuthenticationStateAsync();

            // With no authentication state the method returns before setting the flags, calling
            // the base method or adjusting the host modal, so both flags keep their previous
            // values (false at first).
            if (_authenticationState == null)
                return;

            _canManageRoles = _authenticationState.User.IsInRole("Role Manager")
                                  || _authenticationState.User.IsInRole("Administrator")
                                  || _authenticationState.User.IsInRole("GodMode")
                                  || _authenticationState.User.IsInRole("KingMode");

            _canManageSystemRoles = _authenticationState.User.IsInRole("GodMode");

            await base.OnParametersSetAsync();

            // When hosted in an AdministrationModal, its save button is hidden, since this list
            // saves nothing itself, and its close button gets a localized title.
            if (AdministrationModal != null)
            {
                AdministrationModal.ToggleSave(false);
                AdministrationModal.SetCloseTitle(T["Close|Close"]);
            }
        }

        // Used by row clicks, card clicks, the menu Edit items and "Assign Users". Only the role's
        // Id is passed to RoleModal, and the grid reloads only when the dialog was not cancelled.
        private async Task OnEditRole(RoleModel role)
        {
            _selectedRole = role;
            var result = await base.ShowModal<RoleModal>(new { _selectedRole.Id });
            if (!result.Cancelled)
            {
                await _queryGrid.Refresh();
            }
        }

        // Opens RoleModal with no Id for a new role and reloads the grid unless the dialog was
        // cancelled.
        private async Task OnCreateRole()
        {
            var result = await base.ShowModal<RoleModal>();
            if (!result.Cancelled)
            {
                await _queryGrid.Refresh();
            }
        }

        // Deletion needs an explicit confirmation; the request is sent only after the dialog
        // closes with Data equal to true.
        private async Task OnDeleteRole(RoleModel role)
        {
            var result = await Modal.Show<ConfirmModal>("Confirm Cancellation", new
                {
                    Title = T["DeleteRoleWarning|Are you sure you want to do this?"].Value,
                    Message = T["DeleteRoleWarningMessage|This will be permanently deleted and cannot be recovered"].Value,
                    UseStandardModal = true
                })
                .Result;
            // Cancelled is checked first, so the bool cast on Data runs only after a non-cancelled
            // close, and confirming requires the dialog to return a boolean true.
            if (result.Cancelled || (bool)result.Data != true)
                return;

            // The refresh runs after the awaited post finishes, so the grid reloads once the
            // request has completed.
            await Client.PostAsync(new DeleteRole { RoleId = role.Id });
            await _queryGrid.Refresh();
        }

        // Clicking False while True is active, or True while False is active, toggles the active
        // opposite flag before toggling the clicked one. Clicking a flag that is already active
        // only toggles that flag.
        private async Task OnClickSystemRoleFilter(SystemRoleFlag filter)
        {
            if (filter == SystemRoleFlag.False && _queryGrid.FilterContext["SystemRoleFilter"].HasToggleFilter(SystemRoleFlag.True.ToString()))
            {
                await _queryGrid.FilterContext["SystemRoleFilter"].ToggleFilter(SystemRoleFlag.True.ToString(), true);
            }
            else if (filter == SystemRoleFlag.True && _queryGrid.FilterContext["SystemRoleFilter"].HasToggleFilter(SystemRoleFlag.False.ToString()))
            {
                await _queryGrid.FilterContext["SystemRoleFilter"].ToggleFilter(SystemRoleFlag.False.ToString(), true);
            }

            // Always runs, whether or not the opposite flag was toggled first.
            await _queryGrid.FilterContext["SystemRoleFilter"].ToggleFilter(filter.ToString(), true);
        }
    }
}
