// Part of the stand-in for the portal's API server: the Documents, Icon Register, Asset Hierarchy and
// Import Configs entries of Administration where the conventions fall short — a document kept with its
// file (its Document is the file's name, the version counts new files) and listed with the names of
// its building, level and type; the Buildings, Locations, Areas and Data Groups lists with the names
// of the records their rows refer to, as read then; the look-ups of departments and of risks; an
// icon's picture (kept as base64 text) served as the picture; a hierarchy saved with the flags its
// request wraps; and each new record stamped Created. The document list's own filters (Anchor Points
// Set, the type buttons) narrow its rows.
using Velvobex.Portal.ServiceModel.Domain.Asset.Commands;
using Velvobex.Portal.ServiceModel.Domain.Asset.Models;
using Velvobex.Portal.ServiceModel.Domain.Country.Models;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Models;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Queries;
using Velvobex.Portal.ServiceModel.Domain.DocumentStorage.Commands;
using Velvobex.Portal.ServiceModel.Domain.DocumentStorage.Models;
using Velvobex.Portal.ServiceModel.Domain.DocumentStorage.Queries;
using Velvobex.Portal.ServiceModel.Domain.Icon.Models;
using Velvobex.Portal.ServiceModel.Domain.Icon.Queries;
using Velvobex.Portal.ServiceModel.Domain.Import.Commands;
using Velvobex.Portal.ServiceModel.Domain.Import.Models;
using Velvobex.Portal.ServiceModel.Domain.Location.Models;
using Velvobex.Portal.ServiceModel.Domain.Location.Queries;
using Velvobex.Portal.ServiceModel.Domain.LookUps.Models;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;
using ProjectModel = Velvobex.Portal.ServiceModel.Domain.Projects.Models.ProjectModel;

namespace Velvobex.PortalServer;

public class RecordAdministration(Store store) : IHandler, IRows
{
    public bool TryAnswer(object request, SeedUser user, out object answer)
    {
        answer = null;
        switch (request)
        {
            case CreateDocument or UpdateDocument:
                var document = Save<DocumentsModel>(request, ((PortalCommand)request).Id ?? (string)Value(request, "DocumentId"));
                if (Value(request, "NewDocument") is true)
                    (document.Document, document.Version) = ((string)Value(request, "FileName"), document.Version + 1);
                if (Value(request, "Document") is byte[] { Length: > 0 } file)
                    store.KeepFile(document, file);
                return true;
            case GetCustomIconPicture picture:
                var icon = store.Find(typeof(CustomIconModel), picture.Id) as CustomIconModel;
                var bytes = string.IsNullOrEmpty(icon?.Picture) ? throw new ApiError(404, "NotFound", $"No picture is kept for {picture.Id}.") : Convert.FromBase64String(icon.Picture);
                answer = new FileAnswer(bytes, Api.ContentType(bytes));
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

    /// <summary>
    /// The document list's rows joined with the names of their building, level and type; with its own
    /// filters, only the anchored drawings and the documents of the picked types. The building,
    /// location, area and data group lists' rows joined with the names of the records they refer to,
    /// before the search terms match them. The Department and Risk pickers' look-ups, told apart by
    /// their PrimaryFilter.
    /// </summary>
    public IEnumerable<object> Rows(object request, SeedUser user, Type m, IEnumerable<object> rows) => request switch
    {
        GetDocuments documents => rows.OfType<DocumentsModel>()
            .Where(d => !Values.Same(documents.AnchorPointSet, "true") || !string.IsNullOrEmpty(d.DrawingMetadata))
            .Where(d => documents.SelectedDocumentType?.Split(',').Contains(Values.Text(d.DocumentType)) != false).Select(Join),
        GetBuildings => rows.OfType<BuildingsModel>().Select(Join),
        GetLocations => rows.OfType<LocationsModel>().Select(Join),
        GetAreas => rows.OfType<AreasModel>().Select(Join),
        GetDataGroups => rows.OfType<DataGroupsModel>().Select(Join),
        GetDepartments => rows.OfType<LookUpModel>().Where(l => l.PrimaryFilter == "Department"),
        GetRisk => rows.OfType<LookUpModel>().Where(l => l.PrimaryFilter == "Risk"),
        _ => rows,
    };

    private DocumentsModel Join(DocumentsModel document)
    {
        var level = Find<LevelModel>(document.LevelId);
        var type = Find<DocumentTypeModel>(document.DocumentTypeModelId);
        (document.BuildingName, document.LevelCode, document.LevelDescription) = (Find<BuildingLookUpModel>(document.BuildingId)?.Name, level?.Code, level?.Description);
        (document.DocumentTypeModelName, document.DocumentTypeModelPinningSupported) = (type?.Name, type?.PinningSupported == true);
        return document;
    }

    private BuildingsModel Join(BuildingsModel building)
    {
        (building.AreaName, building.DataGroupName) = (Find<AreaModel>(building.AreaId)?.Name, Find<DataGroupModel>(building.DataGroupId)?.Name);
        return building;
    }

    private LocationsModel Join(LocationsModel location)
    {
        var level = Find<LevelModel>(location.LevelId);
        var department = Find<LookUpModel>(location.DepartmentId);
        (location.AreaName, location.BuildingName, location.DataGroupName) = (Find<AreaModel>(location.AreaId)?.Name, Find<BuildingLookUpModel>(location.BuildingId)?.Name, Find<DataGroupModel>(location.DataGroupId)?.Name);
        (location.LevelCode, location.LevelDescription, location.LevelDisplayName) = (level?.Code, level?.Description, level?.DisplayName);
        (location.RiskCode, location.DepartmentCode, location.DepartmentName) = (Find<LookUpModel>(location.RiskId)?.Code, department?.Code, department?.Name);
        return location;
    }

    private AreasModel Join(AreasModel area)
    {
        (area.CountryEnglishName, area.ProjectName, area.DataGroupName) = (Find<CountryModel>(area.CountryId)?.EnglishName, Find<ProjectModel>(area.ProjectId)?.Name, Find<DataGroupModel>(area.DataGroupId)?.Name);
        return area;
    }

    private DataGroupsModel Join(DataGroupsModel group)
    {
        group.TypeName = Find<DataGroupTypeModel>(group.DataGroupTypeId)?.Name;
        return group;
    }

    private T Find<T>(string id) where T : class => store.Find(typeof(T), id) as T;

    /// <summary>The stored T with the id (a new one, stamped Created, where there is none), with the request's values.</summary>
    private T Save<T>(object request, string id) where T : PortalModel, new()
    {
        if (store.Find(typeof(T), id) is not T entity)
            store.Add(entity = new T { Id = id ?? Guid.NewGuid().ToString() });
        Values.Copy(request, entity, null, "Id");
        typeof(T).GetProperty("Created")?.SetValue(entity, typeof(T).GetProperty("Created").GetValue(entity) ?? DateTimeOffset.UtcNow);
        return entity;
    }

    private static object Value(object request, string name) => request.GetType().GetProperty(name)?.GetValue(request);
}
