/*
 * Edits an existing location or creates a new one in a modal form. On the first parameter set it
 * fetches the location by Id and fills the type, area, risk and department option lists. If the
 * location exists, it then resolves each stored reference into a selected model; otherwise it
 * starts a blank model with a fresh Guid. The selection handlers update the chosen models and
 * reload dependent lists, so that area drives buildings and building drives levels.
 * HandleValidSubmit posts one CreateUpdateLocation command built from the model and the current
 * selections, then closes the modal or shows the server's errors.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Shared.Components.Administration;

using Velvobex.Portal.Blazor.Shared.Components.Inputs;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;
using Velvobex.Portal.Blazor.Shared.Extensions;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Models;

using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain.Location.Commands;
using Velvobex.Portal.ServiceModel.Domain.Location.Models;
using Velvobex.Portal.ServiceModel.Domain.Location.Queries;
using Velvobex.Portal.ServiceModel.Domain.LookUps.Models;
using Velvobex.Portal.ServiceModel.Domain.LookUps.Queries;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.Blazor.Shared.Components.Displays;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using ServiceStack;

namespace Velvobex.Portal.Blazor.Modals.Administration.Settings
{
	[StringLocalizerKey("Location")]

	[Modal("Location", ModalSize.Default)]

	[ModelModal(typeof(LocationModel))]
	public partial class LocationModal : VelvobexComponentBase
	{
		#region Fields
		private EditContext _editContext;

		/// <summary>
		/// The edited record. Each *List field holds a dropdown's options and the matching *Model
		/// field holds its current selection, which is what gets saved.
		/// </summary>
		private LocationModel _locationModel;
		private QueryList<LookUpModel> _locationTypeList;
		private LookUpModel _locationTypeModel;
		private QueryList<AreaModel> _areaList;
		private AreaModel _areaModel;
		private QueryList<LookUpModel> _riskList;
		private LookUpModel _riskModel;
		private QueryList<LookUpModel> _departmentList;
		private LookUpModel _departmentModel;
		private QueryList<BuildingModel> _buildingList;
		/// <summary>
		/// Building and level start as empty instances, but LoadAreas sets both to null and
		/// LoadBuildings sets the level to null, so they are often null later.
		/// </summary>
		private BuildingModel _buildingModel = new BuildingModel();
		private QueryList<LevelModel> _levelList;
		private LevelModel _levelModel = new LevelModel();

		private WebServiceValidator _webServiceValidator;

		#endregion

		[CascadingParameter]
		private ModalInstance _ModalInstance { get; set; }

		[Parameter]
		public string Id { get; set; }

		[Inject]
		private IStringLocalizer<LocationModal> T { get; set; }

		#region onInitialized

		protected override async Task OnInitializedAsync()
		{
			await base.OnInitializedAsync();

			// Gives the form a context during the first render, before the fetch in
			// OnParametersSetAsync replaces it.
			_editContext = new EditContext(new LocationModel());
		}

		#endregion


		#region OnParametersSet
		protected override async Task OnParametersSetAsync()
		{
			await base.OnParametersSetAsync();

			await ExecuteWithSpinner(async () =>
			{
				// Loading runs only when isFirstRender is true, so later parameter updates neither
				// refetch nor overwrite the user's edits.
				if (isFirstRender)
				{
					var result = await Client.GetAsync(
						new GetLocationsById() { LocationId = Id }
					);

					_locationModel = result.Item;
					await LoadLocationTypes();
					await LoadAreas();
					await LoadRisk();
					await LoadDepartments();
					// A null item means no location has this Id, and the else branch switches to
					// create mode.
					if (_locationModel != null)
					{
						// This runs after LoadAreas, which nulls the building and level, so those
						// values must be resolved below and not before.
						await LoadBuildings(_locationModel.AreaId);
						// The placeholder text is excluded so it is never sent as a type name to
						// look up.
						if (_locationModel.LocationType != null && _locationModel.LocationType != "[Select Location Type]")
						{
							var resultLocationType =
								await Client.GetAsync(
									new GetLocationTypeByName() { LocationTypeName = _locationModel.LocationType });
							_locationTypeModel = resultLocationType.Item;
						}
						if (_locationModel.AreaId != null)
						{


							var area = await Client.GetAsync(
							new GetAreaById() { AreaId = _locationModel.AreaId }
						);
							_areaModel = area.Item;
						}
						if (_locationModel.BuildingId != null)
						{
							var building = await Client.GetAsync(
							new GetBuildingById() { BuildingId = _locationModel.BuildingId }
						);

							_buildingModel = building.Item;
							// Levels are loaded only for a resolved building, so a location
							// without a building keeps an empty level list.
							await LoadLevels(_buildingModel.Id);

							if (_locationModel.LevelId != null)
							{
								var level = await Client.GetAsync(
								new GetLevelById() { LevelId = _locationModel.LevelId }
							);

								_levelModel = level.Item;
							}
						}
						if (_locationModel.RiskId != null)
						{
							// The explicit generic argument gives a QuerySingleton, whose Item is
							// the single lookup.
							var resultRisk = await Client.GetAsync<QuerySingleton<LookUpModel>>(
								new GetLookUpById() { Id = _locationModel.RiskId}
							);

							_riskModel = resultRisk.Item;
						}
						if (_locationModel.DepartmentId != null)
						{
							var resultDepartment = await Client.GetAsync<QuerySingleton<LookUpModel>>(
								new GetLookUpById() { Id = _locationModel.DepartmentId }
							);

							_departmentModel = resultDepartment.Item;
						}

					}
					else
					{
						// A client-generated Id lets the same CreateUpdateLocation command create
						// the record on save.
						_locationModel = new LocationModel { Id = Guid.NewGuid().ToString() };
						
						await LoadBuildings(_locationModel.AreaId);
						if (!_areaList.Results.IsNullOrEmpty())
						{
							// Index 0 is the placeholder inserted by LoadAreas, which has a null
							// Id. A new location saved without a choice therefore posts AreaId as
							// null, and the same holds for risk and department.
							_areaModel = _areaList.Results[0];
						}
						if (!_riskList.Results.IsNullOrEmpty())
						{
							_riskModel = _riskList.Results[0];

						}
						if (!_departmentList.Results.IsNullOrEmpty())
						{
							_departmentModel = _departmentList.Results[0];
						}
					}
					_editContext = new EditContext(_locationModel);
					// The modal is given the context bound to the loaded model so it validates the
					// real data.
					_ModalInstance.SetEditContext(_editContext);
				}

			});
		}
		#endregion


		#region Save

		protected async Task<bool> HandleValidSubmit()
		{
			_webServiceValidator.ClearErrors();
			// Validation runs against _editContext's model. The post happens only when it passes,
			// and otherwise the method returns false.
			if (_editContext.Validate())
			{
				try
				{
					await ExecuteWithSpinner(async () =>
					{
						
						// Area, building, level, risk and department come from the selected
						// models, not from _locationModel's id fields. A null selection or null Id
						// maps to null, and any other value is parsed as a Guid.
						await Client.PostAsync(new CreateUpdateLocation()
						{
							Id = _locationModel.Id,
							Name = _locationModel.Name,
							RoomNumber = _locationModel.RoomNumber,
							Description = _locationModel.Description,
							Block = _locationModel.Block,
							Barcode = _locationModel.Barcode,
							AreaId = _areaModel?.Id != null ? Guid.Parse(_areaModel.Id) : null,
							BuildingId = _buildingModel?.Id != null ? Guid.Parse(_buildingModel.Id) : null,
							LevelId = _levelModel?.Id != null ? Guid.Parse(_levelModel.Id) : null,
							GIA = _locationModel.GIA,
							NIA = _locationModel.NIA,
							PhotoProhibited = _locationModel.PhotoProhibited,
							LocationType = _locationModel.LocationType,
							DataGroupId = _locationModel.DataGroupId == null ? null : Guid.Parse(_locationModel.DataGroupId),
							RiskId = _riskModel?.Id != null ? Guid.Parse(_riskModel.Id) : null,
							DepartmentId = _departmentModel?.Id != null ? Guid.Parse(_departmentModel.Id) : null
						});
					});
					// Reached only if the post did not throw, so a failed save leaves the modal
					// open.
					await _ModalInstance.ForceCloseAsync(ModalResult.Ok(true));

					return true;
				}
				catch (WebServiceException ex)
				{
					// Shows the server's errors on the form, after which the method returns false.
					_webServiceValidator.DisplayErrors(ex);
				}
			}

			return false;
		}

		#endregion

		
		#region Lookups

		#region Room Type

		private async Task OnSelectLocationType(LookUpModel locationType)
		{
			_locationTypeModel = locationType;
			// Only the type's name is stored on the model, not its id.
			_locationModel.LocationType = locationType.Name;
			await LoadLocationTypes();
		}

		private async Task LoadLocationTypes()
		{
			_locationTypeList = await Client.GetAsync(
			 new GetLocationTypes()
			);
		}
		#endregion

		#region Area

		private async Task OnSelectArea(AreaModel area)
		{
			_areaModel = area;
			await ExecuteWithSpinner(async () =>
			{
				await LoadAreas();
				// Buildings are filtered by the new area. LoadAreas has already set the building
				// and level to null, so changing the area drops both.
				await LoadBuildings(_areaModel.Id);
			});
		}
		private async Task LoadAreas()
		{
			_areaList = await Client.GetAsync<QueryList<AreaModel>>(
			 new GetAreas()
			);
			// The placeholder sits at index 0 with a null Id, so choosing it clears the saved
			// value.
			_areaList.Results.Insert(0, new AreaModel() { Name = T["SelectArea|Select Area..."] });
			_buildingModel = null;
			_levelModel = null;
		}
		#endregion


		#region Risk

		private async Task LoadRisk()
		{
			_riskList = await Client.GetAsync(
			 new GetRisk()
			);
			_riskList.Results.Insert(0, new LookUpModel() { Name = T["SelectRisk|Select Risk..."] });
		}
		private async Task OnSelectRisk(LookUpModel risk)
		{
			_riskModel = risk;
			// RiskId is also kept on the model, though the save reads _riskModel instead.
			_locationModel.RiskId = risk.Id;
			await LoadRisk();
		}
		#endregion

		#region Department

		private async Task LoadDepartments()
		{
			_departmentList = await Client.GetAsync(
			 new GetDepartments()
			);
			_departmentList.Results.Insert(0, new LookUpModel() { Name = T["SelectDepartment|Select Department..."] });
		}
		private async Task OnSelectDepartment(LookUpModel department)
		{
			_departmentModel = department;
			_locationModel.DepartmentId = department.Id;
			await LoadDepartments();
		}
		#endregion

		#region Buildings

		#region Dropdown Buildings

		private async Task OnSelectBuilding(BuildingModel building)
		{
			_buildingModel = building;
			await ExecuteWithSpinner(async () =>
			{
				// With no area selected, all buildings load. LoadBuildings nulls the level before
				// the new building's levels are fetched.
				await LoadBuildings(_areaModel?.Id);
				await LoadLevels(_buildingModel?.Id);
			});
		}
		private async Task LoadBuildings(string areaId)
		{
			// A null areaId sends GetBuildings with no filter.
			_buildingList = areaId != null ? await Client.GetAsync<QueryList<BuildingModel>>(new GetBuildings() { AreaId = areaId }) : await Client.GetAsync<QueryList<BuildingModel>>(new GetBuildings());
			_levelModel = null;
		}
		#endregion

		#region Dropdown Levels

		private async Task OnSelectLevel(LevelModel level)
		{
			_levelModel = level;
			// Reloads the current building's levels without clearing the chosen level.
			await LoadLevels(_buildingModel.Id);
		}

		private async Task LoadLevels(string buildingId)
		{
			// Requests only levels flagged as assigned for the building.
			var result = await Client.GetAsync(new GetLevelsByBuilding() { Assigned = true, BuildingId = buildingId });
			
			_levelList = result;
		}


		#endregion

		#endregion

		private void OnDataGroupSelected(DataGroupModel dataGroup)
		{
			// The id is stored as a string and parsed to a Guid when saving.
			_locationModel.DataGroupId = dataGroup.Id;
		}

		#endregion

	}
}
