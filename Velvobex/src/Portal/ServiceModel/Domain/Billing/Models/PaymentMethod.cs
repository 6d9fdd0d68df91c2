/*
 * Holds a stored card's details and derives a display expiry from them.
 */
namespace Velvobex.Portal.ServiceModel.Domain.Billing.Models;

public class PaymentMethod
{
    public string  Token       { get; set; }
    public string  CardNumber  { get; set; }
    public long    ExpMonth    { get; set; }
    public long    ExpYear     { get; set; }
    public string  Brand       { get; set; }
    public string  Name        { get; set; }
    public string  Email       { get; set; }
    /// <summary>
    /// Month 7 with year 2030 gives "07/30"; a zero month gives an empty string.
    /// </summary>
    public string  Expiry      => ExpMonth != 0 ? $"{ExpMonth:00}/{ExpYear - 2000:00}" : "";
    public string? StripeCustomerId { get; set; }
}
