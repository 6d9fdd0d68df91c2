/*
 * Shows one work order in a modal, loading it by Id each time the parameters are set. LoadModel
 * fetches the work order detail, then its asset if one is referenced, then building, level and
 * location records, then the work order's photos, and keeps these in fields. GetAssetLocation
 * builds a display path from those fields. The note, photo and event actions open child modals.
 * Added notes and photos trigger a full reload through LoadModel, while an added event only
 * refreshes the events grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Shared.Components.Administration;
using Velvobex.Portal.Blazor.Shared.Components.Displays;
using Velvobex.Portal.Blazor.Shared.Components.Grids;
using Velvobex.Portal.Blazor.Shared.Components.Grids.Columns;
using Velvobex.Portal.Blazor.Shared.Components.Menus;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;
using Velvobex.Portal.Blazor.Shared.Components.Modals;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain.Asset.Models;
using Velvobex.Portal.ServiceModel.Domain.Asset.Queries;
using Velvobex.Portal.ServiceModel.Domain.Location.Models;
using Velvobex.Portal.ServiceModel.Domain.Location.Queries;
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Commands;
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Models;
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Queries;
using Velvobex.Portal.ServiceModel.Infrastructure;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.Blazor.Modals.WorkOrder
{
    [StringLocalizerKey("WorkOrder")]
    [ModelModal(typeof(WorkOrderModel))]
    [Modal("Work Order", ModalSize.Large)]
    public partial class WorkOrderModal : VelvobexComponentBase
    {
        
        [Parameter] public string Id { get; set; }
        [CascadingParameter] private ModalInstance ModalInstance { get; set; }
        [Inject] private IStringLocalizer<WorkOrderModal> T { get; set; }
        [Inject] private IJSRuntime JSRuntime { get; set; }
        [Inject] private JsonHttpClient Client { get; set; }
 
        /// <summary>
        /// Null until the first load finishes, and set to null whenever the detail response carries
        /// no item.
        /// </summary>
        private WorkOrderModel Model;
        
        /// <summary>
        /// AddEvent calls Refresh on this grid, so it must be bound before an event is added.
        /// </summary>
        private QueryGrid<EventModel> eventsGrid;
        private AssetModel assetModel;
        private QueryList<WorkOrderPhotoModel> workOrderPhotos;
        private QuerySingleton<BuildingModel> building;
        private QuerySingleton<LevelModel> level;
        private QuerySingleton<LocationModel> location;

        private bool Loading;


        public async Task OnClose()
        {
            await ModalInstance.CloseAsync();
        }

        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();
            // The loaded result replaces Model, so a reload after a note or photo is added swaps
            // in a fresh copy.
            await ExecuteWithSpinner(async () => { Model = await LoadModel(Id); });
        }

        protected async Task<WorkOrderModel> LoadModel(string id)
        {
            var response =
                await Client.GetAsync(new GetWorkOrderDetail(id));
            var workOrder = response.Item;

            // A missing work order returns at once, so the asset, location and photo fields are
            // not fetched and keep whatever values they already had.
            if (workOrder == null) return workOrder;

            if (!string.IsNullOrWhiteSpace(workOrder.AssetId)) await LoadAsset(workOrder.AssetId);

            // A loaded asset's building, level and location take precedence. Without an asset, the
            // work order's own building and location are used with an empty level, so no level is
            // fetched.
            if (assetModel != null && !string.IsNullOrWhiteSpace(assetModel.Id))
                await LoadAssetLocations(assetModel);
            else
                await LoadLocations(workOrder.BuildingId, "", workOrder.LocationId);

            if (workOrder != null)
            {
                var photos =
                    await Client.GetAsync(
                        new GetWorkOrderPhotos() { WorkOrderId = workOrder.Id });

                workOrderPhotos = photos;
            }

            return workOrder;
        }


        private async Task LoadAssetLocations(AssetModel model)
        {
            await LoadLocations(model.BuildingId, model.LevelId, model.LocationId);
        }


        /// <summary>
        /// Each id is fetched only when it is not blank. A blank id leaves the matching field
        /// unchanged rather than clearing it.
        /// </summary>
        private async Task LoadLocations(string buildingId, string LevelId, string locationId)
        {
            if (!string.IsNullOrWhiteSpace(buildingId))
            {
                var building =
                    await Client.GetAsync(new GetBuildingById { BuildingId = buildingId });
                this.building = building;
            }

            if (!string.IsNullOrWhiteSpace(LevelId))
            {
                var level =
                    await Client.GetAsync(new GetLevelById { LevelId = LevelId });
                this.level = level;
            }

            if (!string.IsNullOrWhiteSpace(locationId))
            {
                var location =
                    await Client.GetAsync(new GetLocationsById { LocationId = locationId });
                this.location = location;
            }
        }

        private async Task LoadAsset(string AssetId)
        {
            var assetResponse =
                await Client.GetAsync(new GetAssetById { Id = AssetId });
            assetModel = assetResponse.Item;
        }


        /// <summary>
        /// Missing parts become empty strings. For example, with only a building and a room, the
        /// result is "Building: &lt;link&gt; / Room No: 12", where the link markup comes from
        /// ModelModalLink.
        /// </summary>
        private string GetAssetLocation()
        {
            var buildingName = building != null && building.Item != null
                ? $"Building: {ModelModalLink<BuildingModel>(building.Item.Name, building.Item.Id)} / "
                : "";

            var levelName = level != null && level.Item != null ? "Level: " + level.Item.Code + " / " : "";

            var roomNo = location != null && location.Item != null ? "Room No: " + location.Item.RoomNumber : "";
            return buildingName + levelName + roomNo;
        }

        /// <summary>
        /// The request passed to the note modal carries only the work order id.
        /// </summary>
        private async Task AddNote(WorkOrderModel Model)
        {
            var Parameters = new AddNoteToWorkOrder();
            Parameters.Id = Model.Id;

            // A saved note is read back with the work order, so it shows in the notes.
            var result = await ShowModal<AddNotesModal<AddNoteToWorkOrder>>(new { Model = Parameters });
            if (!result.Cancelled) this.Model = await LoadModel(Model.Id);
            // Runs whether or not the modal was cancelled, so the view re-renders in both cases.
            StateHasChanged();
        }

        private async Task ShowNote(string note)
        {
            await Modal.Show<EventNoteModal>("Event Note", new { Note = note }, new ModalOptions() { Size = ModalSize.Small }).Result;
        }


        /// <summary>
        /// The photo request takes its id from the current Model, so this action needs a loaded
        /// work order. The reload happens only if the modal was not cancelled.
        /// </summary>
        private async Task AddPhoto()
        {
            var result = await Modal.Show<AddPhotoModal<AddPhotoToWorkOrder>>("Add Photo",
                new { Request = new AddPhotoToWorkOrder() { Id = Model.Id } },
                new ModalOptions() { Size = ModalSize.Small }).Result;
            if (!result.Cancelled) Model = await LoadModel(Model.Id);
        }

        private async Task AddEvent()
        {
            var types = await GetWorkOrderEventTypes();

            // The result is not checked here, so the grid refresh below runs even when the dialog
            // is cancelled.
            await ShowModal<AddEventModal>(new
            {
                Request = new AddEventToWorkOrder() { ObjectId = Model.Id }, EventsList = types.ToList(),
            });
            await eventsGrid.Refresh();
        }

        /// <summary>
        /// Only results that implement IPickListEvent are kept, and any other result types are
        /// dropped from the list offered to the event modal.
        /// </summary>
        private async Task<IEnumerable<IPickListEvent>> GetWorkOrderEventTypes()
        {
            var assignments = await Client.GetAsync(new GetWorkOrderEventTypes());
            
            return assignments.Results.OfType<IPickListEvent>();
        }
    }
}
