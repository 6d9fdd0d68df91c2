/*
 * Shows an administration modal that lists custom icons in a paged, filterable grid, with edit and
 * delete actions for each icon and an add button. BuildRenderTree sets up a block, an error
 * summary and a QueryGrid fed by the GetCustomIcons query. The grid calls back into the column,
 * filter, card, no-rows and menu fragments defined here. Editing and creating open a
 * CustomIconModal and then reload the grid through the captured queryGrid reference. Deleting asks
 * for confirmation, posts DeleteCustomIcon, shows service errors in the captured error summary and
 * reloads the grid.
 */
using FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Shared.Components.Administration;
using Velvobex.Portal.Blazor.Shared.Components.Grids;
using Velvobex.Portal.Blazor.Shared.Components.Grids.Columns;
using Velvobex.Portal.Blazor.Shared.Components.Menus;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Command;
using Velvobex.Portal.Blazor.Shared.Components.Modals;
using Velvobex.Portal.Blazor.Shared.Extensions;
using Velvobex.Portal.Blazor.Shared.Services;
using Velvobex.Portal.ServiceModel.Domain.Icon.Commands;
using Velvobex.Portal.ServiceModel.Domain.Icon.Models;
using Velvobex.Portal.ServiceModel.Domain.Icon.Queries;
using Velvobex.Portal.ServiceModel.Attributes;
using Microsoft.AspNetCore.Components.Authorization;
using System.Linq.Expressions;

namespace Velvobex.Portal.Blazor.Modals.Administration.CustomIcon
{
    [AdministrationModal("Icon Register", "Content", "icons", ModalSize.Large, true, new[] { "GodMode", "Administrator", "Data Administrator" }, true, false, HasSaveButton = false)]
    [StringLocalizerKey("Icons")]
    [ModelsModal(typeof(CustomIconModel), "/Settings/Icons")]
    public class CustomIconsModal : AdministrationComponent
    {
        // A single filter entry, keyed by both names joined with a comma, holds the search box
        // text. RenderFilter reads and writes it under this exact string, so every use must keep
        // the same key.
        private const string SearchFilterKey = "NameContains,CodeContains";

        [Inject] private AuthenticationStateProvider  AuthenticationStateProvider { get; set; }
        // Keys passed to this localizer are written as a resource key and a default text separated
        // by a pipe.
        [Inject] private IStringLocalizer<CustomIconsModal> T { get; set; }
        
        private WebServiceValidator webServiceValidator;
        private ErrorSummary _errorSummary;
        // Starts as an unrendered instance so the field isn't null before the first render. The
        // reference capture on the grid later swaps in the rendered one, and the handlers refresh
        // through that.
        private QueryGrid<CustomIconModel> queryGrid = new QueryGrid<CustomIconModel>();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers in this method run 0 to 17 and must stay unique and constant so
            // Blazor can diff renders. The Block is captured into the inherited Block property and
            // starts hidden.
            builder.OpenComponent<Block>(0);
            builder.AddAttribute(1, "ShowOnLoad", false);
            builder.AddComponentReferenceCapture(2, value => Block = (Block)value);
            builder.CloseComponent();

            builder.OpenComponent<ErrorSummary>(3);
            builder.AddComponentReferenceCapture(4, value => _errorSummary = (ErrorSummary)value);
            builder.CloseComponent();

            builder.OpenComponent<QueryGrid<CustomIconModel>>(5);
            // The grid runs the GetCustomIcons query type itself, sorted by Name, 25 rows to a
            // page, starting in grid view.
            builder.AddAttribute(6, "Query", typeof(GetCustomIcons));
            builder.AddAttribute(7, "DefaultSort", "Name");
            builder.AddAttribute(8, "PageSize", 25);
            builder.AddAttribute(9, "DefaultPageSize", 25);
            builder.AddAttribute(10, "DefaultGridView", true);
            // A row's default action opens the same edit flow as the Edit menu item.
            builder.AddAttribute(11, "DefaultAction", EventCallback.Factory.Create<CustomIconModel>(this, OnEditIcon));
            builder.AddAttribute(12, "Columns", (RenderFragment)RenderColumns);
            builder.AddAttribute(13, "Filter", (RenderFragment<FilterContext<CustomIconModel>>)RenderFilter);
            // An empty fragment, so cards get no header.
            builder.AddAttribute(14, "CardHeader", (RenderFragment<HeaderContext<CustomIconModel>>)(context => headerBuilder => { }));
            builder.AddAttribute(15, "NoRows", (RenderFragment)RenderNoRows);
            builder.AddAttribute(16, "Card", (RenderFragment<CustomIconModel>)RenderCard);
            builder.AddComponentReferenceCapture(17, value => queryGrid = (QueryGrid<CustomIconModel>)value);
            builder.CloseComponent();
        }

