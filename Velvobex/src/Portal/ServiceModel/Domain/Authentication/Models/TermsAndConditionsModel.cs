/*
 * Wraps the terms and conditions text that GetTermsAndConditions returns.
 */
namespace Velvobex.Portal.ServiceModel.Domain.Authentication.Models
{
    public class TermsAndConditionsModel
    {
        public string TermsAndConditions { get; set; }
    }
}
