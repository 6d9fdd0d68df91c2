/*
 * Request DTO for POST /Pinning/CreateUpdatePin, accepted only from authenticated callers holding
 * at least one of three roles; it carries a pin's position and alternate position, scale, colour,
 * number and text, plus its layer, template and survey header ids.
 */
using Velvobex.Portal.ServiceModel.Types;
namespace Velvobex.Portal.ServiceModel.Domain.Pinning.Commands;

[Authenticate]
[RequiresAnyRole("Administrator","KingMode","GodMode")]
[Route("/Pinning/CreateUpdatePin", "POST")]
public class CreateUpdatePin : UserBoundPortalCommand
{
    public float X { get; set; }
    public float Y { get; set; }
    public float AlternateX { get; set; }
    public float AlternateY { get; set; }
    public string Colour { get; set; } 
    public string PinNumber { get; set; }
    public string PinLayerId { get; set; }
    public string PinTemplateId { get; set; }
    public float Scale { get; set; }
    public string SurveyheaderId { get; set; }
    public string Text { get; set; }

}
