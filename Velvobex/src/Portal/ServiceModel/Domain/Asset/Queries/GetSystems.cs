/*
 * Authenticated GET request at /Asset/GetSystems for the GodMode or Asset Hierarchy roles. It
 * returns a QueryList of SystemModel and carries a HierarchyId and the user context.
 */
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Asset.Models;
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;
using ServiceStack.DataAnnotations;


namespace Velvobex.Portal.ServiceModel.Domain.Asset.Queries
{
    [ServiceStack.Velvobex.Authenticate]
    [ServiceStack.Velvobex.RequiresAnyRole("GodMode", "Asset Hierarchy")]
    [Route("/Asset/GetSystems", "GET")]
    public class GetSystems : QueryData<SystemModel>, IQuery<QueryList<SystemModel>>, IUserBoundMessage
    {
        /// <summary>
        /// Ignore, from ServiceStack.DataAnnotations, is the marker OrmLite uses to leave a
        /// property out of table mapping.
        /// </summary>
        [Ignore]
        public string CustomerId { get; set; }
        public string HierarchyId {get;set;}
        public UserContext Context { get; set; }
    }
}
