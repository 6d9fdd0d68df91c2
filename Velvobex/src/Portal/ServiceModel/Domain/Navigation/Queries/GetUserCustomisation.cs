using Velvobex.Portal.ServiceModel.Domain.Navigation.Models;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.Navigation.Queries
{
    /// <summary>The signed-in user's saved customisation under Key, e.g. a grid's column layout.</summary>
    [Route("/Navigation/GetUserCustomisation", "GET")]
    [Authenticate]
    public class GetUserCustomisation : UserBoundPortalQuery<QuerySingleton<UserCustomisationModel>>
    {
        public string Key { get; set; }
    }
}
