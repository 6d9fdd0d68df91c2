/*
 * Contract for a tour guide that registers Tour objects, starts, and exposes a settable current
 * step.
 */
using Microsoft.JSInterop;

namespace Velvobex.Portal.Blazor.Shared.Components.TourGuide.Interfaces
{
	public interface ITourGuideService
	{
		int CurrentStep { get; set; }
		void Start();
		void AddTour(Tour tour);
	}
}
