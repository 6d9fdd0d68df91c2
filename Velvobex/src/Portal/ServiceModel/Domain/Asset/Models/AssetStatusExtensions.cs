/*
 * Converts between AssetStatus values and display names by swapping underscores and spaces, so a
 * member named A_B displays as "A B".
 */
namespace Velvobex.Portal.ServiceModel.Domain.Asset.Models
{
    public static class AssetStatusExtensions
    {
        public static string ToStatusName(this AssetStatus assetStatus)
        {
            return assetStatus.ToString().Replace("_", " ");
        }

        public static AssetStatus FromStatusName(this string statusName)
        {
            // A null name throws before parsing, and an unknown name makes Enum.Parse throw.
            // Matching is case-sensitive.
            return (AssetStatus)System.Enum.Parse(typeof(AssetStatus), statusName.Replace(" ","_"));
        }
    }
}
