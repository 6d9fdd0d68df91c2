/*
 * Request message for the default pin templates of a set of survey templates, answered with a list
 * of PinTemplateModel. Only authenticated callers holding one of the three listed roles reach it.
 */
using System;
using System.Collections.Generic;
using ServiceStack;
using ServiceStack.Velvobex;
using Velvobex.Portal.FrameworkModel;
using Velvobex.Portal.FrameworkModel.Messages;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Domain.Pinning.Models;

namespace Velvobex.Portal.ServiceModel.Domain.Pinning.Queries
{
    /// <summary>
    /// The route accepts POST only, unlike the neighbouring pinning queries, which use GET.
    /// </summary>
    [Route("/Pinning/GetDefaultPinTemplates", "POST")]
    [RequiresAnyRole("GodMode", "KingMode", "Administrator")]
    [Authenticate]
    public class GetDefaultPinTemplates : QueryList<PinTemplateModel>, IQuery<QueryList<PinTemplateModel>>, IMessage
    {
        /// <summary>
        /// Guids of the survey templates whose defaults are wanted; when omitted the list is null.
        /// </summary>
        public List<Guid> SurveyTemplateIds { get; set; }
    }
}
