/*
 * Request DTO for POST /Pinning/CreateUpdatePinLayer, limited to authenticated callers in any of
 * three roles; it gives a layer's name, number and work order id, plus its default colour, pin
 * template id and survey template id.
 */
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.Pinning.Commands;

[Authenticate]
[RequiresAnyRole("Administrator", "KingMode", "GodMode")]
[Route("/Pinning/CreateUpdatePinLayer", "POST")]
public class CreateUpdatePinLayer : UserBoundPortalCommand
{
    public string DefaultColour { get; set; }
    public string DefaultPinTemplateId { get; set; }
    public string DefaultSurveyTemplateId { get; set; }
    public int LayerNumber { get; set; }
    public string Name { get; set; }
    public string WorkOrderId { get; set; }
}
