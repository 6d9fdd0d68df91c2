/*
 * A query for report models built on the shared user-bound portal query base. It adds no fields
 * and keeps the four-role, signed-in requirement.
 */
using FluentValidation;

using Velvobex.Portal.ServiceModel.Domain.Report.Models;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;

using ServiceStack;
using ServiceStack.Velvobex;
using ReportCommand = Velvobex.Portal.ServiceModel.Domain.Report.Commands;

namespace Velvobex.Portal.ServiceModel.Domain.Report.Queries
{
    [Route("/Report/GetReports")]
    [RequiresAnyRole("GodMode", "KingMode", "Report Designer", "Administrator")]
    [Authenticate]
    public class GetReports : UserBoundPortalQuery<List<ReportModel>> { }
}
