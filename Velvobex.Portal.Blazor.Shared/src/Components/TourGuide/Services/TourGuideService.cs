/*
 * Relays AddTour and Start to internal events that the guide subscribes to, and holds CurrentStep,
 * which the guide and each Tour read.
 */
using Velvobex.Portal.Blazor.Shared.Components.TourGuide.Interfaces;

namespace Velvobex.Portal.Blazor.Shared.Components.TourGuide.Services
{
    public class TourGuideService : ITourGuideService
    {
        public int CurrentStep { get; set; }
        internal event Action<Tour>? OnTourInstanceAdded;
        internal event Action? OnTourStarted;

        public void AddTour(Tour tour)
        => OnTourInstanceAdded?.Invoke(tour);

        public void Start() => OnTourStarted?.Invoke();
    }
}
