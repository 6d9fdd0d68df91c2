// Part of the stand-in for the portal's API server: the Asset Hierarchy and Import Configs entries of
// Administration where the conventions fall short — a hierarchy found by its HierarchyId and saved
// with the field flags its request wraps, and a new hierarchy or import config stamped with the
// time it was created.
using Velvobex.Portal.ServiceModel.Domain.Asset.Commands;
using Velvobex.Portal.ServiceModel.Domain.Asset.Models;
using Velvobex.Portal.ServiceModel.Domain.Asset.Queries;
using Velvobex.Portal.ServiceModel.Domain.Import.Commands;
using Velvobex.Portal.ServiceModel.Domain.Import.Models;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.PortalServer;

public class AssetImportAdministration(Store store) : IHandler
{
    public bool TryAnswer(object request, SeedUser user, out object answer)
    {
        answer = null;
        switch (request)
        {
            case GetAssetHierarchyById byId:
                answer = new QuerySingleton<AssetHierarchyModel> { Item = (AssetHierarchyModel)store.All(typeof(AssetHierarchyModel)).FirstOrDefault(h => ((AssetHierarchyModel)h).Id == byId.HierarchyId) };
                return true;
            case CreateUpdateAssetHierarchy hierarchy:
                Save<AssetHierarchyModel>(hierarchy, hierarchy.Id).CompulsoryFlags = hierarchy.Model?.CompulsoryFlags;
                return true;
            case CreateUpdateImportConfig config:
                Save<ImportConfigModel>(config, config.Id);
                return true;
        }
        return false;
    }

    /// <summary>The stored T with the id (a new one, stamped Created, where there is none), with the request's values.</summary>
    private T Save<T>(object request, string id) where T : PortalModel, new()
    {
        if (store.Find(typeof(T), id) is not T entity)
            store.Add(entity = new T { Id = id ?? Guid.NewGuid().ToString() });
        typeof(T).GetProperty("Created")?.SetValue(entity, typeof(T).GetProperty("Created").GetValue(entity) ?? DateTimeOffset.UtcNow);
        Values.Copy(request, entity, false, "Id");
        return entity;
    }
}
