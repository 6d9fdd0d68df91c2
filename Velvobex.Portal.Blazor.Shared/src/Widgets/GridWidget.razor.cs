/*
 * Shows a role-restricted grid widget that backs a query grid with a query operation chosen by the
 * widget's Operation value. When parameters are set and Operation is not blank, the data service
 * supplies the operation, the metadata type named by its To field, and the query URL. After each
 * later render the bound grid is refreshed. Row values feed Scriban templates that build link URLs
 * and the Id passed to a details modal.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Velvobex.Portal.Blazor.Shared.Components.Grids;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Widgets.Interfaces;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.Blazor.Shared.Widgets.Models;
using Scriban;
using Scriban.Runtime;
using ServiceStack;

namespace Velvobex.Portal.Blazor.Shared.Widgets;

[Authorize(Roles = "GodMode")]
public partial class GridWidget : VelvobexWidgetBase<GridWidgetEditor>, IWidget
{
    private string queryUrl;
    private QueryGrid<Dictionary<string, object>> queryGrid;
    private MetadataType type;

    public override bool SupportQuery => true;

    [Parameter]
    public List<GridWidgetProperty> Properties { get; set; }

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
        
        if (!string.IsNullOrWhiteSpace(Operation))
        {
            var operation = await QueryDataService.GetQueryOperation(Operation);
            var metaData  = await QueryDataService.GetQueryMetaData();

            // FirstOrDefault leaves type null when no metadata type matches operation.To.
            type = metaData.Types.FirstOrDefault(t => t .Name == operation.To);
            
            queryUrl = await QueryDataService.GetQueryUrl(Operation);
        }
    }
    
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        

        // The first render is skipped, and the refresh waits until queryGrid has been assigned.
        if (!firstRender && queryGrid != null)
        {
            await queryGrid.Refresh();
        }

    }

    public void SetProperties(List<GridWidgetProperty> properties)
    {
        Properties = properties;
    }

    private string FormatUrl(Dictionary<string, object> properties, string url)
    {

        // The URL is a Scriban template rendered against one row's dictionary.
        var template = Template.Parse(url);

        if (template.HasErrors)
        {
            // Parse errors are returned in place of the URL, joined by ", ", so two messages A and
            // B yield "A, B".
            return string.Join(", ", template.Messages.Select(m => m.Message));
        }

        try
        {
            return template.Render(properties);
        }
        catch (Exception e)
        {
            // A render failure likewise returns the exception message instead of throwing.
            return e.Message;
        }
    }

    private void ShowModal(Dictionary<string, object> properties, string modalType, string modalParameter)
    {
        var template = Template.Parse(modalParameter);
        // Type.GetType returns null when the name cannot be resolved.
        var type = Type.GetType(modalType);

        // param stays empty when parsing or rendering fails, and the modal is still opened.
        var param = "";
        if (!template.HasErrors)
        {
            try
            {
                param = template.Render(properties);
            }
            catch (Exception)
            {
            }
        }
        
        Modal.Show(type, "Details", new { Id = param });
    }
}
