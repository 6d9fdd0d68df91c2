/*
 * Renders an administration modal that lists customer translations in a query grid, where each
 * value can be overridden inline or reset. BuildRenderTree gives the grid its query type, four
 * columns, a filter bar and an empty-row message. It also captures the grid instance into
 * queryGrid, which the handlers use later to refresh or filter it. OnParametersSetAsync loads the
 * page names that feed the page filter dropdown. A non-blank edit posts a create-or-update
 * command. A blank edit or the reset button posts a delete and then refreshes the grid.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Velvobex.Portal.Blazor.Shared.Components.Administration;
using Velvobex.Portal.Blazor.Shared.Components.Buttons;
using Velvobex.Portal.Blazor.Shared.Components.Grids;
using Velvobex.Portal.Blazor.Shared.Components.Grids.Columns;
using Velvobex.Portal.Blazor.Shared.Components.Menus;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Command;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain.Translation.Commands;
using Velvobex.Portal.ServiceModel.Domain.Translation.Models;
using Velvobex.Portal.ServiceModel.Domain.Navigation.Queries;

namespace Velvobex.Portal.Blazor.Modals.Administration.Customer;

[ModelsModal(typeof(CustomerTranslationsModel),
    "/Settings/Translation")]
[AdministrationModal("Translations",
    "Customer",
    "globe",
    ModalSize.Large,
    true,
    new [] {"GodMode"},
    true,
    false,
    HasSaveButton = false)]
public class TranslationModal : AdministrationComponent
{
    // The grid's filter context is indexed by this whole string, so the single search box stores
    // its text under one entry that names three match criteria.
    private const string SearchFilterKey = "KeyContains,DefaultValueContains,ValueContains";
    // OnTranslationPageSelected indexes the filter context with the literal "PageIn", so that
    // literal and this constant must stay equal.
    private const string PageFilterKey = "PageIn";

    // Assigned by the reference capture at the end of BuildRenderTree, so it stays null until the
    // grid has rendered once; the handlers that call Refresh or FilterContext depend on that.
    private QueryGrid<CustomerTranslationsModel> queryGrid;
    // Null until OnParametersSetAsync finishes loading; while it is null, the filter bar renders
    // an empty list item instead of the page dropdown.
    private List<string> _translationpages;
    // Set by OnTranslationPageSelected and cleared whenever the grid resets its filters.
    private string _selectedTranslationKey;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The sequence numbers in this method must stay unique and constant so Blazor's diff can
        // match each frame across renders.
        builder.OpenComponent<QueryGrid<CustomerTranslationsModel>>(0);
        builder.AddAttribute(1, "Query", typeof(GetCustomerTranslations));
        builder.AddAttribute(2, "DefaultSort", "Key");
        builder.AddAttribute(3, "DefaultPageSize", 25);
        builder.AddAttribute(4, "PageSize", 25);
        builder.AddAttribute(5, "ResetFilters", EventCallback.Factory.Create<QueryGrid<CustomerTranslationsModel>>(this, () =>
        {
            _selectedTranslationKey = null;
        }));
        builder.AddAttribute(6, "Columns", new RenderFragment(columns =>
        {
            columns.OpenComponent<CustomColumn<CustomerTranslationsModel, bool>>(7);
            // Bound to HasCustomerTranslation, so this column only reports whether the customer
            // has an override; the Custom fragment replaces the cell content.
            columns.AddAttribute(8, "Property", (Expression<Func<CustomerTranslationsModel, bool>>)(t => t.HasCustomerTranslation));
            columns.AddAttribute(9, "Size", 3);
            columns.AddAttribute(10, "Title", "Reset Translation");
            columns.AddAttribute(11, "Custom", new RenderFragment<CustomerTranslationsModel>(translationModel => cell =>
            {
                // Only rows that hold a customer override get a live reset button; every other row
                // gets the same icon, disabled.
                if (translationModel.HasCustomerTranslation)
                {
                    cell.OpenElement(12, "button");
                    cell.AddAttribute(13, "type", "button");
                    cell.AddAttribute(14, "class", "btn alpha-primary btn-icon text-danger");
                    cell.AddAttribute(15, "data-toggle", "button");
                    // The click path goes through OnTranslationRemoved, which deletes the override
                    // and then reloads the grid so the row falls back to its default.
                    cell.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnTranslationRemoved(translationModel)));
                    cell.AddMarkupContent(17, "<i class=\"far fa-undo\"></i>");
                    cell.CloseElement();
                    return;
                }

                // Its sequence number differs from the numbers used in the other branch, so the
                // diff treats the two buttons as separate frames when a row switches state.
                cell.AddMarkupContent(18, "<button type=\"button\" class=\"btn alpha-primary btn-icon text-secondary\" disabled=\"true\" data-toggle=\"button\"><i class=\"far fa-undo\"></i></button>");
            }));
            columns.CloseComponent();

            columns.OpenComponent<PropertyColumn<CustomerTranslationsModel, string>>(20);
            columns.AddAttribute(21, "Property", (Expression<Func<CustomerTranslationsModel, string>>)(t => t.Page));
            columns.AddAttribute(22, "Size", 6);
            columns.AddAttribute(23, "Name", (string)T["PageFieldLabel|Page"]);
            columns.CloseComponent();

            columns.OpenComponent<PropertyColumn<CustomerTranslationsModel, string>>(25);
            columns.AddAttribute(26, "Property", (Expression<Func<CustomerTranslationsModel, string>>)(t => t.DisplayKey));
            columns.AddAttribute(27, "Size", 6);
            columns.AddAttribute(28, "Name", (string)T["KeyFieldLabel|Key"]);
            columns.CloseComponent();

            columns.OpenComponent<CustomColumn<CustomerTranslationsModel, string>>(30);
            columns.AddAttribute(31, "Property", (Expression<Func<CustomerTranslationsModel, string>>)(t => t.DisplayValue));
            columns.AddAttribute(32, "Size", 6);
            columns.AddAttribute(33, "Title", "Set Translation");
            columns.AddAttribute(34, "Name", (string)T["ValueFieldLabel|Value"]);
            columns.AddAttribute(35, "Custom", new RenderFragment<CustomerTranslationsModel>(translationModel => cell =>
            {
                // Each row gets its own EditForm with the row model, so edits in one row never
                // share an EditContext with another row.
                cell.OpenComponent<EditForm>(36);
                cell.AddAttribute(37, "Model", translationModel);
                cell.AddAttribute(38, "ChildContent", new RenderFragment<EditContext>(context => form =>
                {
                    form.OpenComponent<InputText>(39);
                    form.AddAttribute(40, "class", "form-control");
                    // Shows the override when it is non-blank and otherwise falls back to the
                    // default. For example, Value "" and DefaultValue "Save" displays "Save", and
                    // clearing the box then sends a blank value.
                    form.AddAttribute(41, "Value", !string.IsNullOrWhiteSpace(translationModel.Value) ? translationModel.Value : translationModel.DefaultValue);
                    form.AddAttribute(42, "ValueChanged", EventCallback.Factory.Create<string>(this, x => OnTranslationChange(translationModel, x)));
                    // InputText needs this expression to identify its field; it points at Value
                    // even when the box is displaying the default.
                    form.AddAttribute(43, "ValueExpression", (Expression<Func<string>>)(() => translationModel.Value));
                    form.CloseComponent();
                }));
                cell.CloseComponent();
            }));
            columns.CloseComponent();
        }));
        builder.AddAttribute(44, "Filter", new RenderFragment<FilterContext<CustomerTranslationsModel>>(f => filter =>
        {
            filter.OpenElement(45, "ul");
            filter.AddAttribute(46, "class", "navbar-nav");

            filter.OpenElement(47, "li");
            filter.AddAttribute(48, "class", "nav-item mr-2 mt-1");
            filter.OpenElement(49, "div");
            filter.AddAttribute(50, "class", "form-check form-check-inline form-check-light mb-0 form-group-feedback form-group-feedback-left ");
            filter.OpenElement(51, "input");
            filter.AddAttribute(52, "type", "search");
            filter.AddAttribute(53, "class", "form-control wmin-xl-200");
            filter.AddAttribute(54, "placeholder", "Type to filter...");
            // Echoes the current search text back into the box so the box and the filter stay in
            // step after re-renders.
            filter.AddAttribute(55, "value", BindConverter.FormatValue(f[SearchFilterKey].Filter));
            // Writes each keystroke into the search filter entry; SetUpdatesAttributeName tells
            // the renderer that this event updates the value attribute.
            filter.AddAttribute(56, "oninput", EventCallback.Factory.CreateBinder(this, value =>
            {
                f[SearchFilterKey].Filter = value;
            }, f[SearchFilterKey].Filter));
            filter.SetUpdatesAttributeName("value");
            filter.CloseElement();
            filter.AddMarkupContent(58, "<div class=\"form-control-feedback\"><i class=\"far fa-search text-muted font-size-base\"></i></div>");
            filter.CloseElement();
            filter.CloseElement();

            filter.OpenElement(60, "li");
            filter.AddAttribute(61, "class", "nav-item mt-1 w-auto");
            if (_translationpages != null)
            {
                filter.OpenComponent<FilterButtonDropdownMenu>(62);
                filter.AddAttribute(63, "Colour", "primary");
                filter.AddAttribute(64, "Title", (string)T["FilterButtonLabel|Page"]);
                filter.AddAttribute(65, "KeepOpen", true);
                // The dropdown button is marked active whenever any page filter is set.
                filter.AddAttribute(66, "Class", f[PageFilterKey].HasFilters() ? "active" : "");
                filter.AddAttribute(67, "ChildContent", new RenderFragment(menu =>
                {
                    menu.OpenComponent<FilterButtonDropdownItems<string>>(68);
                    menu.AddAttribute(69, "Items", (IEnumerable<string>)_translationpages);
                    menu.AddAttribute(70, "Item", new RenderFragment<string>(p => item =>
                    {
                        item.OpenComponent<FilterButton>(71);
                        item.AddAttribute(72, "Class", "mr-2 py-0 text-left");
                        item.AddAttribute(73, "Colour", "primary");
                        item.AddAttribute(74, "CustomClass", f[PageFilterKey].HasToggleFilter(p) ? "active" : "");
                        // Each page button toggles its own name in the page filter, so several
                        // pages can be selected at once from the dropdown.
                        item.AddAttribute(75, "OnClick", EventCallback.Factory.Create(this, () => f[PageFilterKey].ToggleFilter(p, true)));
                        item.AddAttribute(76, "ChildContent", new RenderFragment(content =>
                        {
                            // The label lookup uses the same key|text form as the other T calls.
                            // For example, page "Home" looks up "PageHome|Home".
                            content.AddContent(77, (string)T["Page" + p + "|" + p]);
                        }));
                        item.CloseComponent();
                    }));
                    menu.CloseComponent();
                }));
                filter.CloseComponent();
            }
            filter.CloseElement();

            filter.CloseElement();
        }));
        builder.AddAttribute(78, "NoRows", new RenderFragment(noRows =>
        {
            noRows.AddMarkupContent(79, "<td class=\"d-inline-block col-12\">No Data Found</td>");
        }));
        // Stores the rendered grid instance so the handlers can call Refresh and reach its
        // FilterContext.
        builder.AddComponentReferenceCapture(80, value =>
        {
            queryGrid = (QueryGrid<CustomerTranslationsModel>)value;
        });
        builder.CloseComponent();
    }

    protected override async Task OnParametersSetAsync()
    {
        // The base runs first; the page list is then fetched again on every parameter set, inside
        // the spinner together with the close title.
        await base.OnParametersSetAsync();
        await ExecuteWithSpinner(async () =>
        {
            _translationpages = await Client.GetAsync<List<string>>(new GetTranslationPages());
            AdministrationModal?.SetCloseTitle(T["Close|Close"]);
        });
    }

    private async void OnTranslationChange(CustomerTranslationsModel model, string newValue)
    {
        // A blank or whitespace-only edit is treated as a reset and deletes the override instead
        // of saving empty text.
        if (string.IsNullOrWhiteSpace(newValue))
        {
            OnTranslationRemoved(model);
            return;
        }
        
        // isNew is worked out before the Id is replaced. For an Id of "" or the empty-Guid string,
        // the command gets a freshly generated Id together with IsNew true.
        var isNew = string.IsNullOrWhiteSpace(model.Id) || model.Id == Guid.Empty.ToString();
        if (isNew)
        {
            model.Id = Guid.NewGuid().ToString();
        }

        // The value is written to the row model before the post, so the grid keeps showing the new
        // text without a refresh.
        model.Value = newValue;
        await ExecuteWithSpinner(async () =>
        {
            await Client.PostAsync(new CreateUpdateCustomerTranslationCommand
            {
                TranslationId = model.Id,
                Key = model.Key,
                Value = newValue,
                IsNew = isNew
            });
        });
        
    }
    
    private async void OnTranslationRemoved(CustomerTranslationsModel model)
    {
        // Deletes by the row's Id and then refreshes the grid, so HasCustomerTranslation and the
        // displayed value reload from the query.
        await ExecuteWithSpinner(async () =>
        {
            await Client.PostAsync(new DeleteCustomerTranslation()
            {
                TranslationId = model.Id
            });
        });
        
        await queryGrid.Refresh();
    }

    private async void OnTranslationPageSelected(string page)
    {
        _selectedTranslationKey = page;
        // Clears every existing page filter before toggling the chosen page, so exactly that one
        // page is left selected.
        await queryGrid.FilterContext["PageIn"].RemoveFilters(false);
        await queryGrid.FilterContext["PageIn"].ToggleFilter(page, true);
    }
}
