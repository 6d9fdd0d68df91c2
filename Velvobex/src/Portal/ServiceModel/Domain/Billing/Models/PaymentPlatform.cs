/*
 * Names payment platforms as string constants equal to their member names.
 */
namespace Velvobex.Portal.ServiceModel.Domain.Billing.Models
{
    public static class PaymentPlatform
    {
        public const string Stripe = nameof(Stripe);

        public const string Apple = nameof(Apple);
    }
}
