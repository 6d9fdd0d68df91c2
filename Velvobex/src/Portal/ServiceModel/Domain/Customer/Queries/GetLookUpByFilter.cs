/*
 * GET request for lookup entries, limited to the Administrator or GodMode roles. It carries
 * primary and secondary filter strings and is answered with a list of LookUpModel.
 */
using Velvobex.Portal.ServiceModel.Domain.Customer.Models;
using ServiceStack;
using ServiceStack.Velvobex;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Customer.Queries
{
    [Route("/Customer/GetLookUpByFilter", "GET")]
    [RequiresAnyRole("Administrator", "GodMode")]
    public class GetLookUpByFilter : QueryData<LookUpModel>, IQuery<QueryList<LookUpModel>>
    {
        public string PrimaryFilter { get; set; }

        public string SecondaryFilter { get; set; }
    }
}
