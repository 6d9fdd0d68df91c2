/*
 * Component code-behind for one work order. It records the model's runtime type at initialization,
 * gives each instance its own random widget id, and passes the work order's Id to OnClick when
 * clicked.
 */
using Humanizer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Models;
using Velvobex.Portal.ServiceModel.Types.WorkOrder;

namespace Velvobex.Portal.Blazor.Components.AssetScanner
{
	[Authorize]
	public partial class WorkOrderComponent : VelvobexComponentBase
	{
		[Parameter] public string Icon { get; set; } = "tasks";

		[Parameter] public WorkOrderModel WorkOrder { get; set; } = null!;
		
		[Parameter] public List<string>? ShowFields { get; set; }
		
		[Parameter] public EventCallback<string> OnClick { get; set; }

		/// <summary>
		/// A new GUID is made for each component instance, so two work order widgets on the same
		/// page get different ids.
		/// </summary>
		private string widgetId = Guid.NewGuid().ToString();
		
		private Type type = null!;

		protected override void OnInitialized()
		{
			// WorkOrder must be bound before this runs, or GetType throws on null; the type is not
			// refreshed if the parameter changes later.
			type = WorkOrder.GetType();

			base.OnInitialized();
		}

		private void Clicked()
		{
			// Invocation is skipped when no handler is bound. The returned task is not awaited, so
			// this method returns before the handler finishes.
			if (this.OnClick.HasDelegate)
			{
				OnClick.InvokeAsync(this.WorkOrder.Id);
			}
		}

		private void OnCollapse(string collapseResponse)
		{
			collapseState = collapseResponse;
		}

		private string? collapseState;
	}
}
