/*
 * Describes a translation key for one customer, holding both the default value and the customer's
 * own Value.
 */
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Translation.Models;

public class CustomerTranslationModel : PortalModel
{
    public override string Id { get; set; }

    public string TranslationGroupId { get; set; }

    public string CustomerId { get; set; }

    public string DefaultValue { get; set; }

    public string Key { get; set; }

    public string Value { get; set; }

    /// <summary>
    /// True for any Id other than the string form of Guid.Empty, so a row whose Id is the empty
    /// Guid counts as having no customer-specific value.
    /// </summary>
    public bool HasCustomerTranslation => Id != Guid.Empty.ToString();
}
