/*
 * Request routed to POST /Asset/CreateUpdateAssetHierarchy, carrying a hierarchy name and a
 * validation model; authenticated callers need one of four roles.
 */
using FluentValidation;
using ServiceStack;
using ServiceStack.Velvobex;
using Velvobex.Portal.ServiceModel.Domain.Asset.Models;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.Asset.Commands;

[Route("/Asset/CreateUpdateAssetHierarchy", "POST")]
[Authenticate, RequiresAnyRole("GodMode", "KingMode", "Administrator", "Asset Hierarchy")]
public class CreateUpdateAssetHierarchy : UserBoundPortalCommand {
    public string Name { get; set; }
    public AssetValidationModel Model { get; set; }
}
