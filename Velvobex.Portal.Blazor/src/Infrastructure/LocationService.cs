namespace Velvobex.Portal.Blazor.Shared.Infrastructure;

/// <summary>Registered by Program for the pages that work with the device's location; no page calls it yet.</summary>
public class LocationService
{
}
