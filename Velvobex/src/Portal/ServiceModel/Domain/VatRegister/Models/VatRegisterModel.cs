/*
 * Read models for VAT register entries. VatRegistersModel extends the single-entry model with a
 * data group name, for use as a list row.
 */
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Models;
using Velvobex.Portal.ServiceModel.Objects;
using System;

namespace Velvobex.Portal.ServiceModel.Domain.VatRegister.Models
{
    public class VatRegisterModel : PortalModel
    {
        public decimal? Amount { get; set; }
        public DateTimeOffset? FromDate { get; set; }
        public bool IsDefault { get; set; }
        public string? Name { get; set; }
        public DateTimeOffset? ToDate { get; set; }
        public bool IsNew { get; set; }
        /// <summary>
        /// Held as a string here, whereas CreateUpdateVatRegister sends it as a Guid?.
        /// </summary>
        public string DataGroupId { get; set; }
        public DataGroupModel DataGroup { get; set; }
    }

    public class VatRegistersModel : VatRegisterModel
    {
        /// <summary>
        /// A flat copy of the group's name, so a list row can show it without reading DataGroup.
        /// </summary>
        public string DataGroupName { get; set; }
    }
}
