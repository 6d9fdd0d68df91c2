// Stand-in for the workflow plug-in (Velvobex.Workflow.Blazor), which is not part of this
// repository. The app adds this assembly to the ones its router and administration hub search; the
// plug-in's own screens are not rebuilt here, so the stand-in contributes no page and no admin entry.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Velvobex.Workflow.Blazor.Modals.Administration.Workflow;

public class WorkflowsModal : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<p>The workflow module is not installed.</p>");
    }
}
