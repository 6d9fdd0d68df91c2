/*
 * Turns the rows it receives into one render fragment each by asking the cascaded component
 * factory, and keeps the fragments in row order for the markup to output.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Shared.Domain.Surveys.Factories;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Domain.Customer.Models;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;

namespace Velvobex.Portal.Blazor.Shared.Domain.Surveys.Components;

public partial class SurveyRenderer : VelvobexComponentBase
{
    [CascadingParameter] public bool ApprovalMode { get; set; }
    [CascadingParameter] public CustomerModel Customer { get; set; }
    [CascadingParameter] public SurveyHeaderModel SurveyHeader { get; set; }
    [CascadingParameter] public ISurveyComponentFactory ComponentFactory { get; set; }
    [Parameter] public List<SurveyRow> SurveyRows { get; set; }
    [CascadingParameter] public TemplateSurveyConfig SurveyConfig { get; set; }
    [Parameter] public bool Child { get; set; } = false;

    /// <summary>
    /// Reused across parameter updates; it is cleared only when new rows arrive.
    /// </summary>
    private List<RenderFragment> renderFragments = new List<RenderFragment>();
    private Block block;

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
        
        await ExecuteWithSpinner(async () =>
        {
            // With null or empty rows the list is left as it is, so fragments from an earlier
            // non-empty set keep rendering.
            if (SurveyRows != null && SurveyRows.Any())
            {
                renderFragments.Clear();
                foreach (var surveyRow in SurveyRows)
                {
                    // Requires an ancestor to cascade ComponentFactory whenever rows are present.
                    renderFragments.Add(ComponentFactory.Render(surveyRow));
                }
            }
        });

    }
}
