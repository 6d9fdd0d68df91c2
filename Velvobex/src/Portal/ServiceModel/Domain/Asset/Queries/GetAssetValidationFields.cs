/*
 * Defines the GET /Asset/AssetValidationFields request, which returns a list of
 * AssetValidationFieldModel entries. Apart from its user binding and a CustomerId marked Ignore,
 * it takes no inputs, and it is open to five listed roles.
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
    [Route("/Asset/AssetValidationFields", "GET")]
    [ServiceStack.Velvobex.RequiresAnyRole("Administrator", "Data Administrator", "KingMode", "GodMode", "Asset Hierarchy")]
    public class GetAssetValidationFields : UserBoundPortalQuery<QueryList<AssetValidationFieldModel>>
    {
        [Ignore]
        public string CustomerId { get; set; }
    }
}
