using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.Navigation.Commands
{
    /// <summary>
    /// Adds a menu entry that opens a content item. Id is the parent entry; null adds it at the top
    /// level.
    /// </summary>
    [Route("/Navigation/CreateContent", "POST")]
    [Authenticate]
    [RequiresAnyRole("GodMode", "KingMode", "Administrator", "Portal Designer")]
    public class CreateContentNavigationCommand : UserBoundPortalCommand
    {
        public string Name { get; set; }
        public string ContentId { get; set; }
    }

    /// <summary>
    /// Adds a submenu entry (no content). Id is the parent entry; null adds it at the top level.
    /// </summary>
    [Route("/Navigation/CreateSubmenu", "POST")]
    [Authenticate]
    [RequiresAnyRole("GodMode", "KingMode", "Administrator", "Portal Designer")]
    public class CreateSubmenuNavigationCommand : UserBoundPortalCommand
    {
        public string Name { get; set; }
    }

    [Route("/Navigation/UpdateContent", "POST")]
    [Authenticate]
    [RequiresAnyRole("GodMode", "KingMode", "Administrator", "Portal Designer")]
    public class UpdateContentNavigationCommand : UserBoundPortalCommand
    {
        public string Name { get; set; }
        public string ContentId { get; set; }
    }

    [Route("/Navigation/UpdateSubmenu", "POST")]
    [Authenticate]
    [RequiresAnyRole("GodMode", "KingMode", "Administrator", "Portal Designer")]
    public class UpdateSubmenuNavigationCommand : UserBoundPortalCommand
    {
        public string Name { get; set; }
    }

    [Route("/Navigation/{Id}", "DELETE")]
    [Authenticate]
    [RequiresAnyRole("GodMode", "KingMode", "Administrator", "Portal Designer")]
    public class DeleteNavigationCommand : UserBoundPortalCommand { }

    /// <summary>
    /// Moves the entry one place up among its siblings. Sent as a GET; the answer is not read.
    /// </summary>
    [Route("/Navigation/{Id}/MoveUp", "GET")]
    [Authenticate]
    [RequiresAnyRole("GodMode", "KingMode", "Administrator", "Portal Designer")]
    public class MoveNavigationUpCommand : UserBoundPortalCommand, IQuery<object> { }

    /// <summary>Moves the entry one place down among its siblings; sent as a GET.</summary>
    [Route("/Navigation/{Id}/MoveDown", "GET")]
    [Authenticate]
    [RequiresAnyRole("GodMode", "KingMode", "Administrator", "Portal Designer")]
    public class MoveNavigationDownCommand : UserBoundPortalCommand, IQuery<object> { }
}
