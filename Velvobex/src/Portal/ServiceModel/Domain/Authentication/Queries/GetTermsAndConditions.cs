/*
 * Parameterless GET request marked NoAuthenticate that returns a TermsAndConditionsModel holding
 * the terms text.
 */
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.Authentication.Queries
{
    [NoAuthenticate,
     Route("/Authentication/GetTermsAndConditions", "GET")]
    public class GetTermsAndConditions : IQuery<TermsAndConditionsModel>
    {

    }
}
