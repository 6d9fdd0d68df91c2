namespace Velvobex.Portal.ServiceModel.Domain.Billing.Models;

/// <summary>
/// A customer's subscription: licences, prices per user (monthly and annual), discount and the
/// payment methods on file.
/// </summary>
public class BillingProfile
{
    public bool IsAppStoreSubscription { get; set; }
    public bool Annual { get; set; }
    public int UserLicenses { get; set; }
    public int FreeUserLicenses { get; set; }
    /// <summary>An increase asked for that waits until the outstanding invoices are paid.</summary>
    public int? PendingTotalUserLicences { get; set; }
    /// <summary>ISO 4217 code, e.g. "GBP".</summary>
    public string Currency { get; set; }
    public decimal UserPrice { get; set; }
    public decimal UserPriceAnnual { get; set; }
    public string UserType { get; set; }
    public string UserTypeAnnual { get; set; }
    /// <summary>A fraction: 0.15 is 15 %.</summary>
    public decimal Discount { get; set; }
    public List<PaymentMethod> PaymentMethods { get; set; }

    public List<PaymentMethod> GetPaymentMethods() => PaymentMethods ?? new List<PaymentMethod>();

    private decimal PricePerUser => Annual ? UserPriceAnnual : UserPrice;
    private string Period => Annual ? "year" : "month";

    /// <summary>The licences that are charged: all but the free ones.</summary>
    private int ChargedLicences => Math.Max(0, UserLicenses - FreeUserLicenses);

    public string GetPriceInfo() =>
        $"{Currency} {PricePerUser:0.00} per user per {Period}" + (Discount != 0 ? $" less {Discount * 100m:0.##}% discount" : "");

    public string GetQuantityInfo() =>
        $"{UserLicenses} user licence(s)" + (FreeUserLicenses > 0 ? $", {FreeUserLicenses} of them free" : "");

    public string GetTotalPriceInfo() =>
        $"Total: {Currency} {ChargedLicences * PricePerUser * (1 - Discount):0.00} per {Period}";
}
