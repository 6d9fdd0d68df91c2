/*
 * List-view lookup entry: every LookUpModel field plus readable names for the project, data group,
 * hierarchy and both filters.
 */
namespace Velvobex.Portal.ServiceModel.Domain.LookUps.Models;

public class LookUpsModel : LookUpModel
{
	public string ProjectName { get; set; }

	public string DataGroupName { get; set; }

	public string HierarchyName { get; set; }

	/// <summary>
	/// Name shown for the PrimaryFilter value.
	/// </summary>
	public string PrimaryFilterName { get; set; }

	public string SecondaryFilterName { get; set; }
}
