/*
 * Lists asset lifecycle states from active through review and acceptance to decommissioned and
 * deleted, numbered consecutively from 0 to 10.
 */
namespace Velvobex.Portal.ServiceModel.Domain.Asset.Models
{
    public enum AssetStatus
    {
        Active = 0,

        Active_Incomplete = 1,

        Collected = 2,

        Accepted = 3,

        Assured = 4,

        Technically_Assured = 5,

        Under_Review = 6,

        Incomplete = 7,

        Incomplete_Accepted = 8,

        Decommissioned = 9,

        Deleted = 10
    }
}
