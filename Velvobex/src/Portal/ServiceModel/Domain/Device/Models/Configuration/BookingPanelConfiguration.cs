namespace Velvobex.Portal.ServiceModel.Domain.Device.Models.Configuration
{
    /// <summary>
    /// Configuration of a room booking panel: the room it shows (LocationText is the room number
    /// of LocationId) and its booking rules.
    /// </summary>
    public class BookingPanelConfiguration
    {
        public string BuildingId { get; set; }
        public string LevelId { get; set; }
        public string LocationId { get; set; }
        public string LocationText { get; set; }
        public bool DisableInteractiveFeatures { get; set; }
        public bool AllowAdhoc { get; set; }
        public bool AutoCancel { get; set; }
        public int AutoCancellationGracePeriod { get; set; }
        public int AdhocBookingMinimumLength { get; set; }
        public int PreStartCheckInGracePeriod { get; set; }
    }
}
