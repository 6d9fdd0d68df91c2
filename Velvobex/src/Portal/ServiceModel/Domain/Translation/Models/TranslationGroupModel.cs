/*
 * A named translation group that belongs to one customer.
 */
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Translation.Models;

public class TranslationGroupModel : PortalModel
{
    public string Name { get; set; }

    public string CustomerId { get; set; }
}
