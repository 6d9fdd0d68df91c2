/*
 * Holds the five default hierarchy field names; readonly guards the reference, not the elements.
 */
namespace Velvobex.Portal.ServiceModel.Domain.Asset.Models
{
	public class HierarchyValidation
	{
	    public static readonly string[] DefaultFields = new[]{ "LevelId", "SystemId", "SubSystemId", "SubSystemTypeId", "BuildingId" };
	}
}
