/*
 * Command with no route attribute, carrying two navigation ids, one to replace and one parent, for
 * GodMode, KingMode or Portal Designer.
 */
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;

using ServiceStack;


namespace Velvobex.Portal.ServiceModel.Domain.Content.Commands
{
    [ServiceStack.Velvobex.RequiresAnyRole("GodMode", "KingMode", "Portal Designer")]
    [ServiceStack.Velvobex.Authenticate]
    public class ReorderPageCommand : UserBoundPortalCommand
    {
        public string ReplaceNavigationId { get; set; }
        public string ParentNavigationId { get; set; }
    }
}
