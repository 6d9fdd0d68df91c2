using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Database.Models;

/// <summary>A stored dataset, edited in the Database dialog.</summary>
public class RawDatasetModel : PortalModel
{
}
