/*
 * Provides the Blazor editor for a grid widget's columns, nested inside the generic WidgetEditor,
 * which supplies the operation picker and shows a live preview of the widget. When the widget's
 * operation is set or changed, LoadProperties asks QueryDataService for the query's result type
 * and builds one editable row per property of that type, reusing any settings already saved on the
 * widget. Each row can be reordered, shown or hidden, relabelled, and linked to either a modal
 * type or a URL template. The visibility, modal-type, URL and reorder handlers write the list back
 * through Widget.SetProperties. LoadModals uses reflection to list the modal types offered in
 * every row's modal select.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Shared.Components.Inputs;
using Velvobex.Portal.Blazor.Shared.Components.Widgets;
using Velvobex.Portal.Blazor.Shared.Components.Widgets.Interfaces;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.Blazor.Shared.Models;
using Velvobex.Portal.Blazor.Shared.Services;
using Velvobex.Portal.Blazor.Shared.Widgets.Models;
using Velvobex.Portal.ServiceModel;

using ServiceStack.Velvobex;
using ServiceStack.Text;

using static ServiceStack.Velvobex.AutoQueryMetadataResponse;

namespace Velvobex.Portal.Blazor.Shared.Widgets;

public class GridWidgetEditor : VelvobexComponentBase
{
    [Parameter]
    public GridWidget Widget { get; set; } = null!;

    [Parameter]
    public WidgetInstance WidgetInstance { get; set; } = null!;

    /// <summary>
    /// Working column list whose order is the grid's display order. It is rebuilt only when the
    /// operation changes; otherwise rows are appended to it, and it is shared with the widget
    /// through SetProperties.
    /// </summary>
    List<GridWidgetProperty> properties = new List<GridWidgetProperty>();
    List<Type> modals = new List<Type>();
    /// <summary>
    /// Metadata type whose Name equals the query's To value. LoadProperties sets it, and it stays
    /// null when nothing matches.
    /// </summary>
    ServiceStack.MetadataType? type = null;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<WidgetEditor<GridWidget>>(0);
        builder.AddAttribute(1, "Widget", Widget);
        builder.AddAttribute(2, "WidgetInstance", WidgetInstance);
        // A changed operation reloads with reset set to true, so columns from the previous result
        // type are dropped instead of merged.
        builder.AddAttribute(3, "OnOperationChanged", EventCallback.Factory.Create<string>(this, OperationChanged));
        builder.AddAttribute(4, "ChildContent", new RenderFragment(BuildPropertyList));
        builder.AddAttribute(5, "PreviewContent", new RenderFragment(BuildPreview));
        builder.CloseComponent();
    }

    void BuildPreview(RenderTreeBuilder builder)
    {
        // The preview is built from the same Widget instance the handlers update, so each
        // re-render shows the current column settings.
        builder.AddContent(0, this.RenderComponent<GridWidget>(Widget));
    }

    void BuildPropertyList(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "dropdown-menu dropdown-menu-sortable w-100 h-100 position-static d-block overflow-auto");

        if (properties != null)
        {
            foreach (var p in this.properties)
            {
                // foreach gives each iteration its own p, so every expression and lambda below is
                // bound to its own row. Blazor inputs need a ValueExpression to identify the field
                // for validation.
                Expression<Func<bool>> visibleExpression = () => p.Visible;
                Expression<Func<string>> labelExpression = () => p.Label;
                Expression<Func<string>> modalTypeExpression = () => p.ModalType;
                Expression<Func<string>> modalParameterExpression = () => p.ModalParameter;
                Expression<Func<string>> urlExpression = () => p.Url;

                // Sequence numbers repeat on every iteration and no key is set, so Blazor's diff
                // matches rows by position. A reordered row reuses the DOM of whatever row was
                // previously in that slot.
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "dropdown-item");
                builder.OpenElement(4, "form");
                builder.AddAttribute(5, "class", "w-100");

                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "row pb-2");

                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "col-2");

                builder.OpenElement(10, "button");
                builder.AddAttribute(11, "type", "button");
                builder.AddAttribute(12, "class", "btn btn-primary btn-icon");
                // IndexOf is a linear search and is called twice per row. For example, with 4 rows
                // the up button is disabled only on row 0 and the down button only on row 3.
                builder.AddAttribute(13, "disabled", properties.IndexOf(p) == 0);
                builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => MovePropertyUp(p)));
                builder.AddMarkupContent(15, "<i class=\"fas fa-angle-up\"></i>");
                builder.CloseElement();

                builder.AddMarkupContent(16, "\n");

                builder.OpenElement(17, "button");
                builder.AddAttribute(18, "type", "button");
                builder.AddAttribute(19, "class", "btn btn-primary btn-icon ml-1");
                builder.AddAttribute(20, "disabled", properties.IndexOf(p) == properties.Count - 1);
                builder.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => MovePropertyDown(p)));
                builder.AddMarkupContent(22, "<i class=\"fas fa-angle-down\"></i>");
                builder.CloseElement();

                builder.CloseElement();

                builder.OpenElement(23, "div");
                builder.AddAttribute(24, "class", "col-5");
                builder.OpenElement(25, "div");
                builder.AddAttribute(26, "class", "form-check ml-2 mt-2");
                builder.OpenElement(27, "label");
                builder.AddAttribute(28, "class", "form-check-label");
                builder.OpenElement(29, "div");
                builder.AddAttribute(30, "class", "uniform-checker");
                builder.OpenElement(31, "span");
                // Applies the "checked" class to the styled checker span so it matches the bound
                // value of the hidden InputCheckbox.
                builder.AddAttribute(32, "class", p.Visible ? "checked" : "");
                builder.OpenComponent<InputCheckbox>(33);
                builder.AddAttribute(34, "Value", p.Visible);
                // A visibility toggle updates the row and then immediately pushes the whole list
                // to the widget, so the preview picks it up.
                builder.AddAttribute(35, "ValueChanged", EventCallback.Factory.Create<bool>(this, (bool value) => { p.Visible = value; OnPropertyChanged(); }));
                builder.AddAttribute(36, "ValueExpression", visibleExpression);
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(37, "\n");
                builder.AddContent(38, p.Name);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(39, "div");
                builder.AddAttribute(40, "class", "col-5");
                builder.OpenElement(41, "div");
                builder.AddAttribute(42, "class", "form-group form-group-feedback form-group-feedback-left mr-2");
                builder.OpenComponent<InputText>(43);
                builder.AddAttribute(44, "class", "form-control");
                builder.AddAttribute(45, "placeholder", "Label");
                builder.AddAttribute(46, "Value", p.Label);
                // This handler only sets the row object and does not call OnPropertyChanged. The
                // widget sees the label through its shared reference or on the next SetProperties
                // call from another handler.
                builder.AddAttribute(47, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { p.Label = value; }));
                builder.AddAttribute(48, "ValueExpression", labelExpression);
                builder.CloseComponent();
                builder.AddMarkupContent(49, "<div class=\"form-control-feedback form-control-feedback-lg\"><i class=\"far fa-tags\"></i></div>");
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();

                builder.OpenElement(50, "div");
                builder.AddAttribute(51, "class", "row");

                builder.OpenElement(52, "div");
                builder.AddAttribute(53, "class", "col-7");
                builder.OpenElement(54, "div");
                builder.AddAttribute(55, "class", "form-group form-group-feedback form-group-feedback-left");
                builder.OpenComponent<InputSelect2<string>>(56);
                builder.AddAttribute(57, "class", "form-control");
                builder.AddAttribute(58, "Value", p.ModalType);
                builder.AddAttribute(59, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { p.ModalType = value; OnPropertyChanged(); }));
                builder.AddAttribute(60, "ValueExpression", modalTypeExpression);
                // Every row renders the same option list from BuildModalOptions, generated from
                // the modals field.
                builder.AddAttribute(61, "ChildContent", new RenderFragment(BuildModalOptions));
                builder.CloseComponent();
                builder.AddMarkupContent(62, "<div class=\"form-control-feedback form-control-feedback-lg\"><i class=\"far fa-window-alt\"></i></div>");
                builder.CloseElement();
                builder.OpenComponent<ValidationMessage<string>>(63);
                builder.AddAttribute(64, "For", modalTypeExpression);
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(65, "div");
                builder.AddAttribute(66, "class", "col-5");
                builder.OpenElement(67, "div");
                builder.AddAttribute(68, "class", "form-group form-group-feedback form-group-feedback-left mr-2");
                builder.OpenComponent<InputText>(69);
                builder.AddAttribute(70, "class", "form-control");
                builder.AddAttribute(71, "placeholder", "Modal Parameter e.g. {{ FieldName }}");
                builder.AddAttribute(72, "Value", p.ModalParameter);
                builder.AddAttribute(73, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { p.ModalParameter = value; }));
                builder.AddAttribute(74, "ValueExpression", modalParameterExpression);
                builder.CloseComponent();
                builder.AddMarkupContent(75, "<div class=\"form-control-feedback form-control-feedback-lg\"><i class=\"far fa-scroll\"></i></div>");
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();

                // The URL input appears only while no modal is chosen. Picking a modal hides it
                // but leaves any earlier p.Url value in place.
                if (string.IsNullOrWhiteSpace(p.ModalType))
                {
                    builder.OpenElement(76, "div");
                    builder.AddAttribute(77, "class", "row");
                    builder.OpenElement(78, "div");
                    builder.AddAttribute(79, "class", "col-12");
                    builder.OpenElement(80, "div");
                    builder.AddAttribute(81, "class", "form-group form-group-feedback form-group-feedback-left mb-0");
                    builder.OpenComponent<InputText>(82);
                    builder.AddAttribute(83, "type", "text");
                    builder.AddAttribute(84, "class", "form-control");
                    builder.AddAttribute(85, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { p.Url = value; OnPropertyChanged(); }));
                    builder.AddAttribute(86, "ValueExpression", urlExpression);
                    builder.AddAttribute(87, "Value", p.Url);
                    builder.AddAttribute(88, "placeholder", "Web address e.g. https://www.google.com/search?q={{ FieldName | html.url_encode }}");
                    builder.CloseComponent();
                    builder.AddMarkupContent(89, "<div class=\"form-control-feedback form-control-feedback-lg\"><i class=\"far fa-link\"></i></div>");
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }

                builder.CloseElement();
                builder.CloseElement();

                // A divider is emitted after every row, including the last one.
                builder.AddMarkupContent(90, "<div class=\"dropdown-divider\"></div>");
            }
        }

        builder.CloseElement();
    }

    void BuildModalOptions(RenderTreeBuilder builder)
    {
        // The empty value option lets the select represent "no modal", which makes the URL field
        // visible again for that row.
        builder.AddMarkupContent(100, "<option value>Choose the modal.</option>");

        if (modals != null)
        {
            foreach (var m in modals)
            {
                builder.OpenElement(101, "option");
                // The stored value is the type string from AssemblyUtils, but the visible text is
                // only the short Name. Two modals with the same Name in different namespaces
                // therefore look identical in the list.
                builder.AddAttribute(102, "value", AssemblyUtils.ToTypeString(m));
                builder.AddContent(103, m.Name);
                builder.CloseElement();
            }
        }
    }

    /// <summary>
    /// This runs on every parameter set. It merges properties without a reset, so existing rows and
    /// their order survive, and it rescans the assemblies for modals each time.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();

        await LoadProperties(Widget.Operation, false);
 
        LoadModals();
    }

    protected async Task OperationChanged(string operation)
    {
        await LoadProperties(operation, true);
    }

    /// <summary>
    /// Any non-abstract class deriving from VelvobexModalIdBase&lt;&gt; counts as a modal, whatever
    /// its type argument. Abstract intermediate bases are left out.
    /// </summary>
    void LoadModals()
    {
        // Scans every type in each assembly from Assemblies. Type.GetTypes throws
        // ReflectionTypeLoadException if any type in an assembly cannot be loaded.
        this.modals = Assemblies.SelectMany(a => a.GetTypes().Where(t => !t.IsAbstract && t.IsSubclassOfRawGeneric(typeof(VelvobexModalIdBase<>))).Select(t => t)).ToList();
    }

    /// <summary>
    /// Example: the type has Id, Name and Email, and Widget.Properties holds a saved Name entry.
    /// The list becomes Id (new, hidden), the saved Name object, and Email (new, hidden), in
    /// metadata order. A second call without reset adds nothing.
    /// </summary>
    async Task LoadProperties(string operation, bool reset)
    {
        if (reset || properties == null)
        {
            this.properties = new List<GridWidgetProperty>();
        }

        if (!string.IsNullOrWhiteSpace(operation))
        {
            // The query operation's To value names the response type, which is then looked up in
            // the full AutoQuery metadata.
            var query = await this.QueryDataService.GetQueryOperation(operation);

            var queryMetaData = await this.QueryDataService.GetQueryMetaData();

            // Only the first type with a matching name is used. When none matches, the list stays
            // as it was, which is empty after a reset.
            this.type = queryMetaData.Types.FirstOrDefault(t => t.Name == query.To);

            if (type != null)
            {
                foreach (var property in type.Properties)
                {
                    // A saved entry is reused by reference, so its label, modal and URL settings
                    // carry over unchanged.
                    var existing = Widget.Properties?.FirstOrDefault(p => p.Name == property.Name);


                    // Rows are deduplicated by Name, which is why repeated calls without reset
                    // keep the existing rows and their order.
                    if (!properties.Any(p => p.Name == property.Name))
                    {
                        properties.Add(existing ?? new GridWidgetProperty
                        {
                            Name = property.Name,
                            Visible = false
                        });
                    }

                }
            }
        }


        // Requests a render because this runs after awaited service calls from both the parameter
        // path and the event path.
        StateHasChanged();
    }

    async Task OnPropertyChanged()
    {
        // Pushes the full current list, not just the changed row, to the widget.
        Widget.SetProperties(this.properties);
    }


    async Task MovePropertyUp(GridWidgetProperty property)
    {
        var index = properties.IndexOf(property);

        // The first row (index 0) or a row not in the list (index -1) is left in place. Example: a
        // row at index 3 is removed and reinserted at 2, swapping it with its neighbour.
        if (index - 1 >= 0)
        {
            properties.Remove(property);
            properties.Insert(index - 1, property);
        }

        // The list is pushed to the widget even when nothing moved.
        Widget.SetProperties(this.properties);
    }

    async Task MovePropertyDown(GridWidgetProperty property)
    {
        var index = properties.IndexOf(property);

        // Example: with 5 rows, the row at index 2 is removed, leaving 4 rows, and reinserted at
        // 3, which places it just after the row that was at index 3.
        if (index + 1 <= properties.Count - 1)
        {
            properties.Remove(property);
            properties.Insert(index + 1, property);
        }

        Widget.SetProperties(this.properties);
    }


}
