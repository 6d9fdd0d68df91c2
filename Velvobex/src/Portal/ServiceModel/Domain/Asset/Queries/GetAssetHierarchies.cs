/*
 * Defines the authenticated GET /LookUp/AssetHierarchies request, which declares no filter fields
 * of its own. It returns a QueryList of AssetHierarchyModel to users holding any of four listed
 * roles.
 */
using FluentValidation;
using ServiceStack;
using Velvobex.Portal.ServiceModel.Domain.Asset.Models;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.Asset.Queries
{
    [ServiceStack.Velvobex.Authenticate]
    [Route("/LookUp/AssetHierarchies", "GET")]
    [ServiceStack.Velvobex.RequiresAnyRole("Administrator", "Data Administrator", "KingMode", "GodMode")]
    public class GetAssetHierarchies : UserBoundPortalQuery<QueryList<AssetHierarchyModel>>
    {
    }
}
