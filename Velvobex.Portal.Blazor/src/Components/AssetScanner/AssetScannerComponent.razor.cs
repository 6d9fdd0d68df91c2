/*
 * Looks up an asset by barcode, taken either from the Barcode parameter or from a QR code scanned
 * in a modal. It then loads that asset's planned, breakdown and remedial work orders, its location
 * and its building, and renders them in a card. OnParametersSetAsync and OpenScanner both feed a
 * barcode into GetAssetDetails. GetAssetDetails fills the shared fields (scannedAssetModel, the
 * three work order lists, location, building, errorMessage) that BuildRenderTree reads. Setting
 * creatingWorkOrder swaps the whole card for a creation form; TaskCreated clears it and reloads
 * using the last barcode kept in detectedBarcode.
 */
using Velvobex.Portal.Blazor.Components.WorkOrder;
using Velvobex.Portal.Blazor.Modals.WorkOrder;
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;
using Velvobex.Portal.Blazor.Shared.Components.Modals;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Domain.Asset.Models;
using Velvobex.Portal.ServiceModel.Domain.Asset.Queries;
using Velvobex.Portal.ServiceModel.Domain.Location.Models;
using Velvobex.Portal.ServiceModel.Domain.Location.Queries;
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Models;
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Queries;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types.WorkOrder;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using ServiceStack;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using ZXingBlazor.Components;

namespace Velvobex.Portal.Blazor.Components.AssetScanner
{
	[Authorize]
	public class AssetScannerComponent : VelvobexComponentBase
	{
		[Inject]
		private IStringLocalizer<AssetScannerComponent> T { get; set; }

		#region Properties
		[Parameter]
		public string Barcode { get; set; }

		[Parameter]
		public int NoOfWorkOrders { get; set; }

		[Parameter]
		public string WorkOrderSort { get; set; }

		[Parameter]
		public string ShowAssetFields { get; set; }

		[Parameter]
		public string ShowLocationFields { get; set; }

		[Parameter]
		public string ShowBuildingFields { get; set; }

		[Parameter]
		public string ShowWorkOrderFields { get; set; }

		[Parameter]
		public bool PreventWorkOrderCreation { get; set; }

		[Parameter]
		public string WorkOrderContract { get; set; }

		[Parameter]
		public string WorkOrderCreationHideFields { get; set; }

		/// <summary>
		/// Assignments in this class never set it to null; a blank Id means no asset is loaded, and
		/// that Id drives the title and whether any details render.
		/// </summary>
		private AssetModel scannedAssetModel { get; set; } = new AssetModel();

		/// <summary>
		/// While true, the Open Scanner button is hidden; OpenScanner sets it, and it is reset on
		/// cancel or after each load finishes.
		/// </summary>
		private bool ShowScanner { get; set; } = false;

		/// <summary>
		/// Last barcode passed to a load, reused by TaskCreated to refresh after a work order is
		/// created.
		/// </summary>
		private string detectedBarcode;

		private bool creatingWorkOrder = false;

		private List<string> showAssetFields;

		private List<string> showLocationFields;

		private List<string> showBuildingFields;

		private List<string> showWorkOrderFields;

		private QueryList<WorkOrderModel> PMWorkOrders = new QueryList<WorkOrderModel>();

		private QueryList<WorkOrderModel> BDWorkOrders = new QueryList<WorkOrderModel>();

		private QueryList<WorkOrderModel> BDRWorkOrders = new QueryList<WorkOrderModel>();

		/// <summary>
		/// Both models are replaced with empty ones before each lookup, so an asset without a
		/// location or building does not show the previous asset's values.
		/// </summary>
		private LocationModel location = new LocationModel();

		private BuildingModel building = new BuildingModel();

		/// <summary>
		/// Cleared only when OpenScanner runs; set on a not-found barcode or any exception during
		/// loading.
		/// </summary>
		private string errorMessage;

		#endregion

		/// <summary>
		/// Renders one of two modes with fixed sequence numbers per call site, so re-renders diff
		/// correctly; each loop reuses its single number for every work order, which is the normal
		/// pattern for repeated components.
		/// </summary>
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			// Creation mode renders only the creation form and returns early, hiding the card
			// entirely.
			if (creatingWorkOrder)
			{
				builder.OpenElement(0, "div");
				builder.AddAttribute(1, "class", "content");
				builder.OpenComponent<CreateWorkOrderComponent>(2);
				builder.AddAttribute(3, "Title", "Create work order for " + scannedAssetModel.Code);
				builder.AddAttribute(4, "Contract", WorkOrderContract);
				builder.AddAttribute(5, "AssetId", scannedAssetModel.Id);
				builder.AddAttribute(6, "HideFields", WorkOrderCreationHideFields);
				builder.AddAttribute(7, "OnTaskCreated", EventCallback.Factory.Create<string>(this, TaskCreated));
				builder.CloseComponent();
				builder.CloseElement();
				return;
			}

