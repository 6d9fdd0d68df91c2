/*
 * Edits which report a ReportViewerWidget shows: a dropdown of reports fetched through Client with
 * GetReports, bound to Widget.ReportId, with a validation message and a preview of the widget. The
 * list is requested again on each parameter update; until the first response arrives, only the
 * prompt option is listed. Choosing an option calls OnReportChanged, which hands the id to
 * Widget.SetReportId, and both the dropdown and the preview read the new id on the next render.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Velvobex.Portal.Blazor.Shared.Components.Widgets;
using Velvobex.Portal.Blazor.Shared.Components.Widgets.Interfaces;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Domain.Report.Models;
using Velvobex.Portal.ServiceModel.Domain.Report.Queries;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Velvobex.Portal.Blazor.Shared.Widgets;

/// <summary>
/// Owns the fetched report list; the chosen id lives on Widget, not here.
/// </summary>
public class ReportViewerWidgetEditor : VelvobexComponentBase
{
    [Parameter]
    public ReportViewerWidget Widget { get; set; }


    [Parameter]
    public WidgetInstance WidgetInstance { get; set; }

    //
    // Fields
    //
    #region Variables

    private List<ReportModel> FReports;

    #endregion Variables


    //
    // Methods
    //
    #region Framework Methods

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<WidgetEditor<ReportViewerWidget>>(0);
        __builder.AddAttribute(1, "Widget", (IWidget)Widget);
        __builder.AddAttribute(2, "WidgetInstance", WidgetInstance);
        __builder.AddAttribute(3, "ChildContent", (RenderFragment)(__builder2 =>
        {
            __builder2.OpenElement(4, "div");
            __builder2.AddAttribute(5, "class", "row");
            __builder2.OpenElement(6, "div");
            __builder2.AddAttribute(7, "class", "form-group form-group-feedback form-group-feedback-left");
            __builder2.OpenElement(8, "div");
            __builder2.AddAttribute(9, "class", "col-12 form-group form-group-feedback form-group-feedback-left");
            // InputSelect<string> stores the selected option's value text in ReportId as is, with
            // no conversion.
            __builder2.OpenComponent<InputSelect<string>>(10);
            __builder2.AddAttribute(11, "class", "form-control");
            __builder2.AddAttribute(12, "ValueChanged", EventCallback.Factory.Create<string>(this, OnReportChanged));
            __builder2.AddAttribute(13, "ValueExpression", (Expression<Func<string>>)(() => Widget.ReportId));
            __builder2.AddAttribute(14, "Value", Widget.ReportId);
            __builder2.AddAttribute(15, "ChildContent", (RenderFragment)(__builder3 =>
            {
                // The prompt option has an empty value, so choosing it sends an empty string to
                // OnReportChanged. ReportViewerWidget treats that blank id as "render nothing".
                __builder3.AddMarkupContent(16, "<option value>Choose the report.</option>");
                // FReports is null until the first fetch in OnParametersSetAsync completes.
                if (FReports != null)
                {
                    foreach (var report in FReports)
                    {
                        __builder3.OpenElement(17, "option");
                        // The id is read through the IdSource<string> interface; it becomes both
                        // the option value and the value stored in ReportId when the option is
                        // chosen.
                        __builder3.AddAttribute(18, "value", ((IdSource<string>)report).Id);
                        __builder3.AddContent(19, report.Name);
                        __builder3.CloseElement();
                    }
                }
            }));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(20, "\r\n                    ");
            __builder2.AddMarkupContent(21, "<div class=\"form-control-feedback form-control-feedback-lg\"><i class=\"far fa-building\"></i></div>");
            __builder2.CloseElement();
            __builder2.AddMarkupContent(22, "\r\n                ");
            // Shows any validation messages recorded against Widget.ReportId in the enclosing
            // EditContext.
            __builder2.OpenComponent<ValidationMessage<string>>(23);
            __builder2.AddAttribute(24, "For", (Expression<Func<string>>)(() => Widget.ReportId));
            __builder2.CloseComponent();
            __builder2.CloseElement();
            __builder2.CloseElement();
        }));
        __builder.AddAttribute(25, "PreviewContent", (RenderFragment)(__builder2 =>
        {
            // The preview is built from the same Widget instance that the dropdown edits, so a
            // newly chosen id shows there on the next render.
            __builder2.AddContent(26, this.RenderComponent<ReportViewerWidget>(Widget));
        }));
        __builder.CloseComponent();
    }

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
        // Runs after every parameter update, not only the first, so the list is fetched and
        // replaced each time. If the request throws, the exception leaves this method before the
        // assignment and FReports keeps its previous list.
        FReports = await Client.GetAsync(new GetReports());
    }

    #endregion

    #region Event Handler
    private async Task OnReportChanged(String reportId)
    {
        // Passes the id through SetReportId, which assigns ReportViewerWidget.ReportId.
        Widget.SetReportId(reportId);
    }
    #endregion EventHandler
}
