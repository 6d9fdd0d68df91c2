/*
 * Declares the POST request that submits an updated report as a single string.
 */
using Velvobex.Portal.ServiceModel.Types;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;
using ServiceStack.Text;

namespace Velvobex.Portal.ServiceModel.Domain.Report.Commands;

[ServiceStack.Velvobex.Authenticate, Route("/Report/UpdateReport", HttpMethods.Post)]
public class UpdateReportRequest : UserBoundPortalCommand
{

    /// <summary>
    /// Holds the whole report as one string, which nothing here parses or checks.
    /// </summary>
    public string Report { get; set; }

    public UpdateReportRequest()
    {
          
    }


}
