/*
 * Renders an administration modal that lists database tables in a paged QueryGrid fed by the
 * GetTables query, either as grid rows or as cards. Each row and each card carries switches bound
 * directly to the TableModel's flags. Clicking a switch calls OnToggleClick, which posts a
 * CreateUpdateCustomerTable command with that row's flag values as they stand when it runs.
 * References to the Block and to the grid are captured while rendering. When parameters are set,
 * the authentication state is loaded before base initialization, then the hosting modal's save
 * button is hidden and its close title is localized.
 */
namespace Velvobex.Portal.Blazor.Modals.Administration.Database;

using System.Linq.Expressions;
using Shared.Components.Administration;
using Shared.Components.Grids;
using Shared.Components.Grids.Columns;
using Shared.Components.Inputs;
using Shared.Components.Modal;
using Shared.Components.Modal.Command;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

using ServiceModel.Domain.Database.Models;
using ServiceModel.Domain.Database.Queries;
using ServiceModel.Domain.Database.Commands;
using ServiceModel.Attributes;

/// <summary>
/// Access requires the GodMode role, and the same role is also passed to AdministrationModal; the
/// named HasSaveButton and Size settings turn the save button off and ask for full size.
/// </summary>
[Authorize(Roles = "GodMode")]
[AdministrationModal("Tables", "Database", "table", ModalSize.ExtraLarge, true, new[] { "GodMode" }, true, false, HasSaveButton = false, Size = ModalSize.FullSize)]
[StringLocalizerKey("Tables")]
[ModelsModal(typeof(TableModel),"/Settings/Tables")]
public class TablesModal : AdministrationComponent
{
    // Indexes the FilterContext both when the search text is read and when it is written, so the
    // two uses must keep exactly this string; it names two fields, separated by a comma.
    private const string SearchFilterKey = "NameContains,DescriptionContains";

    [Inject] private AuthenticationStateProvider AuthenticationStateProvider { get; set; }
    [Inject] private IStringLocalizer<TablesModal> T { get; set; }
    
    private TableModel tableModel;
    // Starts as a fresh instance so the field is never null before the first render; the reference
    // captured at sequence 14 then replaces it with the grid actually rendered.
    QueryGrid<TableModel> queryGrid = new QueryGrid<TableModel>();

    // Sequence numbers are fixed literals so Blazor's diffing can match frames between renders;
    // they must stay constant and must not be computed in loops.
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Shared.Components.Block>(0);
        builder.AddAttribute(1, "ShowOnLoad", false);
        // Assigns the rendered Block to the inherited Block property; ShowOnLoad false keeps it
        // hidden on first display.
        builder.AddComponentReferenceCapture(2, value => Block = (Shared.Components.Block)value);
        builder.CloseComponent();

