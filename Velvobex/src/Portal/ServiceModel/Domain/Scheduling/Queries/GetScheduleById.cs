/*
 * Defines the request /Scheduling/GetScheduleById/{Id}, which returns one ScheduleModel to
 * Velvobex admin or scheduling role holders; the route binds Id from the path, and
 * GetScheduleByIdValidator requires it to be present.
 */
using Velvobex.Portal.FrameworkModel.Messages;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Scheduling.Models;
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;
using FluentValidation;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.Scheduling.Queries
{
    //ServiceStack Endpoint Definitions
    [ServiceStack.Velvobex.Authenticate]
    [Route("/Scheduling/GetScheduleById/{Id}")]
    [ServiceStack.Velvobex.RequiresAnyRole("GodMode", Security.Models.Roles.SchedulingRoleName)]
    public class GetScheduleById : IQuery<QuerySingleton<ScheduleModel>>, IUserBoundMessage
    {
        public string Id { get; set; }

        public UserContext Context { get; set; }
    }


    public class GetScheduleByIdValidator : AbstractValidator<GetScheduleById>
    {
        public GetScheduleByIdValidator()
        {
            // NotEmpty fails for null, empty and whitespace-only strings.
            RuleFor(r => r.Id).NotEmpty();
        }
    }
}
