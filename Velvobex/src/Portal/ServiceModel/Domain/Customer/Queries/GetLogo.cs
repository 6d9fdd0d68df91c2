/*
 * A GET request at /Customer/GetLogo marked NoAuthenticate. It is typed to return an object, so
 * the response shape is set by its handler.
 */
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Attributes;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.Customer.Queries;

[Route("/Customer/GetLogo", "GET")]
[NoAuthenticate]
public class GetLogo : IQuery<object>
{
    [ServiceStack.DataAnnotations.Ignore]
    public string CustomerId { get; set; }
}
