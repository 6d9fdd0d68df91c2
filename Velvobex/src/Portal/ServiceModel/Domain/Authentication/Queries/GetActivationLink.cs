/*
 * Declares the GET request that looks up an activation link by ActivationId and answers with a
 * single ActivationLinkModel.
 */
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using ServiceStack;
using Velvobex.Portal.ServiceModel.Attributes;

namespace Velvobex.Portal.ServiceModel.Domain.Authentication.Queries;

[Route("/Authentication/GetActivationLink", "GET")]
[NoAuthenticate]
public class GetActivationLink : IQuery<ActivationLinkModel>
{
    public string ActivationId { get; set; }
}
