/*
 * GET query at /Billing/GetEmailTemplates, GodMode only, whose reply maps string keys to
 * EmailTemplate values.
 */
using Velvobex.Portal.ServiceModel.Types;

using ServiceStack;

using System.Collections.Generic;

namespace Velvobex.Portal.ServiceModel.Domain.Billing.Queries
{
    [ServiceStack.Velvobex.Authenticate]
    [ServiceStack.Velvobex.RequiresAnyRole("GodMode")]
    [Route("/Billing/GetEmailTemplates", "GET")]
    public class GetEmailTemplatesRequest : UserBoundPortalQuery<Dictionary<string, EmailTemplate>>
    {
    }
}
