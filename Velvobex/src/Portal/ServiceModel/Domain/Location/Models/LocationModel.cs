/*
 * Location record with name, description, room number, block, barcode, type and area figures. It
 * is tied by string ids to an area, building, level, risk, department and data group.
 */
using ServiceStack;

using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Location.Models
{
    public class LocationModel : PortalModel
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public string RoomNumber { get; set; }

        public string Block { get; set; }

        public string Barcode { get; set; }

        /// <summary>
        /// Every foreign-key id here, and DataGroupId below, carries QueryTerm.Ensure. A supplied
        /// value for any of them is therefore always required to match, even in a query whose
        /// default term is Or.
        /// </summary>
        [QueryDataField(Term = QueryTerm.Ensure)]
        public string AreaId { get; set; }
        [QueryDataField(Term = QueryTerm.Ensure)]
        public string BuildingId { get; set; }
        [QueryDataField(Term = QueryTerm.Ensure)]
        public string LevelId { get; set; }
        [QueryDataField(Term = QueryTerm.Ensure)]
        public string RiskId { get; set; }
        [QueryDataField(Term = QueryTerm.Ensure)]
        public string DepartmentId { get; set; }
        public string LocationType { get; set; }

        /// <summary>
        /// A plain bool, so it defaults to false when not set.
        /// </summary>
        public bool PhotoProhibited { get; set; }

        public decimal? GIA { get; set; }

        public decimal? NIA { get; set; }

        public string Key { get; set; }

        [QueryDataField(Term = QueryTerm.Ensure)]
        public string DataGroupId { get; set; }
    }
}