        builder.OpenComponent<QueryGrid<TableModel>>(3);
        // The grid gets the query type itself rather than an instance, and sorts by Name with 50
        // rows per page.
        builder.AddAttribute(4, "Query", typeof(GetTables));
        builder.AddAttribute(5, "DefaultSort", "Name");
        builder.AddAttribute(6, "PageSize", 50);
        builder.AddAttribute(7, "DefaultPageSize", 50);
        builder.AddAttribute(8, "DefaultGridView", true);
        builder.AddAttribute(9, "Columns", (RenderFragment)RenderColumns);
        // Adapts RenderFilter to the fragment shape the grid expects, so the grid's FilterContext
        // reaches the search box.
        builder.AddAttribute(10, "Filter", (RenderFragment<FilterContext<TableModel>>)(filter => filterBuilder => RenderFilter(filterBuilder, filter)));
        // The header fragment is deliberately empty, so card view shows no header content.
        builder.AddAttribute(11, "CardHeader", (RenderFragment<HeaderContext<TableModel>>)(context => headerBuilder => { }));
        builder.AddAttribute(12, "NoRows", (RenderFragment)RenderNoRows);
        builder.AddAttribute(13, "Card", (RenderFragment<TableModel>)(table => cardBuilder => RenderCard(cardBuilder, table)));
        builder.AddComponentReferenceCapture(14, value => queryGrid = (QueryGrid<TableModel>)value);
        builder.CloseComponent();
    }

    // Column widths are 4, 6 and 2 for name, description and auditing, then each of the four
    // switch columns is 3 wide.
    private void RenderColumns(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PropertyColumn<TableModel, string>>(0);
        builder.AddAttribute(1, "Property", (Expression<Func<TableModel, string>>)(item => item.Name));
        builder.AddAttribute(2, "Size", 4);
        builder.CloseComponent();

        builder.OpenComponent<PropertyColumn<TableModel, string>>(3);
        builder.AddAttribute(4, "Property", (Expression<Func<TableModel, string>>)(item => item.Description));
        builder.AddAttribute(5, "Size", 6);
        builder.CloseComponent();

        builder.OpenComponent<BoolIconColumn<TableModel>>(6);
        builder.AddAttribute(7, "Property", (Expression<Func<TableModel, bool>>)(item => item.Auditing));
        builder.AddAttribute(8, "Size", 2);
        builder.AddAttribute(9, "TrueIcon", "check");
        builder.AddAttribute(10, "FalseIcon", "times");
        builder.AddAttribute(11, "TrueColour", "success");
        builder.AddAttribute(12, "FalseColour", "danger");
        // Only the auditing column header is given an explicit localized name; the other columns
        // pass no Name.
        builder.AddAttribute(13, "Name", T["AuditingFieldLabel|Auditing"].Value);
        builder.CloseComponent();

        // Each switch column gets its own outer sequence (14 to 17) because the helper opens a
        // region, so numbering inside restarts at 0. Only the sharing switch passes a height, 20.
        RenderSwitchColumn(builder, 14, table => table.EnableSharing,
            table => switchBuilder => RenderSwitch(switchBuilder, 0, table, table.EnableSharing, value => table.EnableSharing = value, () => table.EnableSharing, 20));

        RenderSwitchColumn(builder, 15, table => table.EnableAuditOverride,
            table => switchBuilder => RenderSwitch(switchBuilder, 0, table, table.EnableAuditOverride, value => table.EnableAuditOverride = value, () => table.EnableAuditOverride));

        RenderSwitchColumn(builder, 16, table => table.EnableAuditGateway,
            table => switchBuilder => RenderSwitch(switchBuilder, 0, table, table.EnableAuditGateway, value => table.EnableAuditGateway = value, () => table.EnableAuditGateway));

        RenderSwitchColumn(builder, 17, table => table.EnableIntegration,
            table => switchBuilder => RenderSwitch(switchBuilder, 0, table, table.EnableIntegration, value => table.EnableIntegration = value, () => table.EnableIntegration));
    }

    // Wraps each cell's switch in an EditForm whose model is that row, so every row gets its own
    // form context around its input.
    private void RenderSwitchColumn(RenderTreeBuilder builder, int sequence, Expression<Func<TableModel, bool>> property, Func<TableModel, RenderFragment> renderSwitch)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<CustomColumn<TableModel, bool>>(0);
        builder.AddAttribute(1, "Property", property);
        builder.AddAttribute(2, "Size", 3);
        builder.AddAttribute(3, "Custom", (RenderFragment<TableModel>)(table => formBuilder =>
        {
            formBuilder.OpenComponent<EditForm>(0);
            formBuilder.AddAttribute(1, "Model", table);
            // The EditContext supplied by the form is ignored; the switch fragment is built from
            // the row alone.
            formBuilder.AddAttribute(2, "ChildContent", (RenderFragment<EditContext>)(context => renderSwitch(table)));
            formBuilder.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    // Sets up one InputSwitch with two paths: ValueChanged writes the new value back into the
    // model through setValue, and OnClick persists the whole row.
    private void RenderSwitch(RenderTreeBuilder builder, int sequence, TableModel table, bool value, Action<bool> setValue, Expression<Func<bool>> valueExpression, int? height = null)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<InputSwitch>(0);
        builder.AddAttribute(1, "OnColor", "success");
        builder.AddAttribute(2, "OffColor", "danger");
        builder.AddAttribute(3, "OnIcon", "fas fa-check");
        builder.AddAttribute(4, "OffIcon", "fas fa-times");
        builder.AddAttribute(5, "LabelWidth", 32);
        builder.AddAttribute(6, "HandleWidth", 32);
        // Height is only emitted when given; skipping sequence 7 is fine because the sequence
        // numbers stay static.
        if (height.HasValue)
        {
            builder.AddAttribute(7, "Height", height.Value);
        }
        // Persists the row on every click by posting its current flags through OnToggleClick.
        builder.AddAttribute(8, "OnClick", EventCallback.Factory.Create(this, new Func<Task>(() => OnToggleClick(table))));
        builder.AddAttribute(9, "Value", (object)value);
        builder.AddAttribute(10, "ValueChanged", EventCallback.Factory.Create<bool>(this, setValue));
        // Names the bound property for the input, as Blazor's two-way binding pattern expects next
        // to Value and ValueChanged.
        builder.AddAttribute(11, "ValueExpression", valueExpression);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    // Builds a search box bound two-way to the filter text stored under SearchFilterKey.
    private void RenderFilter(RenderTreeBuilder builder, FilterContext<TableModel> filter)
    {
        builder.OpenElement(0, "ul");
        builder.AddAttribute(1, "class", "navbar-nav");
        builder.OpenElement(2, "li");
        builder.AddAttribute(3, "class", "nav-item mr-3 mt-1");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "form-check form-check-inline form-check-light mb-0 form-group-feedback form-group-feedback-left ");
        builder.OpenElement(6, "input");
        builder.AddAttribute(7, "type", "search");
        builder.AddAttribute(8, "class", "form-control wmin-xl-200");
        builder.AddAttribute(9, "placeholder", T["Global_SearchFilterLabel|Type to filter..."].Value);
        builder.AddAttribute(10, "value", BindConverter.FormatValue(filter[SearchFilterKey].Filter));
        // Each keystroke (oninput) writes the typed text into the filter entry; the current value
        // is passed so the binder can format it.
        builder.AddAttribute(11, "oninput", EventCallback.Factory.CreateBinder(this, value => filter[SearchFilterKey].Filter = value, filter[SearchFilterKey].Filter));
        // Tells the renderer that this handler updates the value attribute, so diffing does not
        // reset what the user has typed.
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.AddMarkupContent(12, "<div class=\"form-control-feedback\"><i class=\"far fa-search text-muted font-size-base\"></i></div>");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    // Shown by the grid when the query returns no rows; the cell spans the full width through
    // col-12.
    private void RenderNoRows(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "td");
        builder.AddAttribute(1, "class", "d-inline-block col-12");
        builder.AddContent(2, T["GridNoDataFound|No Data Found"].Value);
        builder.CloseElement();
    }

    // Renders one table as a responsive card, one to three per row depending on screen width. For
    // example, with Auditing true the header line gets class text-success and the text Audit
    // Enabled; otherwise it gets text-danger and Audit Disabled.
    private void RenderCard(RenderTreeBuilder builder, TableModel table)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "col-sm-12 col-md-6 col-xl-4");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "card card-body");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "d-flex row");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "col-10");
        builder.OpenElement(8, "h6");
        builder.AddAttribute(9, "class", "text-truncate");
        // The title attribute repeats the name so the full text stays readable when text-truncate
        // cuts it off.
        builder.AddAttribute(10, "title", table.Name);
        builder.AddContent(11, table.Name);
        builder.CloseElement();
        builder.OpenElement(12, "strong");
        builder.AddAttribute(13, "class", "text-" + (table.Auditing ? "success" : "danger"));
        builder.AddContent(14, table.Auditing ? "Audit Enabled" : "Audit Disabled");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(15, "<hr class=\"mt-1 mb-1\">");

        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "text-muted text-truncate");
        builder.AddContent(18, "Description: ");
        builder.AddContent(19, table.Description);
        builder.CloseElement();

        builder.OpenComponent<EditForm>(20);
        // Unlike the grid cells, the card's form uses the component itself as its model, not the
        // row.
        builder.AddAttribute(21, "Model", this);
        builder.AddAttribute(22, "class", "mt-1");
        builder.AddAttribute(23, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
        {
            // Cards show three switches, with no height and no integration switch; the integration
            // flag is still sent by OnToggleClick.
            RenderCardSwitch(formBuilder, 0, table, table.EnableSharing, value => table.EnableSharing = value, () => table.EnableSharing, "Enable Sharing: ");
            RenderCardSwitch(formBuilder, 1, table, table.EnableAuditOverride, value => table.EnableAuditOverride = value, () => table.EnableAuditOverride, "Enable Audit: ");
            RenderCardSwitch(formBuilder, 2, table, table.EnableAuditGateway, value => table.EnableAuditGateway = value, () => table.EnableAuditGateway, "Enable Audit Gateway: ");
        }));
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();
    }

    // Places a switch and a muted text label side by side in one row; the region lets callers
    // number siblings 0, 1, 2.
    private void RenderCardSwitch(RenderTreeBuilder builder, int sequence, TableModel table, bool value, Action<bool> setValue, Expression<Func<bool>> valueExpression, string label)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "row d-flex");
        // The switch opens its own nested region at sequence 2, so its inner numbers do not clash
        // with this div's.
        RenderSwitch(builder, 2, table, value, setValue, valueExpression);
        builder.AddMarkupContent(3, "<span class=\"text-muted\">" + label + "</span>");
        builder.CloseElement();
        builder.CloseRegion();
    }
    
    // Loads authentication first; if the state is null, the method returns before
    // base.OnParametersSetAsync, so base initialization is skipped.
    protected override async Task OnParametersSetAsync()
    {
        AuthenticationState = await AuthenticationStateProvider.GetAuthenticationStateAsync();

        if (AuthenticationState == null)
        {
            return;
        }
        
        await base.OnParametersSetAsync();
        
        if (AdministrationModal != null)
        {
            // Runs only when the hosting modal is available: it hides the save button, since
            // changes are saved on each toggle, and sets a localized close caption.
            AdministrationModal.ToggleSave(false);
            AdministrationModal.SetCloseTitle(T["Close|Close"]);
        }
    }
    
    // Sends all four flags for the row, not only the one toggled. EnableSharing is converted to an
    // integer (true gives 1, false gives 0), and EnableAudit is taken from EnableAuditOverride.
    protected async Task OnToggleClick(TableModel tableModel)
    {
        await Client.PostAsync(new CreateUpdateCustomerTable
        {
            TableId = tableModel.Id,
            EnableSharing = Convert.ToInt32(tableModel.EnableSharing),
            EnableAudit = tableModel.EnableAuditOverride,
            EnableAuditGateway = tableModel.EnableAuditGateway,
            EnableIntegration = tableModel.EnableIntegration
        });
    }
}
