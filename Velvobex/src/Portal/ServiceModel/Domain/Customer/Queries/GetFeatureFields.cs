/*
 * A parameterless GET request served at /Customer/GetOptionalFields, not at a path matching the
 * class name. It is limited to authenticated GodMode or KingMode callers and returns a
 * QuerySingleton wrapping one FeatureFieldsModel.
 */
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Domain.Customer.Models;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;
using ServiceStack.Velvobex;

namespace Velvobex.Portal.ServiceModel.Domain.Customer.Queries;

[Route("/Customer/GetOptionalFields", "GET")]
[Authenticate]
[RequiresAnyRole("GodMode", "KingMode")]
public class GetFeatureFields : IQuery<QuerySingleton<FeatureFieldsModel>>
{
}
