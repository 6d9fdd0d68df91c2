/*
 * Request routed to POST /Asset/DeleteAssetHierarchy, carrying the hierarchy id; authenticated
 * callers need one of four roles.
 */
using ServiceStack;
using ServiceStack.Velvobex;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.Asset.Commands;

[Route("/Asset/DeleteAssetHierarchy", "POST")]
[Authenticate, RequiresAnyRole("GodMode", "KingMode", "Administrator", "Asset Hierarchy")]
public class DeleteAssetHierarchy : UserBoundPortalCommand {
    public string AssetHierarchyId { get; set; }
}
