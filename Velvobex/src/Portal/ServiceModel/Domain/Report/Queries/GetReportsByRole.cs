/*
 * A query for the reports of a role, returned as a query list with an Assigned flag sent
 * alongside. Only the GodMode and KingMode roles may call it.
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
    [Route("/Report/GetReportsByRole")]
    [RequiresAnyRole("GodMode", "KingMode")]
    [Authenticate]
    public class GetReportsByRole : UserBoundPortalQuery<QueryList<ReportModel>>
    {
        public bool Assigned { get; set; }
        public string RoleId { get; set; }
    }

    public class GetReportsByRoleValidator : AbstractValidator<GetReportsByRole>
    {
        public GetReportsByRoleValidator()
        {
            // A null or empty RoleId is rejected by validation.
            RuleFor(x => x.RoleId).NotNull().NotEmpty();
        }
    }
}
