using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Navigation.Models;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Navigation.Queries
{
    /// <summary>The icons a menu entry or page can show.</summary>
    [Route("/Navigation/GetIcons", "GET")]
    [Authenticate]
    public class GetIcons : IQuery<QueryList<IconModel>>
    {
    }
}
