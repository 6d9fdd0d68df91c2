/*
 * An AutoQuery data request that lists VAT register rows as VatRegistersModel for authenticated
 * callers in one of four roles. It also carries the caller's user context.
 */
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.VatRegister.Models;
using ServiceStack;
using ServiceStack.DataAnnotations;
using ServiceStack.Velvobex;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.VatRegister.Queries
{
    [Authenticate]
    [Route("/Vat/GetVatRegisters", "GET")]
    [QueryData(DefaultTerm = QueryTerm.Or)]
    [RequiresAnyRole(MerchelloRoles.GodMode, MerchelloRoles.KingMode, MerchelloRoles.Administrator, MerchelloRoles.DataAdministrator)]
    public class GetVatRegisters : QueryData<VatRegistersModel>, IQuery<QueryList<VatRegistersModel>>, IUserBoundMessage
    {
        public UserContext? Context { get; set; }
        [Ignore]
        public string CustomerId { get; set; }
    }
}
