/*
 * A single-result query that returns one VatRegisterModel by its id, for authenticated callers
 * holding one of four roles.
 */
using FluentValidation;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.VatRegister.Models;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack.Velvobex;

namespace Velvobex.Portal.ServiceModel.Domain.VatRegister.Queries
{
    [Authenticate]
    [Route("/Vat/GetVatRegisterById")]
    [RequiresAnyRole(MerchelloRoles.GodMode, MerchelloRoles.KingMode, MerchelloRoles.Administrator, MerchelloRoles.DataAdministrator)]
    public class GetVatRegisterById : QuerySingleton<VatRegisterModel>, IQuery<QuerySingleton<VatRegisterModel>>
    {
        public string VatRegisterId { get; set; }
    }
}
