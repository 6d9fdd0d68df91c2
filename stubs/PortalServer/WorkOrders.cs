// Part of the stand-in for the portal's API server: raising a work order (a number, dates and its
// photos), a work order's notes, events and photos (a note is added to its notes, an event and a
// photo are kept beside it), and an asset's planned work orders, which no convention answers.
using Velvobex.Portal.ServiceModel.Domain.Asset.Models;
using Velvobex.Portal.ServiceModel.Domain.Location.Models;
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Commands;
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Models;
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Queries;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types.WorkOrder;

namespace Velvobex.PortalServer;

public class WorkOrders(Store store) : IHandler
{
    public bool TryAnswer(object request, SeedUser user, out object answer)
    {
        answer = null;
        switch (request)
        {
            case CreateWorkOrder create:
                var asset = store.Find(typeof(AssetModel), create.AssetId) as AssetModel;
                var problem = store.Find(typeof(WorkOrderProblemModel), create.ProblemId) as WorkOrderProblemModel;
                var workOrder = Raise(store, user, create.Type, create.BuildingId ?? asset?.BuildingId, create.ShortDescription, create.LongDescription);
                (workOrder.AssetId, workOrder.AssetCode, workOrder.AssetBarcode, workOrder.AssetDescription) = (asset?.Id, asset?.Code, asset?.BarCode, asset?.Description);
                (workOrder.LocationId, workOrder.ProblemId, workOrder.Category) = (create.LocationId ?? asset?.LocationId, create.ProblemId, create.Category ?? problem?.Category);
                foreach (var photo in create.Photos ?? new())
                    AddPhoto(workOrder.Id, photo.Photo, photo.Notes, photo.PictureType, user);
                answer = new ScalarResponse<Dictionary<string, string>> { Value = new() { ["WorkOrderId"] = workOrder.Id } };
                return true;
            case AddNoteToWorkOrder note:
                var noted = Find(store, note.Id);
                noted.Notes = string.IsNullOrWhiteSpace(noted.Notes) ? note.Note : noted.Notes + "\n" + note.Note;
                return true;
            case AddEventToWorkOrder added:
                store.Add(new EventModel
                {
                    Id = Guid.NewGuid().ToString(), WorkOrderId = Find(store, added.ObjectId).Id, Event = added.Event, Notes = added.Notes,
                    DateLogged = DateTimeOffset.UtcNow, LoggedBy = user?.FullName, CustomerId = user?.CustomerId,
                });
                return true;
            case AddPhotoToWorkOrder photo:
                AddPhoto(Find(store, photo.Id).Id, photo.Photo, photo.Notes, photo.PictureType, user);
                return true;
        }
        return false;
    }

    /// <summary>A new work order of the type, logged now by the user, with the next number.</summary>
    public static WorkOrderModel Raise(Store store, SeedUser user, WorkOrderType type, string buildingId, string description, string details)
    {
        var building = store.Find(typeof(BuildingModel), buildingId) as BuildingModel;
        var now = DateTimeOffset.UtcNow;
        var workOrder = new WorkOrderModel
        {
            Id = Guid.NewGuid().ToString(), WorkOrderNo = $"WO-{store.Stored(typeof(WorkOrderModel)).Count + 1001}", Type = type,
            Status = WorkOrderStatus.New, Created = now, DateLogged = now, DueDate = now.AddDays(7),
            BuildingId = building?.Id, BuildingName = building?.Name, Description = description, FullDetails = details,
            UserId = user?.UserId, ContactName = user?.FullName, ContactEmail = user?.Email, CustomerId = user?.CustomerId,
        };
        store.Add(workOrder);
        return workOrder;
    }

    public static WorkOrderModel Find(Store store, string id) => store.Find(typeof(WorkOrderModel), id) as WorkOrderModel
        ?? throw new ApiError(404, "NotFound", $"No work order has the id {id}.");

    private void AddPhoto(string workOrderId, byte[] picture, string notes, PictureTypeModel type, SeedUser user) => store.Add(new WorkOrderPhotoModel
    {
        Id = Guid.NewGuid().ToString(), WorkOrderId = workOrderId, Picture = picture, PictureDetails = notes,
        PictureType = type?.Name, PictureTypeCode = type?.Code, Created = DateTimeOffset.UtcNow, CustomerId = user?.CustomerId,
    });
}
