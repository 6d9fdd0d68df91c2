/*
 * Groups lists of hideable and optional field names for three product areas plus a global set,
 * each area sharing the nested ProductFields shape.
 */
namespace Velvobex.Portal.ServiceModel.Domain.Customer.Models;

public class FeatureFieldsModel
{
	public ProductFields ServiceMaster { get; set; }
	public ProductFields Survey { get; set; }
	public ProductFields AssetInspector { get; set; }
	public ProductFields Global { get; set; }
	
	public class ProductFields
	{
		public List<string> HideableFields { get; set; }
		public List<string> OptionalFields { get; set; }
	}
}
