using System.Globalization;

namespace Velvobex.Portal.ServiceModel.Extensions;

public static class CurrencyExtensions
{
    /// <summary>
    /// The region whose currency is the given ISO 4217 code (e.g. "GBP" gives GB); its Name is a
    /// culture name. Unknown or empty codes give the current region.
    /// </summary>
    public static RegionInfo TryGetRegionInfo(this string currency)
    {
        if (!string.IsNullOrWhiteSpace(currency))
        {
            foreach (var culture in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
            {
                var region = new RegionInfo(culture.Name);
                if (string.Equals(region.ISOCurrencySymbol, currency, StringComparison.OrdinalIgnoreCase))
                    return region;
            }
        }

        return RegionInfo.CurrentRegion;
    }
}
