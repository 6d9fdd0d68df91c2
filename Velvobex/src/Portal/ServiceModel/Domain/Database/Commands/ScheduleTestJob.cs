/*
 * A GodMode-only POST command at /Admin/ScheduleTestJob that carries nothing beyond the base
 * command.
 */
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;
using ServiceStack.Velvobex;

namespace Velvobex.Portal.ServiceModel.Domain.Database.Commands;

[Authenticate]
[Route("/Admin/ScheduleTestJob", "POST")]
[RequiresAnyRole("GodMode")]
public class ScheduleTestJob : UserBoundPortalCommand
{
}
