/*
 * A GET request at /Customer/Theme/{Theme}, where the last path segment fills Theme. It returns a
 * string, and the AddHeader attribute marks the response as text/css. It is marked NoAuthenticate,
 * so no session is needed to fetch it.
 */
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Attributes;
using ServiceStack;
using ServiceStack.Velvobex;

namespace Velvobex.Portal.ServiceModel.Domain.Customer.Queries;

[Route("/Customer/Theme/{Theme}", "GET")]
[NoAuthenticate]
[AddHeader(ContentType = "text/css")]
public class GetTheme : IQuery<string>
{
    public string Theme { get; set; }
    [ServiceStack.DataAnnotations.Ignore]
    public string CustomerId { get; set; }
}
