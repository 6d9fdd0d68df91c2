/*
 * A GodMode-only POST command that creates or updates a customer's settings for one table.
 * EnableSharing is an int here, while the audit and integration options are bools.
 */
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;
using ServiceStack.Velvobex;

namespace Velvobex.Portal.ServiceModel.Domain.Database.Commands;

[Route("/Database/CreateUpdateCustomerTable", "POST")]
[Authenticate]
[RequiresAnyRole("GodMode")]
public class CreateUpdateCustomerTable : UserBoundPortalCommand
{
    public string? TableId { get; set; }
    public int EnableSharing { get; set; }
    public bool EnableAudit { get; set; }
    public bool EnableAuditGateway { get; set; }
    public bool EnableIntegration { get; set; }
}
