/*
 * Query for the pin templates tied to one survey template. It admits a fourth role, "Survey
 * Designer", beyond the usual three.
 */
using ServiceStack;
using ServiceStack.DataAnnotations;
using ServiceStack.Velvobex;
using Velvobex.Portal.FrameworkModel;
using Velvobex.Portal.FrameworkModel.Messages;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Domain.Pinning.Models;

namespace Velvobex.Portal.ServiceModel.Domain.Pinning.Queries
{
    /// <summary>
    /// Compared with the other pinning queries, this one has no Route attribute and allows the
    /// "Survey Designer" role.
    /// </summary>
    [Authenticate]
    [RequiresAnyRole("GodMode", "KingMode", "Administrator", "Survey Designer")]
    public class GetPinTemplatesBySurveyTemplate : QueryList<PinTemplateModel>, IQuery<QueryList<PinTemplateModel>>, IMessage
    {
        /// <summary>
        /// Survey template to look up, passed as a string.
        /// </summary>
        public string SurveyTemplateId { get; set; }

        /// <summary>
        /// Ignored in data mapping.
        /// </summary>
        [Ignore]
        public string CustomerId { get; set; }
    }

}
