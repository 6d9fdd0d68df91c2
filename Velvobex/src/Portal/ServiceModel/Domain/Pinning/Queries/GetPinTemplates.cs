/*
 * GET query over PinTemplatesModel with OR-combined QueryData filters, optionally narrowed to one
 * template. Access needs authentication plus one of three roles, and the caller's context travels
 * with it.
 */
using ServiceStack;
using ServiceStack.DataAnnotations;
using ServiceStack.Velvobex;
using Velvobex.Portal.FrameworkModel.Messages;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Domain.Pinning.Models;

namespace Velvobex.Portal.ServiceModel.Domain.Pinning.Queries
{
    [Route("/Pinning/PinTemplates", "GET")]
    [RequiresAnyRole("GodMode", "KingMode", "Administrator")]
    [Authenticate]
    [QueryData(QueryTerm.Or)]
    public class GetPinTemplates : QueryData<PinTemplatesModel>, IQuery<QueryList<PinTemplatesModel>>, IMessage, IUserBoundMessage
    {
        /// <summary>
        /// Identifier of a single template, kept as a string rather than a Guid.
        /// </summary>
        public string PinTemplateId { get; set; }

        /// <summary>
        /// [Ignore] keeps CustomerId out of ServiceStack's data mapping, so it is not treated as a
        /// queried column.
        /// </summary>
        [Ignore]
        public string CustomerId { get; set; }

        /// <summary>
        /// Caller context demanded by IUserBoundMessage.
        /// </summary>
        public UserContext Context { get; set; }
    }
}
