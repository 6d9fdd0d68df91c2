/*
 * A GET request listing the picture types a photo can be filed under; any signed-in user may send
 * it, as no roles are required.
 */
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Models;
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;
using Velvobex.Portal.FrameworkModel.Queries;

namespace Velvobex.Portal.ServiceModel.Domain.WorkOrder.Queries
{
    /// <summary>The types a photo can be filed under.</summary>
    [Route("/WorkOrder/GetPictureTypes", "GET")]
    [Authenticate]
    public class GetPictureTypes : QueryData<PictureTypeModel>, IQuery<QueryList<PictureTypeModel>>, IUserBoundMessage
    {
        /// <summary>
        /// JsonHttpClient sends Context in the query string only when it is set; a null Context is
        /// left out.
        /// </summary>
        public UserContext Context { get; set; }
    }
}
