using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Content.Models;
using Velvobex.Portal.ServiceModel.Domain.Navigation.Models;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.Navigation.Queries
{
    /// <summary>The top-level entries, each with its Children filled down the whole tree.</summary>
    [Route("/Navigation/Full", "GET")]
    [Authenticate]
    [RequiresAnyRole("GodMode", "KingMode", "Administrator", "Portal Designer")]
    public class GetNavigationFull : UserBoundPortalQuery<QueryList<NavigationModel>> { }

    /// <summary>The top-level entries, without their children.</summary>
    [Route("/Navigation/Roots", "GET")]
    [Authenticate]
    [RequiresAnyRole("GodMode", "KingMode", "Administrator", "Portal Designer")]
    public class GetNavigationRoots : UserBoundPortalQuery<QueryList<NavigationModel>> { }

    /// <summary>The direct children of the entry Id.</summary>
    [Route("/Navigation/{Id}/Children", "GET")]
    [Authenticate]
    [RequiresAnyRole("GodMode", "KingMode", "Administrator", "Portal Designer")]
    public class GetNavigationChildren : UserBoundPortalQuery<QueryList<NavigationModel>>
    {
        public string Id { get; set; }
    }

    /// <summary>
    /// The content that may be added as an entry under ParentId (null: at the top level).
    /// </summary>
    [Route("/Navigation/AddContentOptions", "GET")]
    [Authenticate]
    [RequiresAnyRole("GodMode", "KingMode", "Administrator", "Portal Designer")]
    public class GetAddContentOptions : UserBoundPortalQuery<QueryList<ContentModel>>
    {
        public string ParentId { get; set; }
    }
}
