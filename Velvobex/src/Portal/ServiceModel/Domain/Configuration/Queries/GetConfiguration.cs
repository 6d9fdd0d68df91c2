/*
 * GET query at /Configuration/GetConfiguration, marked NoAuthenticate and given no role attribute.
 * It takes no input and answers with a ConfigurationModel.
 */
using Velvobex.Portal.FrameworkModel.Messages;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain.Configuration.Models;

using ServiceStack;


namespace Velvobex.Portal.ServiceModel.Domain.Configuration.Queries
{
    [Route("/Configuration/GetConfiguration", "GET")]
    [NoAuthenticate]
    public class GetConfiguration : IQuery<ConfigurationModel>, IMessage
    {
    }
}
