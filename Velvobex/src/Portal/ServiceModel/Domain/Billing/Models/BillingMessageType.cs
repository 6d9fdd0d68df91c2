/*
 * Holds billing message kinds as string constants equal to their member names.
 */
namespace Velvobex.Portal.ServiceModel.Domain.Billing.Models
{
    public static class BillingMessageType
    {
        public const string Reminder = nameof(Reminder);

        public const string Restriction = nameof(Restriction);
    }
}
