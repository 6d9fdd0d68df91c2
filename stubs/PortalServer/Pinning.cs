// Part of the stand-in for the portal's API server: drawings and pinning, which no convention
// answers — the drawing list with each drawing's project, building and level names and its pinning
// counts (a join in the real server), a drawing's anchor points (kept as its DrawingMetadata), a pin's
// custom icon as SVG text, and the pinning work orders on a drawing: created, listed by user, their
// PinningData read and saved.
// A pinning work order is on the drawings of its building.
using Newtonsoft.Json;
using Velvobex.Portal.ServiceModel.Domain.DocumentStorage.Commands;
using Velvobex.Portal.ServiceModel.Domain.DocumentStorage.Models;
using Velvobex.Portal.ServiceModel.Domain.DocumentStorage.Queries;
using Velvobex.Portal.ServiceModel.Domain.Icon.Models;
using Velvobex.Portal.ServiceModel.Domain.Icon.Queries;
using Velvobex.Portal.ServiceModel.Domain.Location.Models;
using Velvobex.Portal.ServiceModel.Domain.Pinning.Models;
using Velvobex.Portal.ServiceModel.Domain.Pinning.Queries;
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Commands;
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Models;
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Queries;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types.WorkOrder;
using ProjectModel = Velvobex.Portal.ServiceModel.Domain.Projects.Models.ProjectModel;
using UserModel = Velvobex.Portal.ServiceModel.Domain.Authentication.Models.UserModel;

namespace Velvobex.PortalServer;

public class Pinning : IHandler, IRows
{
    private readonly Store store;

    public Pinning(Store store)
    {
        this.store = store;
        // A seeded drawing carries its image as base64 in Document: kept as its file, as an upload's is.
        foreach (var document in store.Stored(typeof(DocumentModel)).OfType<DocumentModel>().Where(d => d.IsDrawing && d.Document != null && store.FileOf(d) == null))
        {
            var bytes = new byte[document.Document.Length];
            if (Convert.TryFromBase64String(document.Document, bytes, out var length))
                store.KeepFile(document, bytes[..length]);
        }
    }

    public bool TryAnswer(object request, SeedUser user, out object answer)
    {
        answer = null;
        switch (request)
        {
            case GetDrawingMetadata metadata:
                answer = new ScalarResponse<string> { Value = Document(metadata.DocumentId).DrawingMetadata };
                return true;
            case UpdateDrawingAnchor anchor:
                Document(anchor.DocumentId).DrawingMetadata = anchor.AnchorPoints;
                return true;
            case CreatePinningWorkOrder create:
                var workOrder = WorkOrders.Raise(store, user, create.Type, create.BuildingId, create.ShortDescription ?? "Pinning", create.LongDescription);
                workOrder.PinningData = JsonConvert.SerializeObject(create.PinningData ?? new ImageLayerCollection());
                answer = new ScalarResponse<string> { Value = workOrder.Id };
                return true;
            case GetCustomIconScalarPicture icon:
                // The picture is kept as base64, as the icon register uploads it; the viewer reads the SVG text.
                var picture = (store.Find(typeof(CustomIconModel), icon.Id) as CustomIconModel)?.Picture;
                answer = new ScalarResponse<string> { Value = picture == null ? null : System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(picture)) };
                return true;
            case GetWorkOrderPinningData data:
                answer = new ScalarResponse<string> { Value = WorkOrders.Find(store, data.Id).PinningData };
                return true;
            case UpdatePinningData update:
                WorkOrders.Find(store, update.WorkOrderId).PinningData = JsonConvert.SerializeObject(update.PinningData);
                return true;
            case GetUsersWithPinningWorkOrders users:
                var owners = PinningOrders(users.BuildingId).Select(w => w.UserId).ToHashSet(StringComparer.OrdinalIgnoreCase);
                answer = Answers.List(store.All(typeof(UserModel)).Cast<UserModel>().Where(u => owners.Contains(u.Id)));
                return true;
            case GetPinningWorkOrdersByUsers byUsers:
                answer = Answers.List(PinningOrders(byUsers.BuildingId).Where(w => byUsers.Users?.Contains(w.UserId, StringComparer.OrdinalIgnoreCase) == true));
                return true;
        }
        return false;
    }

    /// <summary>The drawing list's rows: the drawing documents, joined with the names the filters and columns read.</summary>
    public IEnumerable<object> Rows(object request, SeedUser user, Type m, IEnumerable<object> rows) => request is GetDrawings
        ? store.Stored(typeof(DocumentModel)).OfType<DocumentModel>().Where(d => d.IsDrawing).Select(d => Join(d, user))
        : rows;

    /// <summary>The drawing row of a document: the names of its building, level and the building's project, and the user's pinning.</summary>
    private DrawingModel Join(DocumentModel document, SeedUser user)
    {
        var drawing = (DrawingModel)Store.As(document, typeof(DrawingModel));
        var building = store.Find(typeof(BuildingModel), document.BuildingId) as BuildingModel;
        var level = store.Find(typeof(LevelModel), document.LevelId) as LevelModel;
        var project = store.Find(typeof(ProjectModel), building?.ProjectId) as ProjectModel;
        (drawing.BuildingName, drawing.LevelCode, drawing.LevelDescription) = (building?.Name, level?.Code, level?.Description);
        (drawing.ProjectId, drawing.ProjectName) = (project?.Id, project?.Name);
        var mine = PinningOrders(document.BuildingId).Where(w => w.UserId == user?.UserId).ToList();
        drawing.WorkOrderCount = mine.Count;
        drawing.PinCount = mine.Select(w => JsonConvert.DeserializeObject<ImageLayerCollection>(w.PinningData ?? "{}"))
            .Sum(c => c.Layers.Where(l => !l.Deleted.HasValue).Sum(l => l.Points.Count(p => !p.Deleted.HasValue)));
        return drawing;
    }

    private List<WorkOrderModel> PinningOrders(string buildingId) => store.All(typeof(WorkOrderModel)).Cast<WorkOrderModel>()
        .Where(w => w.Type == WorkOrderType.PIN && w.BuildingId != null && w.BuildingId == buildingId).ToList();

    private DocumentModel Document(string id) => store.Find(typeof(DocumentModel), id) as DocumentModel
        ?? throw new ApiError(404, "NotFound", $"No document has the id {id}.");

}
