/*
 * Component code-behind that takes a location and a building model as parameters and records the
 * runtime type of each once at initialization. It also keeps the latest collapse response string
 * for its markup to read.
 */
using System.Linq.Expressions;
using Humanizer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain.Location.Models;
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Models;
using ServiceStack;
using static System.Net.Mime.MediaTypeNames;
using Velvobex.Portal.Blazor.Shared.Components.Buttons;

namespace Velvobex.Portal.Blazor.Components.AssetScanner
{
	[Authorize]
	public partial class LocationAndBuildingComponent : VelvobexComponentBase
	{
		[Inject] private IStringLocalizer<LocationAndBuildingComponent> T { get; set; }

		[Parameter] public string Icon { get; set; } = "map-marked";
		
		[Parameter] public string LocationIcon { get; set; } = "map-pin";
		
		[Parameter] public string BuildingIcon { get; set; } = "building";

		[Parameter] public List<string>? ShowLocationFields { get; set; }
		
		[Parameter] public List<string>? ShowBuildingFields { get; set; }
		
		[Parameter] public LocationModel Location { get; set; }
		
		[Parameter] public BuildingModel Building { get; set; }
		
		private Type locationType;
		private Type buildingType;
		
		protected override void OnInitialized()
		{
			// Both models must be set before initialization, because a null Location or Building
			// makes GetType throw NullReferenceException. The types are read only here, so if a
			// parameter is later replaced with a different subtype, these fields keep the old
			// type.
			this.locationType = Location.GetType();
			this.buildingType = Building.GetType();
			
			base.OnInitialized();
		}

		private void OnCollapse(string collapseResponse)
		{
			// Stores the response exactly as received, with no checks; the field stays null until
			// the first call.
			collapseState = collapseResponse;
		}

		string? collapseState;
	}
}
