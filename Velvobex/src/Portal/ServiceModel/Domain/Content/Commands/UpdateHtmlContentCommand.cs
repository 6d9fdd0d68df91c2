/*
 * POST at /Content/ByType/Html/{id} that adds a raw Html string to the shared name, URL and role
 * fields.
 */
using Velvobex.Portal.ServiceModel.Types;

using ServiceStack;


namespace Velvobex.Portal.ServiceModel.Domain.Content.Commands
{
    [ServiceStack.Velvobex.RequiresAnyRole("GodMode", "KingMode", "Portal Designer")]
    [ServiceStack.Velvobex.Authenticate]
    [Route("/Content/ByType/Html/{id}", "POST")]
    public class UpdateHtmlContentCommand : UpdateContentCommand
    {
        public string Html { get; set; }
    }
}
