/*
 * Lists how a customer pays, each with a Description label; Empty is 0 and the methods are
 * numbered 1 to 6.
 */
using ServiceStack.DataAnnotations;

namespace Velvobex.Portal.ServiceModel.Types.Billing;

public enum PaymentType
{
    [Description("EMPTY/NOTHING")]
    Empty = 0,

    [Description("Monthly PO")]
    MonthlyPO = 1,

    [Description("Annual PO")]
    AnnualPO = 2,

    [Description("No PO")]
    NoPO = 3,

    [Description("Debit Card")]
    DebitCard = 4,

    [Description("Credit Card")]
    CreditCard = 5,

    [Description("Direct Debit")]
    DirectDebit = 6
}
