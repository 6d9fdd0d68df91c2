/*
 * POST at /Content/ByType/Url/{id} with no extra fields; its name, URL and roles all come from
 * UpdateContentCommand.
 */
using Velvobex.Portal.ServiceModel.Types;

using ServiceStack;


namespace Velvobex.Portal.ServiceModel.Domain.Content.Commands
{
    [ServiceStack.Velvobex.RequiresAnyRole("GodMode", "KingMode", "Portal Designer")]
    [ServiceStack.Velvobex.Authenticate]
    [Route("/Content/ByType/Url/{id}", "POST")]
    public class UpdateUrlContentCommand : UpdateContentCommand
    {
    }
}