			builder.OpenElement(8, "div");
			builder.AddAttribute(9, "class", "card h-100 p-1 m-1");

			builder.OpenElement(10, "div");
			builder.AddAttribute(11, "class", "card-body text-center bg-white");

			builder.OpenComponent<Block>(12);
			// Stores the rendered Block instance in the inherited Block property each time it
			// renders.
			builder.AddComponentReferenceCapture(13, value => Block = (Block)value);
			builder.CloseComponent();

			builder.AddMarkupContent(14, "\r\n\t\t\t");
			builder.AddMarkupContent(15, "<div class=\"d-inline-flex bg-primary bg-opacity-10 text-primary rounded-pill p-2 mb-3 mt-1\"><i class=\"far fa-barcode-read text-white fa-2x m-1\"></i></div>\r\n\t\t\t");

			builder.OpenElement(16, "h5");
			builder.AddAttribute(17, "class", "card-title h1");
			// Shows the asset code once one is loaded, otherwise the fallback title.
			builder.AddContent(18, scannedAssetModel != null && !string.IsNullOrWhiteSpace(scannedAssetModel.Id)
				? T["AssetLabel|Asset"].Value + ": " + scannedAssetModel.Code
				: T["AssetManagerLabel|Asset Manager"].Value);
			builder.CloseElement();

			builder.AddMarkupContent(19, "\r\n\t\t\t");

			builder.OpenElement(20, "div");
			builder.AddAttribute(21, "class", "d-flex flex-column text-center");

			if (!string.IsNullOrWhiteSpace(errorMessage))
			{
				builder.OpenElement(22, "p");
				builder.AddAttribute(23, "class", "text-danger align-self-center");
				builder.AddMarkupContent(24, "<i class=\"far fa-exclamation-circle mr-2\"></i>");
				builder.AddContent(25, errorMessage);
				builder.CloseElement();
			}

			builder.OpenElement(26, "div");
			builder.AddAttribute(27, "class", "d-flex justify-content-center mb-1");

			if (!ShowScanner)
			{
				builder.OpenElement(28, "button");
				builder.AddAttribute(29, "type", "button");
				builder.AddAttribute(30, "class", "btn btn-primary mx-1");
				builder.AddAttribute(31, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenScanner));
				builder.AddContent(32, T["OpenScannerButtonLabel|Open Scanner"].Value);
				builder.CloseElement();
			}

