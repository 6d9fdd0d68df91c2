/*
 * Parameterless GET /CostCentres request that returns a list of CostCentreModel. It carries
 * NoAuthenticate rather than Authenticate.
 */
using ServiceStack;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain.CostCentre.Models;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.CostCentre.Queries;

[NoAuthenticate]
[Route("/CostCentres", Verbs.GET)]
public class GetCostCentres : IQuery<QueryList<CostCentreModel>>
{
}
