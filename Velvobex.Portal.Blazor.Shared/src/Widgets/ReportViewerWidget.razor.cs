/*
 * Shows a ReportViewer that fills its container, for the report named by ReportId. Nothing is
 * rendered while that id is null, empty or whitespace. SetReportId lets an editor change the id,
 * and the viewer component is captured into a field once it is rendered.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Shared.Components.Widgets.Interfaces;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using System;

namespace Velvobex.Portal.Blazor.Shared.Widgets;

/// <summary>
/// Widget
/// </summary>
[Authorize(Roles = "GodMode")]
public class ReportViewerWidget : VelvobexWidgetBase<ReportViewerWidgetEditor>, IWidget
{
    //
    // Fields
    //
    #region Variables

    private ReportViewer? reportViewer;
    #endregion Variables

    //
    // Properties
    //
    #region Properties

    [Parameter]
    public String? ReportId { get; set; }


    #endregion Properties

    //
    // Methods
    //
    #region Event Handler
    public void SetReportId(String id)
    {
        // Assigns the id directly; the change becomes visible only when this widget renders again.
        ReportId = id;
    }
    #endregion EventHandler

    //
    // Framework Methods
    //
    #region Framework Methods
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // A blank id, for example the empty value from an editor's prompt option, leaves the
        // widget empty instead of creating a viewer.
        if (!string.IsNullOrWhiteSpace(ReportId))
        {
            __builder.OpenComponent<ReportViewer>(0);
            __builder.AddAttribute(1, "CssClass", "w-100 h-100");
            __builder.AddAttribute(2, "ReportId", ReportId);
            // reportViewer holds the viewer instance only after a render that included it; before
            // that it is null.
            __builder.AddComponentReferenceCapture(3, (__value) =>
            {
                reportViewer = (ReportViewer)__value;
            }
            );
            __builder.CloseComponent();
        }
    }

    /// <summary>
    /// Reports false for the base class's SupportQuery.
    /// </summary>
    public override bool SupportQuery => false;

    #endregion Framework Methods


    //
    // Properties
    //
    #region  Injects

    [Inject]
    private NavigationManager NavManager { get; set; }

    #endregion Injects

}
