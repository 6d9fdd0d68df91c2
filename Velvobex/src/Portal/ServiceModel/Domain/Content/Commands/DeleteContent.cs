using Velvobex.Portal.ServiceModel.Types;

using ServiceStack;


namespace Velvobex.Portal.ServiceModel.Domain.Content.Commands
{
    /// <summary>
    /// DELETE message at /Content/{id} with no fields of its own. ServiceStack binds the {id}
    /// segment to the Id property inherited from PortalCommand.
    /// </summary>
    [ServiceStack.Velvobex.Authenticate]
    [ServiceStack.Velvobex.RequiresAnyRole("GodMode", "KingMode", "Administrator", "Portal Designer")]
    [Route("/Content/{id}", "DELETE")]
    public class DeleteContent : PortalCommand
    {

    }
}
