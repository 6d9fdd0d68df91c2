/*
 * Defines the authenticated GET /Audit/GetSurveyAnswerAudits request, a QueryData list of
 * AuditModel rows for the object in ObjectId. Unlike the other requests here, it names no required
 * roles.
 */
using System.Net.Http;
using ServiceStack;
using Velvobex.Portal.ServiceModel.Domain.Audit.Models;
using Velvobex.Portal.ServiceModel.Types;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Audit.Queries
{
    [ServiceStack.Velvobex.Authenticate]
    [Route("/Audit/GetSurveyAnswerAudits", "GET")]
    public class GetSurveyAnswerAudits : QueryData<AuditModel>, IQuery<QueryList<AuditModel>>
    {
        public string ObjectId { get; set; }
    }
}
