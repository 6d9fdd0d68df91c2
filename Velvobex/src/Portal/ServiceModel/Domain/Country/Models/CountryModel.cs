/*
 * Portal model for a stored country: IsNew, native and English names, ISO alpha-2 and alpha-3
 * codes, currency fields, a CustomerId Guid and DataGroupId.
 */
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Country.Models;

public class CountryModel : PortalModel
{
    public bool IsNew { get; set; }
    public string NativeName { get; set; }
    public string EnglishName { get; set; }
    public string ISOAlpha2Code { get; set; }
    public string ISOAlpha3Code { get; set; }
    public string Currency { get; set; }
    public string CurrencyCode { get; set; }
    public Guid CustomerId { get; set; }
    public string DataGroupId { get; set; }
}