        private void RenderColumns(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MenuColumn<CustomIconModel>>(0);
            builder.AddAttribute(1, "Name", T["Global_ButtonEdit|Edit"].Value);
            builder.AddAttribute(2, "Size", 1);
            builder.AddAttribute(3, "Menu", (RenderFragment<CustomIconModel>)RenderIconMenu);
            builder.CloseComponent();

            builder.OpenComponent<CustomColumn<CustomIconModel, string>>(4);
            // The column is bound to Picture through this expression, but the Custom fragment
            // renders the image in place of the property text.
            builder.AddAttribute(5, "Property", (Expression<Func<CustomIconModel, string>>)(t => t.Picture));
            builder.AddAttribute(6, "Size", 3);
            builder.AddAttribute(7, "Custom", (RenderFragment<CustomIconModel>)RenderPicture);
            builder.CloseComponent();

            builder.OpenComponent<PropertyColumn<CustomIconModel, string>>(8);
            builder.AddAttribute(9, "Property", (Expression<Func<CustomIconModel, string>>)(t => t.Code));
            builder.AddAttribute(10, "Size", 8);
            builder.CloseComponent();

            builder.OpenComponent<PropertyColumn<CustomIconModel, string>>(11);
            builder.AddAttribute(12, "Property", (Expression<Func<CustomIconModel, string>>)(t => t.Name));
            builder.AddAttribute(13, "Size", 8);
            builder.CloseComponent();
        }

        private RenderFragment RenderPicture(CustomIconModel iconModel) => builder =>
        {
            // Asks the service client for the GET URL of the picture request for this icon id.
            var url = Client.GetUrl(new GetCustomIconPicture { Id = iconModel.Id });

            builder.OpenElement(0, "img");
            // Appends the model object's hash code as an h query value, for example url +
            // "?h=12345". When the hash changes, the URL changes, so the browser fetches the image
            // again instead of showing a cached copy.
            builder.AddAttribute(1, "src", url + "?h=" + iconModel.GetHashCode());
            builder.AddAttribute(2, "width", "45");
            builder.AddAttribute(3, "height", "45");
            builder.CloseElement();
        };

        // Used by both the menu column and the card view. Each lambda captures its own icon, so
        // the menu items act on that row only.
        private RenderFragment RenderIconMenu(CustomIconModel icon) => builder =>
        {
            builder.OpenComponent<DropdownMenu>(0);
            builder.AddAttribute(1, "Icon", "bars");
            builder.AddAttribute(2, "DropdownDirection", "left");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(menuBuilder =>
            {
                menuBuilder.OpenComponent<DropdownItem>(0);
                menuBuilder.AddAttribute(1, "Icon", "edit");
                menuBuilder.AddAttribute(2, "IconColour", "warning");
                menuBuilder.AddAttribute(3, "OnClick", EventCallback.Factory.Create(this, () => OnEditIcon(icon)));
                menuBuilder.AddAttribute(4, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(0, T["GridEdit|Edit"].Value)));
                menuBuilder.CloseComponent();

                menuBuilder.OpenComponent<DropdownItem>(5);
                menuBuilder.AddAttribute(6, "Icon", "trash-alt");
                menuBuilder.AddAttribute(7, "IconColour", "danger");
                // OnDeleteIcon returns a Task, which the EventCallback awaits before the component
                // re-renders.
                menuBuilder.AddAttribute(8, "OnClick", EventCallback.Factory.Create(this, () => OnDeleteIcon(icon)));
                menuBuilder.AddAttribute(9, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(0, T["GridDelete|Delete"].Value)));
                menuBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        };

