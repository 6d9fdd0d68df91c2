/*
 * Finds every type in Assemblies that is assignable to AdministrationComponent and carries an
 * AdministrationModalAttribute, groups them by Category, and renders each group as a titled list
 * of buttons across three columns. OnInitializedAsync fills categories once. BuildRenderTree only
 * reads categories, filtering entries by UserHasPermission and Hide on each render. A click goes
 * to OnModalClick, which checks permission again and then either shows an alert or passes the
 * component type to ShowModelPage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Velvobex.Portal.Blazor.Shared.Components.Administration;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Command;
using Velvobex.Portal.Blazor.Shared.Components.Notification.Interfaces;
using Velvobex.Portal.Blazor.Shared.Components.TourGuide.Interfaces;
using Velvobex.Portal.Blazor.Shared.Extensions;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain.Security.Models;
using ServiceStack.Text;

namespace Velvobex.Portal.Blazor.Pages.Administration;

[Authorize]
[Route("/Administration")]
[StringLocalizerKey("Administration")]
public class Administration : VelvobexPageBase
{
    [Inject] private ITourGuideService TourGuideService { get; set; }
    [Inject] private IStringLocalizer<Administration> T { get; set; }

    /// <summary>
    /// Maps a category name to its attribute/component-type pairs, with the attribute instance as
    /// the inner key, so Dictionary.Add throws if an equal attribute is added twice to one
    /// category.
    /// </summary>
    private readonly Dictionary<string, Dictionary<AdministrationModalAttribute, Type>> categories = new();

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "content");

        __builder.OpenElement(2, "div");
        __builder.AddAttribute(3, "class", "card");

        __builder.OpenElement(4, "div");
        __builder.AddAttribute(5, "class", "card-body");

        __builder.OpenElement(6, "div");
        __builder.AddAttribute(7, "class", "row");
        // Until AuthenticationState is available the row stays empty, because the permission
        // checks below read the current user.
        if (categories is not null && AuthenticationState is not null)
        {
            // Holds categories already placed in an earlier column, so each category appears at
            // most once.
            var renderedCategories = new List<KeyValuePair<string, Dictionary<AdministrationModalAttribute, Type>>>();
            // Three col-md-4 columns fill the 12-unit row, and categories that have not fitted by
            // the third column are not rendered.
            for (int x = 0; x < 3; x++)
            {
                int renderedIcons = 0;
                __builder.OpenElement(8, "div");
                __builder.AddAttribute(9, "class", "col-md-4");

                // Keeps categories with at least one entry the user may see, largest first by
                // total count with hidden entries included. OrderByDescending buffers the filtered
                // sequence on first use, so categories added to renderedCategories inside this
                // loop are excluded only from the next column.
                foreach (var categoryKvp in categories
                             .Where(kvp => kvp.Value.Any(a =>
                                 UserHasPermission(a.Key.RequireAuthentication, a.Key.Roles) && !a.Key.Hide &&
                                 !renderedCategories.Contains(kvp)))
                             .OrderByDescending(c => c.Value.Count))
                {
                    // Caps a column at 16 using the category's full count, while renderedIcons
                    // grows only per visible button. Example: 10 buttons so far plus a category of
                    // 7 gives 17, so the loop stops and that category is tried in the next column;
                    // smaller categories after it are not tried in this one.
                    if (renderedIcons + categoryKvp.Value.Count > 16)
                    {
                        break;
                    }

                    __builder.OpenElement(10, "div");
                    __builder.AddAttribute(11, "class", "mb-3");

                    __builder.OpenElement(12, "h6");
                    __builder.AddAttribute(13, "class", "font-weight-semibold mt-2");
                    __builder.AddMarkupContent(14, "<i class=\"icon-folder6 mr-2\"></i> ");
                    __builder.AddContent(15, T[$"AdminTitle{categoryKvp.Key}|{categoryKvp.Key}"]);
                    __builder.AddMarkupContent(16, " <span class=\"ml-1\"></span>");
                    __builder.CloseElement();

                    __builder.AddMarkupContent(17,
                        "\r\n\t\t\t\t\t\t\t\t\t<div class=\"dropdown-divider mb-2\"></div>");
                    foreach (var adminPage in categoryKvp.Value
                                 .Where(a => UserHasPermission(a.Key.RequireAuthentication, a.Key.Roles) &&
                                             !a.Key.Hide)
                                 .OrderBy(a => a.Key.Name))
                    {
                        __builder.OpenElement(18, "btn");
                        __builder.AddAttribute(19, "class", "btn btn-light col-12 text-left mb-1");
                        // The foreach variable is fresh on each iteration, so each button's
                        // callback opens its own modal.
                        __builder.AddAttribute(20, "onclick", EventCallback.Factory.Create(this,
                            () => OnModalClick(adminPage.Key, adminPage.Value)));
                        __builder.AddAttribute(21, "title", AdminLinkTitle(adminPage.Key));
                        __builder.OpenElement(22, "i");
                        __builder.AddAttribute(23, "class", $"fa fa-{adminPage.Key.Icon} mr-2");
                        __builder.CloseElement();
                        __builder.AddContent(24, " ");
                        __builder.AddContent(25, T[$"AdminTitle{adminPage.Key.Name}|{adminPage.Key.Name}"]);
                        __builder.CloseElement();

                        renderedIcons++;
                    }

                    __builder.CloseElement();
                    renderedCategories.Add(categoryKvp);
                }

                __builder.CloseElement();
            }
        }

        __builder.CloseElement();

        __builder.CloseElement();
        __builder.CloseElement();

        __builder.CloseElement();
    }

    /// <summary>
    /// Joins with commas the roles that FilterVisibleRoles keeps for the user's admin flags. If
    /// none remain it returns null and the button gets no tooltip; with roles A and B it returns
    /// the localized RolesRequired text followed by " A,B".
    /// </summary>
    private string AdminLinkTitle(AdministrationModalAttribute attribute)
    {
        var roles = string.Join(",", attribute.Roles.FilterVisibleRoles(
            AuthenticationState.User.IsVelvobexAdmin(),
            AuthenticationState.User.IsPartnerAdmin()));

        if (roles.Length == 0)
        {
            return null;
        }

        return
            $"{T["RolesRequired|Requires:"]} {roles}";
    }

    /// <summary>
    /// Scans every type in every assembly, keeping only types with the attribute. categories is
    /// never cleared, so this must run only once per instance.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        foreach (var modal in Assemblies.SelectMany(a => a.GetTypes())
                     .Where(t => typeof(AdministrationComponent).IsAssignableFrom(t)))
        {
            var attribute = modal.GetCustomAttributes<AdministrationModalAttribute>().FirstOrDefault();
            if (attribute is not null)
            {
                if (!categories.ContainsKey(attribute.Category))
                {
                    categories.Add(attribute.Category, new Dictionary<AdministrationModalAttribute, Type>());
                }

                categories[attribute.Category].Add(attribute, modal);
            }
        }
    }

    protected void OnModalClick(AdministrationModalAttribute attribute, Type modalType)
    {
        // Permission is checked again at click time rather than trusting the rendered list alone.
        if (!UserHasPermission(attribute.RequireAuthentication, attribute.Roles))
        {
            var roles = attribute.Roles.FilterVisibleRoles(
                AuthenticationState.User.IsVelvobexAdmin(),
                AuthenticationState.User.IsPartnerAdmin());
            // Names the missing roles when the user may see any of them; otherwise it shows a
            // generic denial, e.g. when every required role is filtered out for this user.
            if (roles.Any())
            {
                NotificationService.ShowNotification(NotificationType.Alert,
                    $"{T["RolesRequiredAlert|You need the following roles to access this:"]} {string.Join(",", roles)}",
                    2500);
            }
            else
            {
                NotificationService.ShowNotification(NotificationType.Alert,
                    T["RequireAuthenticationAlert|You do not have access to this functionality."], 2500);
            }

            return;
        }

        ShowModelPage(modalType);
    }
}
