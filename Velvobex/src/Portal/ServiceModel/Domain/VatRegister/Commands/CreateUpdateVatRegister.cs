/*
 * An authenticated POST command that creates or updates a VAT register entry with a name, amount,
 * default flag, validity window and optional data group, limited to the GodMode, Administrator and
 * KingMode roles.
 */
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;
using ServiceStack.Velvobex;
using System;

namespace Velvobex.Portal.ServiceModel.Domain.VatRegister.Commands
{
    [Route("/Vat/CreateUpdateVatRegister", "POST")]
    [Authenticate]
    [RequiresAnyRole(MerchelloRoles.GodMode, MerchelloRoles.Administrator, MerchelloRoles.KingMode)]
    public class CreateUpdateVatRegister : UserBoundPortalCommand
    {
        public string? Name { get; set; }
        public decimal? Amount { get; set; }        
        /// <summary>
        /// Non-nullable, so an omitted value arrives as false.
        /// </summary>
        public bool IsDefault { get; set; }
        public DateTimeOffset? FromDate { get; set; }
        public DateTimeOffset? ToDate { get; set; }
        public Guid? DataGroupId { get; set; }
    }
}
