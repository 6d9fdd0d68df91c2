/*
 * Contract for widgets edited through a WidgetInstance that expose an operation name, set by
 * SetOperation, and a SupportQuery flag.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Velvobex.Portal.Blazor.Shared.Components.Widgets.Interfaces;
using ServiceStack.Velvobex;

namespace Velvobex.Portal.Blazor.Shared.Components.Widgets.Interfaces
{
	public interface IWidget
	{
		public Task OnEdit(WidgetInstance instance);

		bool SupportQuery { get; }
		string Operation { get; }
		void SetOperation(string operation);
	}
}
