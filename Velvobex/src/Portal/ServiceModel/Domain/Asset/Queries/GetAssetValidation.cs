/*
 * Defines the GET /Asset/GetAssetValidation request, which returns one AssetValidationModel. The
 * model is chosen by a combination of project, system, sub-system and sub-system type identifiers,
 * all passed as strings. The request is user-bound through UserBoundPortalQuery and allowed for
 * any of five listed roles.
 */
using ServiceStack;
using ServiceStack.DataAnnotations;
using Velvobex.Portal.ServiceModel.Domain.Asset.Models;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.Asset.Queries
{
    [ServiceStack.Velvobex.Authenticate]
    [Route("/Asset/GetAssetValidation", "GET")]
    [ServiceStack.Velvobex.RequiresAnyRole("Administrator", "Data Administrator", "KingMode", "GodMode", "Asset Hierarchy")]
    public class GetAssetValidation : UserBoundPortalQuery<QuerySingleton<AssetValidationModel>>
    {
        [Ignore]
        public string CustomerId { get; set; }
        public string ProjectId { get; set; }
        public string SystemId { get; set; }
        public string SubSystemId { get; set; }
        public string SubSystemTypeId { get; set; }
    }
}
