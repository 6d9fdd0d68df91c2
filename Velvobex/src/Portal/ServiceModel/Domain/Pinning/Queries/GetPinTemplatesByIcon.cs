/*
 * Query for the pin templates that use a given icon, returned as a list of PinTemplateModel. Its
 * role set is narrower than the other pinning queries.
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
    /// No Route attribute is declared, and KingMode is absent from the role list.
    /// </summary>
    [Authenticate]    
    [RequiresAnyRole("GodMode", "Administrator")]
    public class GetPinTemplatesByIcon : QueryList<PinTemplateModel>, IQuery<QueryList<PinTemplateModel>>, IMessage
    {
        /// <summary>
        /// Icon whose templates are listed.
        /// </summary>
        public string IconId { get; set; }

        /// <summary>
        /// Excluded from data mapping by [Ignore].
        /// </summary>
        [Ignore]
        public string CustomerId { get; set; }
    }
}
