/*
 * A GET request at /Customer/GetCustomer that returns one CustomerModel through the query pipeline
 * and is marked NoAuthenticate, so callers need no session.
 */
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain.Customer.Models;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.Customer.Queries;

[Route("/Customer/GetCustomer", "GET")]
[NoAuthenticate]
public class GetCustomer : IQuery<CustomerModel>
{
    /// <summary>
    /// Carries ServiceStack's Ignore data annotation, which OrmLite uses to leave a property out of
    /// its data mapping.
    /// </summary>
    [ServiceStack.DataAnnotations.Ignore]
    public string CustomerId { get; set; }
}
