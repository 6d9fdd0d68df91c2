/*
 * Lists monthly subscription billing plans, each with a Description label; Empty is 0, and the
 * plans are numbered 1 to 5 in order.
 */
using ServiceStack.DataAnnotations;

namespace Velvobex.Portal.ServiceModel.Types.Billing;

public enum BillingType
{
    [Description("EMPTY/NOTHING")]
    Empty = 0,

    [Description("AI SAAS Monthly")]
    AISAASMonthly = 1,

    [Description("AI WEB SAAS Monthly")]
    AIWEBSAASMonthly = 2,

    [Description("IN SAAS Monthly")]
    INSAASMonthly = 3,

    [Description("IN WEB SAAS Monthly")]
    INWEBSAASMonthly = 4,

    [Description("SM SAAS Monthly")]
    SMSAASMonthly = 5
}