        // Builds the toolbar above the grid: the search input on the left and the add buttons
        // pushed to the right.
        private RenderFragment RenderFilter(FilterContext<CustomIconModel> f) => builder =>
        {
            builder.OpenElement(0, "ul");
            builder.AddAttribute(1, "class", "navbar-nav w-100");
            builder.AddAttribute(2, "style", "flex-direction: row;");

            builder.OpenElement(3, "li");
            builder.AddAttribute(4, "class", "nav-item m-1 ml-3 w-auto");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "form-check form-check-inline form-check-light mb-0 form-group-feedback form-group-feedback-left ");
            builder.OpenElement(7, "input");
            builder.AddAttribute(8, "type", "search");
            builder.AddAttribute(9, "class", "form-control wmin-xl-200");
            builder.AddAttribute(10, "placeholder", T["Global_SearchFilterLabel|Type to filter..."].Value);
            // Two-way binding on oninput. The value is formatted from the stored filter, the
            // binder writes every keystroke back into the filter entry, and
            // SetUpdatesAttributeName tells the renderer that the event updates value, so the
            // element and the field stay in step. This matches @bind with @bind:event set to
            // oninput.
            builder.AddAttribute(11, "value", BindConverter.FormatValue(f[SearchFilterKey].Filter));
            builder.AddAttribute(12, "oninput", EventCallback.Factory.CreateBinder(this, (string value) => f[SearchFilterKey].Filter = value, f[SearchFilterKey].Filter));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.AddMarkupContent(13, "<div class=\"form-control-feedback\"><i class=\"far fa-search text-muted font-size-base\"></i></div>");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(14, "li");
            builder.AddAttribute(15, "class", "navbar-nav m-1 w-auto ml-auto");
            // Two add buttons swap by Bootstrap breakpoint. The one with a text label shows from
            // md up, and the icon-only one shows below md. Both call OnCreateIcon.
            builder.OpenElement(16, "button");
            builder.AddAttribute(17, "type", "button");
            builder.AddAttribute(18, "class", "btn btn-primary d-none d-md-inline");
            builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCreateIcon));
            builder.AddMarkupContent(20, "<i class=\"far fa-plus mr-2\"></i>");
            builder.AddContent(21, T["AddIconButton|Add Icon"].Value);
            builder.CloseElement();
            builder.OpenElement(22, "button");
            builder.AddAttribute(23, "type", "button");
            builder.AddAttribute(24, "class", "btn btn-primary d-inline d-md-none");
            builder.AddAttribute(25, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCreateIcon));
            builder.AddMarkupContent(26, "<i class=\"far fa-plus\"></i>");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        };

        private void RenderNoRows(RenderTreeBuilder builder)
        {
            // Emits a table cell spanning the full width to carry the no-data message.
            builder.OpenElement(0, "td");
            builder.AddAttribute(1, "class", "d-inline-block col-12");
            builder.AddContent(2, T["Global_NoDataFoundMessage|No Data Found"].Value);
            builder.CloseElement();
        }

        // Card layout for grid view. The code sits at the top, truncated with the full text in a
        // title tooltip, next to the same dropdown menu as the list. The name sits below a rule.
        private RenderFragment RenderCard(CustomIconModel icon) => builder =>
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-sm-12 col-md-6 col-xl-4");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "card card-body cursor-pointer");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "d-flex row");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "col-10");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "text-truncate");
            builder.AddAttribute(10, "title", icon.Code);
            builder.AddContent(11, icon.Code);
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "col-2");
            builder.AddAttribute(14, "style", "text-align: end;");
            // Reuses the menu fragment, so the card and the list column offer the same actions.
            builder.AddContent(15, RenderIconMenu(icon));
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(16, "<hr class=\"mt-1 mb-1\">");
            builder.OpenElement(17, "span");
            builder.AddAttribute(18, "class", "text-muted text-truncate");
            builder.AddAttribute(19, "title", icon.Name);
            builder.AddContent(20, icon.Name);
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        };

        // Waits for the edit modal to close before reloading, so the grid reflects any save made
        // inside it. StateHasChanged then re-renders this component with the new data.
        private async void OnEditIcon(CustomIconModel icon)
        {
            // The anonymous object's properties are passed to the modal as parameters. IsCreate
            // false tells it to load the existing icon by IconId.
            await ShowModal<CustomIconModal>(new {IconId = icon.Id, IsCreate = false});
            await queryGrid.Refresh();
            StateHasChanged();
        }


        private async Task OnDeleteIcon(CustomIconModel model)
        {
            // Awaiting Result waits until the dialog is closed, not just opened.
            var confirmDelete = await Modal.Show<ConfirmModal>("Confirm Cancellation", new
            {
                Title = T["DeleteCustomIconWarning|Are you sure you want to do this?"].Value,
                Message = T["DeleteCustomIconWarningMessage|This will be permanently deleted and cannot be recovered"].Value,
                UseStandardModal = true
            }).Result;

            // Only Yes (Data true) deletes; No or closing the dialog gives no data.
            if (confirmDelete.Data is true)
            {
                // Clears errors from any earlier attempt so the summary shows only this delete's
                // outcome.
                _errorSummary.ClearErrors();
                try
                {
                    // The response isn't used. Success is judged only by the absence of a
                    // WebServiceException.
                    var response = await Client.PostAsync<DeleteCustomIcon>(new DeleteCustomIcon()
                    {
                        IconId = model.Id
                    });
                }
                catch (ServiceStack.WebServiceException exception)
                {
                    // Only ServiceStack web service exceptions are caught and shown. Any other
                    // exception leaves the method before the grid refresh.
                    _errorSummary.DisplayErrors(exception);
                }

                // Runs after a successful delete and after a caught failure, so the grid always
                // shows the server's current list.
                await queryGrid.Refresh();
            }
        }
        
        // Reloads the grid once the create modal closes, so a newly added icon appears in the
        // list.
        private async void OnCreateIcon()
        {
            // IsCreate true makes the modal work as a new-icon form instead of loading an existing
            // one.
            await ShowModal<CustomIconModal>(new { IconId = Guid.Empty.ToString(), IsCreate = true});
            await queryGrid.Refresh();
        }
    }

}
