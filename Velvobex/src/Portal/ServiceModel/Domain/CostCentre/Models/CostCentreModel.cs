/*
 * Portal model for a cost centre, holding its key, code and description.
 */
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.CostCentre.Models;

public class CostCentreModel : PortalModel
{
	public string Key { get; set; }
	public string Code { get; set; }
	public string Description { get; set; }
}