			// The lambda only flips the flag; the re-render that follows the click switches to
			// creation mode.
			if (scannedAssetModel != null && !string.IsNullOrWhiteSpace(scannedAssetModel.Id) && !PreventWorkOrderCreation)
			{
				builder.OpenElement(33, "button");
				builder.AddAttribute(34, "type", "button");
				builder.AddAttribute(35, "class", "btn btn-primary mx-1");
				builder.AddAttribute(36, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { creatingWorkOrder = true; }));
				builder.AddMarkupContent(37, "<i class=\"far fa-plus mr-2\"></i>");
				builder.AddContent(38, T["CreateWorkOrderButtonLabel|Create Work Order"].Value);
				builder.CloseElement();
			}

			builder.CloseElement();

			if (scannedAssetModel != null && !string.IsNullOrWhiteSpace(scannedAssetModel.Id))
			{
				builder.OpenElement(39, "h6");
				builder.AddAttribute(40, "class", "card-title my-1");
				builder.AddContent(41, T["AssetDetailsTitle|Asset Details"].Value);
				builder.CloseElement();

				builder.AddMarkupContent(42, "\r\n\t\t\t\t\t");

				builder.OpenComponent<AssetDetailsComponent>(43);
				builder.AddAttribute(44, "Asset", scannedAssetModel);
				builder.AddAttribute(45, "ShowFields", showAssetFields);
				builder.CloseComponent();

				builder.OpenElement(46, "h6");
				builder.AddAttribute(47, "class", "card-title my-1");
				builder.AddContent(48, T["LocationAndBuildingTitle|Location & Building Details"].Value);
				builder.CloseElement();

				// The shared component appears if either lookup produced an Id, so a location
				// without a building still shows.
				if (!string.IsNullOrWhiteSpace(location.Id) || !string.IsNullOrWhiteSpace(building.Id))
				{
					builder.OpenComponent<LocationAndBuildingComponent>(49);
					builder.AddAttribute(50, "Location", location);
					builder.AddAttribute(51, "Building", building);
					builder.AddAttribute(52, "ShowLocationFields", showLocationFields);
					builder.AddAttribute(53, "ShowBuildingFields", showBuildingFields);
					builder.CloseComponent();
				}

				// The three work order sections share one shape and differ only in list, title and
				// sequence numbers.
				if (!PMWorkOrders.Results.IsEmpty())
				{
					builder.OpenElement(54, "h6");
					builder.AddAttribute(55, "class", "card-title my-1");
					builder.AddContent(56, T["PMWorkOrderTitle|Planned Maintenance Work Orders"].Value);
					builder.CloseElement();

					foreach (var workOrder in PMWorkOrders.Results)
					{
						builder.OpenComponent<WorkOrderComponent>(57);
						builder.AddAttribute(58, "WorkOrder", workOrder);
						builder.AddAttribute(59, "OnClick", EventCallback.Factory.Create<string>(this, WorkOrderDrilldown));
						builder.AddAttribute(60, "ShowFields", showWorkOrderFields);
						builder.CloseComponent();
					}
				}

				if (!BDWorkOrders.Results.IsEmpty())
				{
					builder.OpenElement(61, "h6");
					builder.AddAttribute(62, "class", "card-title my-1");
					builder.AddContent(63, T["BDWorkOrderTitle|Breakdown Work Orders"].Value);
					builder.CloseElement();

					foreach (var workOrder in BDWorkOrders.Results)
					{
						builder.OpenComponent<WorkOrderComponent>(64);
						builder.AddAttribute(65, "WorkOrder", workOrder);
						builder.AddAttribute(66, "OnClick", EventCallback.Factory.Create<string>(this, WorkOrderDrilldown));
						builder.AddAttribute(67, "ShowFields", showWorkOrderFields);
						builder.CloseComponent();
					}
				}

				if (!BDRWorkOrders.Results.IsEmpty())
				{
					builder.OpenElement(68, "h6");
					builder.AddAttribute(69, "class", "card-title my-1");
					builder.AddContent(70, T["BDRWorkOrderTitle|Remedial Work Orders"].Value);
					builder.CloseElement();

					foreach (var workOrder in BDRWorkOrders.Results)
					{
						builder.OpenComponent<WorkOrderComponent>(71);
						builder.AddAttribute(72, "WorkOrder", workOrder);
						builder.AddAttribute(73, "OnClick", EventCallback.Factory.Create<string>(this, WorkOrderDrilldown));
						builder.AddAttribute(74, "ShowFields", showWorkOrderFields);
						builder.CloseComponent();
					}
				}
			}

			// Closes the inner column, card body and outer card divs, in that order.
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();
		}

		/// <summary>
		/// Field lists are re-parsed on every parameter set; a blank string yields an empty list
		/// rather than null.
		/// </summary>
		protected override async Task OnParametersSetAsync()
		{
			await base.OnParametersSetAsync();

			showAssetFields = string.IsNullOrWhiteSpace(ShowAssetFields) ? new List<string>() : ShowAssetFields.Split(',').Select(f => f.Trim()).ToList();
			showLocationFields = string.IsNullOrWhiteSpace(ShowLocationFields) ? new List<string>() : ShowLocationFields.Split(',').Select(f => f.Trim()).ToList();
			showBuildingFields = string.IsNullOrWhiteSpace(ShowBuildingFields) ? new List<string>() : ShowBuildingFields.Split(',').Select(f => f.Trim()).ToList();
			showWorkOrderFields = string.IsNullOrWhiteSpace(ShowWorkOrderFields) ? new List<string>() : ShowWorkOrderFields.Split(',').Select(f => f.Trim()).ToList();

			if (!string.IsNullOrWhiteSpace(Barcode))
			{
				await GetAssetDetails(Barcode);
			}
		}

		/// <summary>
		/// Opens a large modal configured to decode a single QR code and waits for its result.
		/// </summary>
		private async Task OpenScanner()
		{
			errorMessage = "";

			ShowScanner = true;

			var options = new ZXingOptions
			{
				Decodeonce = true,
				formats = new List<BarcodeFormat> { BarcodeFormat.QR_CODE }
			};
			var scanResult = await Modal.Show<BarcodeScanner>("Display Barcode Scanner", new { Options = options }, new ModalOptions { Size = ModalSize.Large }).Result;
			// No load follows in this branch, so the flag must be reset and a render requested
			// here.
			if (scanResult == null || scanResult.Cancelled || string.IsNullOrWhiteSpace((string)scanResult.Data)) {
				ShowScanner = false;
				StateHasChanged();
				return;
			}

			await GetAssetDetails((string)scanResult.Data);
		}

		/// <summary>
		/// Runs the whole load inside ExecuteWithSpinner; the finally block resets ShowScanner and
		/// re-renders even after an early return or exception.
		/// </summary>
		private async Task GetAssetDetails(string barcode)
		{
			await ExecuteWithSpinner(
				async () => {
					try
					{
						// A blank barcode exits without touching any state apart from the finally
						// reset.
						if (string.IsNullOrWhiteSpace(barcode))
						{
							return;
						}
						detectedBarcode = barcode;
						await GetAssetByBarcode(detectedBarcode);
						// GetAssetByBarcode turns a null result into an empty model, so a blank Id
						// is the not-found signal; earlier work order lists stay in memory but are
						// not rendered.
						if (string.IsNullOrWhiteSpace(scannedAssetModel.Id))
						{
							errorMessage = "Asset with barcode " + detectedBarcode + " cannot be found";
							StateHasChanged();
							return;
						}

						// Queries run one after another; if one throws, earlier lists already hold
						// new results while later ones keep the previous asset's data, and the
						// exception text becomes errorMessage.
						PMWorkOrders = await GetAssetWorkOrders(scannedAssetModel.Id, WorkOrderType.PM, NoOfWorkOrders);
						BDWorkOrders = await GetAssetWorkOrders(scannedAssetModel.Id, WorkOrderType.BD, null);
						BDRWorkOrders = await GetAssetWorkOrders(scannedAssetModel.Id, WorkOrderType.BDR, null);

						location = new LocationModel();
						building = new BuildingModel();

						// Lookups read their Ids from scannedAssetModel, so they must follow
						// GetAssetByBarcode.
						if (!string.IsNullOrWhiteSpace(scannedAssetModel.LocationId))
						{
							await GetLocation();
						}

						if (!string.IsNullOrWhiteSpace(scannedAssetModel.BuildingId))
						{
							await GetBuilding();
						}
					}
					catch (Exception ex)
					{
						errorMessage = ex.Message;
					}
					finally
					{
						ShowScanner = false;
						StateHasChanged();
					}
				});
		}

		private async Task GetAssetByBarcode(string barcode)
		{
			// A null Item becomes an empty model, so callers can test Id instead of checking for
			// null.
			var assetResult = await Client.GetAsync<QuerySingleton<AssetModel>>(new GetAssetByBarcode
			{
				Barcode = barcode
			});

			scannedAssetModel = assetResult.Item ?? new AssetModel();
		}

		/// <summary>
		/// The NoOfWorkOrders parameter shadows the component property; a null value leaves out
		/// "take", so BD and BDR calls pass null to get every result.
		/// </summary>
		private async Task<QueryList<WorkOrderModel>> GetAssetWorkOrders(string assetId, WorkOrderType? workOrderType, int? NoOfWorkOrders)
		{
			var requestQuery = new NameValueCollection();
			requestQuery.Add("orderBy", WorkOrderSort);
			if (NoOfWorkOrders.HasValue && NoOfWorkOrders == NoOfWorkOrders)
			{
				requestQuery.Add("take", NoOfWorkOrders.ToString());
			}

			return await Client.GetAsync<QueryList<WorkOrderModel>>(new GetWorkOrdersByAssetId
			{
				AssetId = assetId,
				WorkOrderType = workOrderType
			}, requestQuery);
		}

		private async Task GetLocation()
		{
			// Uses the location Id from the current asset; a null Item becomes an empty model, as
			// for the building.
			var locationResult = await Client.GetAsync<QuerySingleton<LocationModel>>(new GetLocationsById(scannedAssetModel.LocationId));

			location = locationResult.Item ?? new LocationModel();
		}

		private async Task GetBuilding()
		{
			var buildingResult = await Client.GetAsync<QuerySingleton<BuildingModel>>(new GetBuildingById
			{
				BuildingId = scannedAssetModel.BuildingId
			});

			// The building comes wrapped in QuerySingleton, as the request declares; a null Item
			// becomes an empty model.
			building = buildingResult.Item ?? new BuildingModel();
		}

		/// <summary>
		/// Opens the work order in an extra-large modal; the result is not used and the lists are
		/// not reloaded afterwards.
		/// </summary>
		private async Task WorkOrderDrilldown(string workOrderId)
		{
			var result = await Modal.Show<WorkOrderModal>("Task Details", new { Id = workOrderId }, new ModalOptions { Size = ModalSize.ExtraLarge }).Result;
		}

		/// <summary>
		/// The callback value is ignored; leaving creation mode and reloading with detectedBarcode
		/// brings the new work order into the lists.
		/// </summary>
		private async Task TaskCreated(string value)
		{
			creatingWorkOrder = false;
			await GetAssetDetails(detectedBarcode);
		}
	}
}
