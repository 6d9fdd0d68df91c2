/*
 * Request DTO for POST /Pinning/CreateUpdatePinTemplate, limited to authenticated callers in any
 * of three roles. It sends the template's name, code, pin type and survey template id, and gives
 * its icon both as a full IconModel and as an IconId.
 */
using Velvobex.Portal.ServiceModel.Domain.Navigation.Models;
using Velvobex.Portal.ServiceModel.Domain.Pinning.Models;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.Pinning.Commands;

[Route("/Pinning/CreateUpdatePinTemplate", "POST")]
[Authenticate]
[RequiresAnyRole("Administrator", "GodMode", "KingMode")]
public class CreateUpdatePinTemplate : UserBoundPortalCommand
{
    public string Name { get; set; }
    public string Code { get; set; }
    public IconModel Icon { get; set; }
    public string IconId { get; set; }
    public string SurveyTemplateId { get; set; }
    public PinType Type { get; set; }
}
